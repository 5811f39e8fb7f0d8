/*
 * Carries an XML document as external data and converts it to and from JSON. Writing works on a
 * copy of the root element with a LastUpdate child added, nil markers removed and CDATA turned
 * into text, then omits the root name.
 */
using System.IO;
using Calvora.EvtaVel.Data.External;
using Newtonsoft.Json;
using System.Text;
using System.Xml;

namespace Calvora.EvtaVel.Data;

[JsonConverter(typeof(XmlToJsonSerializer))]
public class XmlDatasourceData : ExternalData
{
	public XmlDocument XmlDocument { get; set; }
}

public class XmlToJsonSerializer : JsonConverter
{
    private class CustomJsonWriter : JsonTextWriter
    {
        public CustomJsonWriter(TextWriter writer) : base(writer)
        {
        }
        /// <summary>
        /// Empty overrides, so XML comments never reach the output.
        /// </summary>
        public override void WriteComment(string text)
        {
        }
        public override Task WriteCommentAsync(string text, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.CompletedTask;
        }
        public override void WritePropertyName(string name) 
        {
            if (name.StartsWith("@"))
            {
                base.WritePropertyName("attr_" + name.Substring(1));
            }
            else if(name.StartsWith("#"))
            {
                base.WritePropertyName(name.Substring(1));
            }
            else
            {
                base.WritePropertyName(name);
            }
        }
    }

    public override bool CanConvert(Type objectType)
	{
		return (objectType == typeof(XmlDatasourceData));
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		var token = Newtonsoft.Json.Linq.JToken.ReadFrom(reader);
		// No root element name is passed, so the JSON must carry its own single root property.
		XmlDocument doc = JsonConvert.DeserializeXmlNode(token.ToString(Newtonsoft.Json.Formatting.None), null);
        return new XmlDatasourceData() { XmlDocument = doc };
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        var data = value as XmlDatasourceData;
		// Clone is deep and detached, so the added LastUpdate and the patching leave the stored
		// document unchanged.
		var node = data.XmlDocument.DocumentElement.Clone();

        XmlNode node2 = node.OwnerDocument.CreateNode(XmlNodeType.Element, "LastUpdate", null);
        // Round-trip 'o' format keeps the full time and offset.
        node2.InnerText = data.LastUpdate.ToString("o");
        node.AppendChild(node2);

        PatchData(node);

        StringBuilder sb = new StringBuilder();
        
        // OmitRootObject drops the root element's name, so its children become the top-level JSON
        // members.
        var xmlSer = JsonSerializer.CreateDefault(new JsonSerializerSettings() { Converters = new JsonConverter[]{ new Newtonsoft.Json.Converters.XmlNodeConverter() { OmitRootObject = true } } });
        xmlSer.Serialize(new CustomJsonWriter(new StringWriter(sb)), node);
        writer.WriteRawValue(sb.ToString());
    }

    private void PatchData(XmlNode element)
    {
	    if (element.Attributes is not null && element.Attributes["i:nil"] is not null && element.Attributes["i:nil"].Value == "true")
	    {
		    element.Attributes.Remove(element.Attributes["i:nil"]);
	    }
        else if (element.NodeType == XmlNodeType.CDATA)
        {
            var textNode = element.OwnerDocument.CreateTextNode(element.Value);
            element.ParentNode.ReplaceChild(textNode, element);
        }
        else 
        { 
            // Count is read once, and replacing a CDATA child keeps the count, so indexes stay
            // valid. A nil element is not descended into.
            for(int i = 0, count = element.ChildNodes.Count; i < count; i++)
            {
                var child = element.ChildNodes.Item(i);
                PatchData(child);
            }
        }
    }
}
