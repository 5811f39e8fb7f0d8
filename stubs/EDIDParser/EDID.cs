// Stand-in for the EDIDParser package: reads the four 18-byte descriptors of an EDID base block
// and gives the display descriptors that hold text (product name, serial number, free text).
using System;
using System.Collections.Generic;
using System.Text;
using EDIDParser.Descriptors;
using EDIDParser.Enums;

namespace EDIDParser
{
    public class EDID
    {
        private static readonly byte[] Header = { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };

        public EDID(byte[] data)
        {
            if (data == null || data.Length < 128)
                throw new ArgumentException("An EDID block has 128 bytes", nameof(data));
            for (var i = 0; i < Header.Length; i++)
            {
                if (data[i] != Header[i])
                    throw new ArgumentException("Not an EDID block: bad header", nameof(data));
            }

            var descriptors = new List<EDIDDescriptor>();
            // Descriptors sit at bytes 54, 72, 90 and 108 of the base block.
            for (var offset = 54; offset <= 108; offset += 18)
            {
                var bytes = new byte[18];
                Array.Copy(data, offset, bytes, 0, 18);
                descriptors.Add(EDIDDescriptor.Parse(bytes));
            }
            Descriptors = descriptors;
        }

        public IEnumerable<EDIDDescriptor> Descriptors { get; }
    }

    namespace Enums
    {
        public enum StringDescriptorType
        {
            SerialNumber,
            Text,
            ProductName
        }
    }

    namespace Descriptors
    {
        /// <summary>
        /// A detailed timing descriptor, or a display descriptor of a kind not read here.
        /// </summary>
        public class EDIDDescriptor
        {
            protected EDIDDescriptor(byte[] data)
            {
                Data = data;
            }

            protected byte[] Data { get; }

            /// <summary>
            /// A timing descriptor is valid with a nonzero pixel clock, a display descriptor with
            /// its reserved bytes zero.
            /// </summary>
            public virtual bool IsValid => IsDisplayDescriptor(Data) ? Data[2] == 0 && Data[4] == 0 : true;

            private static bool IsDisplayDescriptor(byte[] data) => data[0] == 0 && data[1] == 0;

            internal static EDIDDescriptor Parse(byte[] data)
            {
                if (IsDisplayDescriptor(data))
                {
                    switch (data[3])
                    {
                        case 0xFF: return new StringDescriptor(data, StringDescriptorType.SerialNumber);
                        case 0xFE: return new StringDescriptor(data, StringDescriptorType.Text);
                        case 0xFC: return new StringDescriptor(data, StringDescriptorType.ProductName);
                    }
                }
                return new EDIDDescriptor(data);
            }
        }

        public class StringDescriptor : EDIDDescriptor
        {
            internal StringDescriptor(byte[] data, StringDescriptorType type) : base(data)
            {
                Type = type;
            }

            public StringDescriptorType Type { get; }

            /// <summary>
            /// Up to 13 characters, ended by a line feed and padded with spaces.
            /// </summary>
            public string Value
            {
                get
                {
                    var text = Encoding.ASCII.GetString(Data, 5, 13);
                    var end = text.IndexOf('\n');
                    return (end >= 0 ? text.Substring(0, end) : text).TrimEnd();
                }
            }
        }
    }
}
