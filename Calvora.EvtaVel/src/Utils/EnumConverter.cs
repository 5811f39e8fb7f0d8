/*
 * Converts between the strings and integer codes that describe template fields, template
 * components and clip transitions and the DynamicFieldType, TemplateComponentTypes and
 * TransitionType enums. Every conversion is a static switch lookup nested in EvvavioEnumConverter,
 * with no shared state and no required call order. Unrecognized input does not throw. Depending on
 * the method, it falls back to Text, DyanmicContent, an empty string or null, so a caller cannot
 * tell an unknown value from a genuine match of that fallback.
 */
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Playlist.Transitions;
using Calvora.EvtaVel.Template;

namespace Calvora.EvtaVel.Utils
{
    public class EnumConverter
    {
        public static class EvvavioEnumConverter
        {
            public static DynamicFieldType FieldTypeStringToInputType(string typeString)
            {
                // Lowercasing makes the match case-insensitive, so "ColorPicker" and "COLORPICKER"
                // both give ColorPicker. A null string throws NullReferenceException here.
                typeString = typeString.ToLower();
                switch (typeString)
                {
                    case "text":
                        return DynamicFieldType.Text;

                    case "number":
                        return DynamicFieldType.Number;

                    case "image":
                        return DynamicFieldType.Image;

                    case "video":
                        return DynamicFieldType.Video;
                    
                    case "checkbox":
                        return DynamicFieldType.Checkbox;

                    case "html":
                        return DynamicFieldType.Html;

                    case "date":
                        return DynamicFieldType.Date;

                    case "colorpicker":
                        return DynamicFieldType.ColorPicker;

                    case "valuelist":
                        return DynamicFieldType.ValueList;

                    case "externaldata":
                        return DynamicFieldType.ExternalData;

                    case "pdf":
                        return DynamicFieldType.Pdf;
                    case "singlelinetext":
                        return DynamicFieldType.SingleLineText;
                    // Any unrecognized string falls back to Text, so a misspelled type reads the
                    // same as "text".
                    default:
                        return DynamicFieldType.Text;
                }
            }

            /// <summary>
            /// Works in the opposite direction to FieldTypeStringToInputType. Each case returns the
            /// lowercase string that method accepts, so passing the result back returns the same
            /// value, for example Pdf to "pdf" to Pdf.
            /// </summary>
            public static string StringToFieldType(DynamicFieldType fieldType)
            {
                switch (fieldType)
                {
                    case DynamicFieldType.Text:
                        return "text";

                    case DynamicFieldType.Image:
                        return "image";

                    case DynamicFieldType.Video:
                        return "video";

                    case DynamicFieldType.Number:
                        return "number";

                    case DynamicFieldType.Checkbox:
                        return "checkbox";

                    case DynamicFieldType.Html:
                        return "html";

                    case DynamicFieldType.Date:
                        return "date";

                    case DynamicFieldType.ColorPicker:
                        return "colorpicker";

                    case DynamicFieldType.ValueList:
                        return "valuelist";

                    case DynamicFieldType.ExternalData:
                        return "externaldata";

                    case DynamicFieldType.Pdf:
                        return "pdf";

                    case DynamicFieldType.SingleLineText:
                        return "singlelinetext";
                }
                // Reached only for a DynamicFieldType value with no case above, such as an integer
                // cast to the enum. The empty string then maps back to Text through
                // FieldTypeStringToInputType.
                return "";
            }

            public static TemplateComponentTypes ModelComponentTypeStringToType(string compType)
            {
                // Unlike FieldTypeStringToInputType, this match is case-sensitive and expects
                // camelCase, so "WebComponent" or "webcomponent" falls to the default.
                switch (compType)
                {
                    case "webComponent":
                        return TemplateComponentTypes.WebComponent;

                    case "externalData":
                        return TemplateComponentTypes.ExternalData;

                    case "directory":
                        return TemplateComponentTypes.Directory;

                    case "motionDetection":
                        return TemplateComponentTypes.MotionDetection;

                    case "textToSpeech":
                        return TemplateComponentTypes.TextToSpeech;

                    case "transport":
                        return TemplateComponentTypes.Transport;

                    // Any other string, null included, gives DyanmicContent.
                    default:
                        return TemplateComponentTypes.DyanmicContent;
                }
            }

            public static string ClipTransitionTypeToString(TransitionType transitionType)
            {
                switch (transitionType)
                {
                    // None and any unhandled value both give an empty string, so the two cannot be
                    // told apart from the result.
                    case TransitionType.None:
                        return "";
                    case TransitionType.CrossFade:
                        return "CrossFade";
                    case TransitionType.Slide:
                        return "Slide";
                    case TransitionType.Push:
                        return "Push";
                    case TransitionType.BlackFade:
                        return "BlackFade";
                    default:
                        return "";
                }
            }

            /// <summary>
            /// Converts sync clip data type to new data type
            /// </summary>
            public static TemplateComponentTypes? DataTypeToModelComponentType(int dataType)
            {
                // Codes map many-to-one: both 6 and 12 give Directory. Code 2 gives WebPage, a
                // value that ModelComponentTypeStringToType never returns. Unlike the other
                // converters there is no fallback member, and any unlisted code gives null.
                switch (dataType)
                {
                    case 4:
                        return TemplateComponentTypes.ExternalData;
                    case 6:
                        return TemplateComponentTypes.Directory;
                    case 2:
                        return TemplateComponentTypes.WebPage;
                    case 12:
                        return TemplateComponentTypes.Directory;
                    case 201:
                        return TemplateComponentTypes.MotionDetection;
                    case 202:
                        return TemplateComponentTypes.TextToSpeech;
                    case 203:
                        return TemplateComponentTypes.Transport;
                    default:
                        return null;
                }
            }
        }
    }
}
