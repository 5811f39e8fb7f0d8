/*
 * Converts an XML clip configuration into nested dictionaries and lists that describe components
 * for a JSON clip definition. InitialConvert must run first: it parses the XML and turns the
 * element tree into dictionaries keyed by capitalised element names, with repeated siblings
 * grouped into lists. Converter then calls GetDataInfo to fill the shared DataInfo with size and
 * data source declarations. After that it hands each top-level component to ConvertComponent,
 * which recurses for container components. Each branch helper moves the keys it understands from
 * the source dictionary into the result dictionary and deletes them from the source. Whatever keys
 * remain are copied across unchanged, so every key must end up in exactly one place.
 */
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Calvora.EvtaVel.Iplayer.XmlToJsonConverterUtil
{
    /// <summary>
    /// Holds no state beyond the two read-only members below. Most methods take the source
    /// dictionary and the result dictionary by reference: they remove handled keys from the first
    /// and add converted keys to the second.
    /// </summary>
    public static class XmlToJsonDefinitionConverter
    {
        /// <summary>
        /// Operators recognised in old condition strings. They are tried in this order and the
        /// first one contained in the text wins, so longer tokens come before their prefixes.
        /// "Price&gt;=10" matches "&gt;=" before "&gt;" or "=", and "D&lt;=5" matches "D&lt;="
        /// before "&lt;=". Reordering the array changes which operator a condition gets and where
        /// it is split.
        /// </summary>
        private static readonly string[] LogicOperator = { "D<=", "D>=", "!=", "<=", ">=", "D<", "D>", "<", ">", "=", "startWith" };
        /// <summary>
        /// Separator between alternatives in a condition string. It is split by its characters, so
        /// a single '|' also separates, and the empty piece between the two bars is dropped:
        /// "A=1||B=2" gives "A=1" and "B=2".
        /// </summary>
        private const string OR = "||";

        /// <summary>
        /// First step of the conversion: the configuration file is transformed into a dictionary.
        /// </summary>
        /// <param name="xmlModel"></param>
        /// <returns></returns>
        public static Dictionary<string, object> InitialConvert(string xmlModel)
        {
            // Returned unchanged when xmlModel is null, so callers get an empty dictionary instead
            // of null for missing input.
            Dictionary<string, object> result = new Dictionary<string, object>();

            if (xmlModel != null)
            {
                XmlDocument doc = new XmlDocument();
                // Comments are skipped while reading, so they never reach XmlToDictionary. There a
                // comment node would be treated as a leaf, and its text would replace the value of
                // the element that holds it.
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    IgnoreComments = true
                };
                // The reader is disposed once loading ends; the XmlDocument keeps the parsed tree.
                // Malformed XML makes Load throw an XmlException, which is not caught here.
                using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(xmlModel), settings))
                {
                    doc.Load(reader);
                }
                //Transform
                Dictionary<string, string> dataComponentDictionary = ConverterTable.CreateConversionTable();
                // Only the children of the root element are converted, and the root's own name is
                // dropped. If the root holds only text, XmlToDictionary returns a scalar, the
                // as-cast yields null, and null is returned in place of a dictionary.
                result = XmlToDictionary(doc.DocumentElement, dataComponentDictionary) as Dictionary<string, object>;
            }

            return result;
        }

        /// <summary>
        /// ConvertComponent parses the component name table values into these ordinals: Canvas is
        /// 0, Background 1, Media 2, Text 3, and so on in declaration order. Inserting or
        /// reordering members changes which switch branch each table entry selects.
        /// </summary>
        private enum ComponentName
        {
            Canvas, Background, Media, Text, Clock, Web, Complex, Timer, Pager, OnLoad, Map, Sound, Input, KeyBoard, Form, Checkbox, Label, Slider, Thumbnails, Dropdown, ListChar, OnClose, Ticker, OnMotion, OnKeyPress, Conditions
        }

        /// <summary>
        /// DrawRect is 0 through DrawPath 3. CanvasGraphicTransform matches these ordinals against
        /// parsed values of the draw type table, so the declaration order must stay aligned with
        /// that table.
        /// </summary>
        private enum DrawTypeName
        {
            DrawRect, DrawRoundRect, DrawEllipse, DrawPath
        }

        /// <summary>
        /// Convert the dictionary into Listv of Dictionaries objects
        /// </summary>
        /// <param name="xmlDictionary"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<object> Converter(Dictionary<string, object> xmlDictionary, ref DataInfo data, bool isMessageClip = false)
        {
            // Holds one converted component dictionary per component element found at the top
            // level, in the key order of xmlDictionary. Components that share a name stay
            // adjacent, because XmlToDictionary grouped them into one list.
            List<object> result = new List<object>();
            //Tranform
            Dictionary<string, string> componentNameTable = ConverterTable.CreateComponentNameTable();
            // Table keys are compared with the dictionary keys exactly as they stand, so they must
            // use the spelling that InitialConvert produced.
            Dictionary<string, string> drawTypeNameTable = ConverterTable.CreateDrawTypeNameTable();
            Dictionary<string, string> componentSkipTable = ConverterTable.CreateComponentSkipTable();

            // Must run before the loop: for Complex components, ConvertComponent searches
            // data.DataSource, and GetDataInfo fills it from the AppStyle and Definition entries.
            GetDataInfo(ref xmlDictionary, ref data);

            // A key that appears in neither the skip table nor the component table produces no
            // output here.
            foreach (string key in xmlDictionary.Keys)
            {
                if (xmlDictionary[key] != null)
                {
                    // A list means XmlToDictionary saw several sibling elements with the same
                    // name; each one becomes its own component.
                    if (xmlDictionary[key].GetType().Equals(typeof(List<object>)))
                    {
                        for (int j = 0; j < ((List<object>)xmlDictionary[key]).Count; j++)
                        {
                            // The skip check sits inside the loop, so a skipped name stops at its
                            // first element and none of its list entries are converted.
                            if (componentSkipTable.ContainsKey(key))
                            {
                                break;
                            }
                            else if (componentNameTable.ContainsKey(key))
                            {
                                // Top-level components get an empty data source and an empty node,
                                // so nothing is prefixed to their own DataSource and
                                // DataSourceNode values.
                                result.Add(ConvertComponent((((List<object>)xmlDictionary[key])[j] as Dictionary<string, object>), key, componentNameTable, drawTypeNameTable, new string[] { "", "" }, isMessageClip, data));
                            }
                        }
                    }
                    else if (!componentSkipTable.ContainsKey(key))
                    {
                        if (componentNameTable.ContainsKey(key))
                        {
                            // A single element arrives as a dictionary, or as a scalar if it held
                            // only text; the as-cast turns a scalar into null.
                            result.Add(ConvertComponent(xmlDictionary[key] as Dictionary<string, object>, key, componentNameTable, drawTypeNameTable, new string[] { "", "" }, isMessageClip, data));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Transforms XmlDocument into a Dictionary. 
        /// </summary>
        /// <param name="root">Childnode of the XmlDocument.</param>
        /// <param name="transformTable">Table that contain the transformation to do for the name.</param>
        /// <returns>A Dictionary</returns>
        private static object XmlToDictionary(XmlNode root, Dictionary<string, string> transformTable)
        {
            // Element names become keys. Repeated names collect their values into a List<object>
            // in document order.
            Dictionary<string, object> result = new Dictionary<string, object>();
            // XmlNode.ChildNodes does not include attributes, so attributes are never read; only
            // child elements and text count.
            int qtyNode = root.ChildNodes.Count;
            for (int iN = 0; iN < qtyNode; iN++)
            {
                object value = null;
                XmlNode node = root.ChildNodes.Item(iN);

                // An element with children recurses. Text nodes and childless nodes fall through
                // to the leaf branch.
                if (node.NodeType != XmlNodeType.Text && node.HasChildNodes)
                {

                    // The recursive call returns a dictionary for element content or a scalar for
                    // text content. Values in the tree are therefore dictionaries, lists, ints,
                    // doubles, bools, strings or null.
                    value = XmlToDictionary(node, transformTable);
                }
                else
                {
                    // A leaf value is returned at once as the value of the whole parent, so
                    // <Width>100</Width> becomes 100 instead of a dictionary. Parsing tries int,
                    // then double, then bool, then plain text: "100" gives int 100, "1.5" a
                    // double, "True" a bool, and anything else the raw string. These overloads
                    // take no format provider, so they use the current culture.
                    if (int.TryParse(node.Value, out int tempValueInt))
                    {
                        return tempValueInt;
                    }
                    else if (double.TryParse(node.Value, out double tempValueDouble))
                    {
                        return tempValueDouble;
                    }
                    else if (bool.TryParse(node.Value, out bool tempValueBool))
                    {
                        return tempValueBool;
                    }
                    else if (node.Value != null)
                    {
                        // A childless element such as <Empty/> has a null Value, so none of the
                        // returns fire. It is stored below as the key Empty mapped to null.
                        return node.Value;
                    }
                }

                // tempName becomes the output key: trimmed, first letter upper-cased, then renamed
                // through transformTable.
                string tempName = node.Name.Trim();

                //convert first letter if that letter is not upper
                if (tempName.ToCharArray()[0] != tempName.ToUpper().ToCharArray()[0])
                {
                    char firstLetter = tempName.ToUpper().ToCharArray()[0];
                    tempName = firstLetter + tempName.Remove(0, 1);
                }

                //use transformTable to do the converstion
                foreach (string key in transformTable.Keys)
                {
                    if (key.Equals(tempName))
                    {
                        tempName = transformTable[key];
                        break;
                    }
                }

                //Save the converted dictionary
                if (!result.ContainsKey(tempName))
                {
                    result[tempName] = value;
                }
                else if (result[tempName] != null && result[tempName].GetType().Equals(typeof(List<object>)))
                {
                    ((List<object>)result[tempName]).Add(value);
                }
                else if (result[tempName] != null)
                {
                    List<object> tempL = new List<object>();
                    tempL.Add(result[tempName]);
                    tempL.Add(value);
                    result[tempName] = tempL;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads canvas size and data source declarations from the converted root into data, so it
        /// depends on the shape InitialConvert produces. It appends to data.DataSource without
        /// clearing it, so calling it twice with the same data duplicates the entries.
        /// </summary>
        public static void GetDataInfo(ref Dictionary<string, object> xmlDictionary, ref DataInfo data)
        {
            // Only AppStyle given as a list is read; a single AppStyle element is a dictionary and
            // is skipped. Each entry pairs a Property with a Value, and Property is compared
            // case-sensitively with "width" and "height".
            if (xmlDictionary.ContainsKey("AppStyle") && xmlDictionary["AppStyle"].GetType().Equals(typeof(List<object>)))
            {
                foreach (Dictionary<string, object> tempDic in xmlDictionary["AppStyle"] as List<object>)
                {
                    if (tempDic.ContainsKey("Property") && tempDic.ContainsKey("Value") && tempDic["Property"].Equals("width"))
                    {
                        // The unboxing cast needs Value to have been parsed as an int by
                        // XmlToDictionary. A value such as "100px" stays a string, and the cast
                        // throws InvalidCastException.
                        data.Width = (int)tempDic["Value"];
                    }
                    if (tempDic.ContainsKey("Property") && tempDic.ContainsKey("Value") && tempDic["Property"].Equals("height"))
                    {
                        data.Height = (int)tempDic["Value"];
                    }
                }
            }

            // Data sources come either from a Datasources block with DataSource children, or from
            // DataSourceId and MainDataNode set directly on Definition. The block is checked
            // first, and the direct keys are read only when there is no block.
            if (xmlDictionary.ContainsKey("Definition"))
            {
                if ((xmlDictionary["Definition"] as Dictionary<string, object>).ContainsKey("Datasources"))
                {
                    Dictionary<string, object> tempData = (xmlDictionary["Definition"] as Dictionary<string, object>)["Datasources"] as Dictionary<string, object>;
                    if (tempData.ContainsKey("DataSource"))
                    {
                        // Several DataSource children arrive as a list and one child as a
                        // dictionary. Both paths build one ClipDataSourceInfo per child.
                        if (tempData["DataSource"].GetType() == typeof(List<object>))
                        {
                            foreach (Dictionary<string, object> tempDic in tempData["DataSource"] as List<object>)
                            {
                                ClipDataSourceInfo tempDataSource = new ClipDataSourceInfo();
                                // The MainDataNode key alone sets the id to "items" and items per
                                // slide to "ALL". An explicit DataSourceId then replaces the id,
                                // and ItemsPerSlide replaces the count last, so explicit values
                                // always override these defaults.
                                if (tempDic.ContainsKey("MainDataNode"))
                                {
                                    if (tempDic["MainDataNode"] != null)
                                    {
                                        tempDataSource.MainDataNode = tempDic["MainDataNode"].ToString();
                                    }
                                    tempDataSource.DataSourceId = "items";
                                    tempDataSource.ItemsPerSlide = "ALL";
                                }
                                if (tempDic.ContainsKey("DataSourceId"))
                                {
                                    tempDataSource.DataSourceId = tempDic["DataSourceId"].ToString();
                                    tempDataSource.ItemsPerSlide = "ALL";
                                }
                                if (tempDic.ContainsKey("ItemsPerSlide"))
                                {
                                    tempDataSource.ItemsPerSlide = tempDic["ItemsPerSlide"].ToString();
                                }

                                // Each child adds one entry, even one that had none of the keys
                                // and so keeps the ClipDataSourceInfo defaults.
                                data.DataSource.Add(tempDataSource);
                            }
                        }
                        else
                        {
                            // With a single child, the "items" and "ALL" defaults apply only when
                            // MainDataNode is non-null. In the list path above, the key alone is
                            // enough.
                            ClipDataSourceInfo tempDataSource = new ClipDataSourceInfo();
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                            if ((tempData["DataSource"] as Dictionary<string, object>).ContainsKey("MainDataNode"))
                            {
                                if ((tempData["DataSource"] as Dictionary<string, object>)["MainDataNode"] != null)
                                {
                                    tempDataSource.MainDataNode = (tempData["DataSource"] as Dictionary<string, object>)["MainDataNode"].ToString();
                                    tempDataSource.DataSourceId = "items";
                                    tempDataSource.ItemsPerSlide = "ALL";
                                }
                            }
                            if ((tempData["DataSource"] as Dictionary<string, object>).ContainsKey("DataSourceId"))
                            {
                                tempDataSource.DataSourceId = (tempData["DataSource"] as Dictionary<string, object>)["DataSourceId"].ToString();
                                tempDataSource.ItemsPerSlide = "ALL";
                            }

                            if ((tempData["DataSource"] as Dictionary<string, object>).ContainsKey("ItemsPerSlide"))
                            {
                                tempDataSource.ItemsPerSlide = (tempData["DataSource"] as Dictionary<string, object>)["ItemsPerSlide"].ToString();
                            }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                            data.DataSource.Add(tempDataSource);
                            return;
                        }
                    }
                }
                else if ((xmlDictionary["Definition"] as Dictionary<string, object>).ContainsKey("DataSourceId") || (xmlDictionary["Definition"] as Dictionary<string, object>).ContainsKey("MainDataNode"))
                {
                    // A Definition-level declaration produces exactly one data source.
                    // ItemsPerSlide keeps the ClipDataSourceInfo default unless it is given.
                    ClipDataSourceInfo tempDataSource = new ClipDataSourceInfo();

#pragma warning disable CS8602 // Dereference of a possibly null reference.
                    if ((xmlDictionary["Definition"] as Dictionary<string, object>).ContainsKey("MainDataNode"))
                    {
                        tempDataSource.MainDataNode = (xmlDictionary["Definition"] as Dictionary<string, object>)["MainDataNode"].ToString();
                        // A bare "_Message" node is widened to "MessageList._Message"; any other
                        // value is kept as written.
                        if (tempDataSource.MainDataNode == "_Message")
                        {
                            tempDataSource.MainDataNode = "MessageList._Message";
                        }
                        tempDataSource.DataSourceId = "items";
                    }
                    // An explicit DataSourceId overrides the "items" default set from
                    // MainDataNode.
                    if ((xmlDictionary["Definition"] as Dictionary<string, object>).ContainsKey("DataSourceId"))
                    {
                        tempDataSource.DataSourceId = (xmlDictionary["Definition"] as Dictionary<string, object>)["DataSourceId"].ToString();
                    }
                    if ((xmlDictionary["Definition"] as Dictionary<string, object>).ContainsKey("ItemsPerSlide"))
                    {
                        tempDataSource.ItemsPerSlide = (xmlDictionary["Definition"] as Dictionary<string, object>)["ItemsPerSlide"].ToString();
                    }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                    data.DataSource.Add(tempDataSource);
                }
            }
        }

        /// <summary>
        /// Converts one component element into its output dictionary and recurses into children for
        /// Complex and Form. dataSourceNodeInfo holds the parent's data source at index 0 and its
        /// data source node at index 1; the top level passes two empty strings. Branch helpers move
        /// the keys they handle into result and remove them from xmlDictionnary, and whatever is
        /// left is copied unchanged at the end. A key present in both places makes that final Add
        /// throw ArgumentException.
        /// </summary>
        private static Dictionary<string, object> ConvertComponent(Dictionary<string, object> xmlDictionnary, string componentName, Dictionary<string, string> componentNameTable, Dictionary<string, string> drawTypeNameTable, string[] dataSourceNodeInfo, bool isMessageClip, DataInfo data)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            // Every component starts with Load set to true. Condition handling below may set Load
            // to false and add a Change entry that sets it back to true.
            result.Add("Load", true);
            // A name missing from the table throws KeyNotFoundException, and a value that is not
            // an integer string throws FormatException. Callers only pass names they have already
            // found in the table.
            int component = int.Parse(componentNameTable[componentName]);
            switch (component)
            {
                //Text, Label and Ticker
                case (int)ComponentName.Text:
                case (int)ComponentName.Label:
                case (int)ComponentName.Ticker:
                    // Label and Ticker get fixed type names; Text uses the element name in lower
                    // case.
                    if (component == (int)ComponentName.Label)
                    {
                        result.Add("Type", "label");
                    }
                    else if (component == (int)ComponentName.Ticker)
                    {
                        result.Add("Type", "ticker");
                    }
                    else
                    {
                        result.Add("Type", componentName.ToLower());
                    }

                    // The content sources exclude each other and are tried in this order: an
                    // inline Value or ValueHTML, then a DataSourceNode binding, then a ModelConfig
                    // field. Each path fills result["ValueTable"] with TextInfo entries.
                    if (xmlDictionnary.ContainsKey("ValueHTML") || xmlDictionnary.ContainsKey("Value"))
                    {
                        TextValueTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo, isMessageClip);
                    }
                    else if (xmlDictionnary.ContainsKey("DataSourceNode"))
                    {
                        if (xmlDictionnary.ContainsKey("DataSource"))
                        {
                            // The component's own DataSource is stored first, so
                            // TextDataSourceNodeTransform uses it when the node has no colon. It
                            // is then removed so the final copy does not add it again.
                            result.Add("DataSource", xmlDictionnary["DataSource"]);
                            xmlDictionnary.Remove("DataSource");
                        }
                        result.Add("ValueTable", new List<TextInfo>());
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
                        DateFormat? dateFormat = null;
                        NumberFormat? numberFormat = null;
                        TextFormatting? textFormatting = null;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
                        // Component-level DateFormat, CurrencyFormat, NumberFormat or TextFormat
                        // keys produce at most one format object, which applies to this single
                        // binding.
                        GlobalTextElementFormat(xmlDictionnary, ref dateFormat, ref numberFormat, ref textFormatting);

                        TextDataSourceNodeTransform(xmlDictionnary["DataSourceNode"].ToString(), ref result, dataSourceNodeInfo, dateFormat, numberFormat, textFormatting);
                        // Removed after use so the final copy loop does not add DataSourceNode
                        // again.
                        xmlDictionnary.Remove("DataSourceNode");
                    }
                    else if (xmlDictionnary.ContainsKey("ModelConfig"))
                    {
                        DateFormat? dateFormat = null;
                        NumberFormat? numberFormat = null;
                        TextFormatting? textFormatting = null;
                        GlobalTextElementFormat(xmlDictionnary, ref dateFormat, ref numberFormat, ref textFormatting);
                        TextModelConfigTransform(xmlDictionnary, ref result, isMessageClip, dateFormat, numberFormat, textFormatting);
                        xmlDictionnary.Remove("ModelConfig");
                    }

                    // Languages is handled after the main value. Each language gets its own
                    // content under result["Languages"], while the default ValueTable stays at the
                    // top level.
                    if (xmlDictionnary.ContainsKey("Languages"))
                    {
                        TextMultilanguagesTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo, isMessageClip);
                    }

                    if (xmlDictionnary.ContainsKey("Style"))
                    {
                        StyleTransform(ref xmlDictionnary, ref result);
                    }

                    // Content conditions are converted with the parent's data source context, the
                    // same one this component received.
                    if (xmlDictionnary.ContainsKey("ContentConditions"))
                    {
                        ContentConditionsTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo);
                    }
                    break;

                //Canvas
                case (int)ComponentName.Canvas:
                    result.Add("Type", componentName.ToLower());
                    // Graphics carries fill, stroke and shape. Without it the canvas gets only its
                    // type and the copied keys.
                    if (xmlDictionnary.ContainsKey("Graphics"))
                    {
                        CanvasGraphicTransform(ref xmlDictionnary, ref result, drawTypeNameTable);
                    }
                    break;

                //Background
                case (int)ComponentName.Background:
                    result.Add("Type", componentName.ToLower());
                    break;

                //Media
                case (int)ComponentName.Media:
                    // Media gets the "image" type only when the element has no Type. An explicit
                    // Type is not moved here; it reaches the output through the final copy loop.
                    if (!xmlDictionnary.ContainsKey("Type"))
                    {
                        result.Add("Type", "image");
                    }

                    // A DataSourceNode binding takes precedence over Source. A Source only has its
                    // images/template/ prefix stripped and, when bracketed, is split into
                    // DataSource and Source.
                    if (xmlDictionnary.ContainsKey("DataSourceNode"))
                    {
                        MediaDataSourceNodeTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo);
                    }
                    else if (xmlDictionnary.ContainsKey("Source"))
                    {
                        // Stripped before MediaSourceTransform, so an unbracketed path that stays
                        // in xmlDictionnary also loses the prefix.
                        xmlDictionnary["Source"] = RemoveImageTemplateFromSource(xmlDictionnary["Source"] as string);
                        MediaSourceTransform(ref xmlDictionnary, ref result);
                    }

                    if (xmlDictionnary.ContainsKey("Languages"))
                    {
                        MediaMultilanguagesTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo);
                    }

                    // Runs for every media element; without a Size key nothing is added.
                    HandleImageSize(ref xmlDictionnary, ref result);

                    if (xmlDictionnary.ContainsKey("Style"))
                    {
                        // For media, Style is reduced to a Border dictionary instead of the
                        // general style list, and Style is removed even when it is a single
                        // string.
                        MediaBorderStyle(ref xmlDictionnary, ref result);
                    }

                    // Only the Tint of TweenInTo is kept; the rest of TweenInTo is dropped
                    // together with the key.
                    if (xmlDictionnary.ContainsKey("TweenInTo"))
                    {
#pragma warning disable CS8604 // Possible null reference argument.
                        if ((xmlDictionnary["TweenInTo"] as Dictionary<string, object>).ContainsKey("Tint"))
                        {
                            result.Add("Tint", (xmlDictionnary["TweenInTo"] as Dictionary<string, object>)["Tint"]);
                        }
#pragma warning restore CS8604 // Possible null reference argument.
                        xmlDictionnary.Remove("TweenInTo");
                    }

                    break;

                //Clock
                case (int)ComponentName.Clock:
                    result.Add("Type", componentName.ToLower());
                    if (xmlDictionnary.ContainsKey("Style"))
                    {
                        StyleTransform(ref xmlDictionnary, ref result);
                    }
                    break;

                //Web
                case (int)ComponentName.Web:
                    result.Add("Type", componentName.ToLower());
                    break;

                //Complex
                case (int)ComponentName.Complex:
                    // A Scroll value containing "auto" turns the complex into a listing. The
                    // Contains check is case-sensitive.
                    if (xmlDictionnary.ContainsKey("Scroll") && xmlDictionnary["Scroll"].ToString().Contains("auto"))
                    {
                        result.Add("Type", "listing");
                    }
                    else
                    {
                        result.Add("Type", componentName.ToLower());
                    }

                    // Joins this component's data context to the parent's: a missing value is
                    // inherited and a present one is prefixed. With parent info {"News", "Items"},
                    // a DataSource "Sub" and a node "Title", the component gets "News:Sub" and
                    // "Items.Title". Its own children then receive these joined values as their
                    // dataSourceNodeInfo.
                    if (!xmlDictionnary.ContainsKey("DataSource"))
                    {
                        xmlDictionnary.Add("DataSource", dataSourceNodeInfo[0]);
                    }
                    else if (dataSourceNodeInfo[0] != "" && dataSourceNodeInfo[0] != null)
                    {
                        xmlDictionnary["DataSource"] = dataSourceNodeInfo[0] + ":" + xmlDictionnary["DataSource"];
                    }

                    if (!xmlDictionnary.ContainsKey("DataSourceNode"))
                    {
                        xmlDictionnary.Add("DataSourceNode", dataSourceNodeInfo[1]);
                    }
                    else if (dataSourceNodeInfo[1] != "" && dataSourceNodeInfo[1] != null)
                    {
                        xmlDictionnary["DataSourceNode"] = dataSourceNodeInfo[1] + "." + xmlDictionnary["DataSourceNode"];
                    }

#pragma warning disable CS8604 // Possible null reference argument.
                    // ChildLoad defaults to true. The ConditionsTransform call right after may set
                    // it to false when the element has ChildConditions or childLoad entries. That
                    // call runs before children are converted, so the sub-index step below can see
                    // ChildConditions. The general call after the switch handles a condition key
                    // this one left in place.
                    result.Add("ChildLoad", true);
                    ConditionsTransform(ref xmlDictionnary, ref result, new string[] { xmlDictionnary["DataSource"] as string, xmlDictionnary["DataSourceNode"] as string });
                    // When child conditions exist, every declared data source whose id equals this
                    // component's joined DataSource gets the component Id as a sub-index.
                    // GetDataInfo filled data.DataSource earlier in Converter.
                    if (result.ContainsKey("ChildConditions") && (result["ChildConditions"] as List<object>).Count > 0)
                    {
                        string tempDataSourceId = xmlDictionnary["DataSource"] as string;
                        foreach (ClipDataSourceInfo tempDataSource in data.DataSource)
                        {
                            if (tempDataSource.DataSourceId == tempDataSourceId)
                            {
                                // Id is read with an as-cast, so an Id that XmlToDictionary parsed
                                // as a number is passed as null.
                                tempDataSource.AddSubIndex(xmlDictionnary["Id"] as string);
                            }
                        }
                    }
                    // Children are found by looking up every component name in this element. Their
                    // output order therefore follows the table's key order, not document order.
                    result.Add("Object", new List<object>());
                    foreach (string key in componentNameTable.Keys)
                    {
                        if (xmlDictionnary.ContainsKey(key))
                        {
                            if (xmlDictionnary[key] != null)
                            {
                                if (xmlDictionnary[key].GetType().Equals(typeof(List<object>)))
                                {
                                    // Each child receives this component's joined DataSource and
                                    // DataSourceNode as its parent context. This is how nesting
                                    // builds paths such as "A:B" and "Items.Title".
                                    foreach (object tempDic in xmlDictionnary[key] as List<object>)
                                    {
                                        (result["Object"] as List<object>).Add(ConvertComponent(tempDic as Dictionary<string, object>, key, componentNameTable, drawTypeNameTable, new string[] { xmlDictionnary["DataSource"] as string, xmlDictionnary["DataSourceNode"] as string }, isMessageClip, data));
                                    }
                                }
                                else
                                {
                                    (result["Object"] as List<object>).Add(ConvertComponent(xmlDictionnary[key] as Dictionary<string, object>, key, componentNameTable, drawTypeNameTable, new string[] { xmlDictionnary["DataSource"] as string, xmlDictionnary["DataSourceNode"] as string }, isMessageClip, data));
                                }
                            }
                            // Removed even when the value is null, so child elements are never
                            // copied raw by the final loop.
                            xmlDictionnary.Remove(key);
                        }
                    }
                    break;

                //Timer
                case (int)ComponentName.Timer:
                    result.Add("Type", "timer");
                    break;

                //Pager
                case (int)ComponentName.Pager:
                    result.Add("Type", "pager");
                    break;

                //OnLoad
                case (int)ComponentName.OnLoad:
                    result.Add("Type", "onLoad");
                    break;

                //Map
                case (int)ComponentName.Map:
                    // A map's XML Type names a map variant, so it moves to MapType before the
                    // fixed component Type is added. This also keeps the final copy from adding
                    // Type a second time.
                    if (xmlDictionnary.ContainsKey("Type"))
                    {
                        result.Add("MapType", xmlDictionnary["Type"]);
                        xmlDictionnary.Remove("Type");
                    }
                    result.Add("Type", "map");
                    break;

                //Sound
                case (int)ComponentName.Sound:
                    result.Add("Type", "sound");

                    // Sound sources only lose the images/template/ prefix. The Source value stays
                    // in xmlDictionnary and is copied by the final loop.
                    if (xmlDictionnary.ContainsKey("Source"))
                    {
                        xmlDictionnary["Source"] = RemoveImageTemplateFromSource(xmlDictionnary["Source"] as string);
                    }
                    break;

                //Input
                case (int)ComponentName.Input:
                    //We need to put the converted type first in the dictionary so that in case of Value and ValueHTML we know which type of input it is.
                    if (xmlDictionnary.ContainsKey("Type"))
                    {
#pragma warning disable CS8604 // Possible null reference argument.
                        result.Add("InputType", xmlDictionnary["Type"]);
#pragma warning restore CS8604 // Possible null reference argument.
                        // Removed so that the Type added at the end of this branch does not clash
                        // with the XML one.
                        xmlDictionnary.Remove("Type");
                    }
                    // Only Value is checked here, not ValueHTML. When Value is present,
                    // TextValueTransform still uses ValueHTML in its place if both exist.
                    if (xmlDictionnary.ContainsKey("Value"))
                    {
                        TextValueTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo, isMessageClip);
                    }
                    else if (xmlDictionnary.ContainsKey("ModelConfig"))
                    {
                        DateFormat? dateFormat = null;
                        NumberFormat? numberFormat = null;
                        TextFormatting? textFormatting = null;
                        GlobalTextElementFormat(xmlDictionnary, ref dateFormat, ref numberFormat, ref textFormatting);
                        TextModelConfigTransform(xmlDictionnary, ref result, isMessageClip, dateFormat, numberFormat, textFormatting);
                        xmlDictionnary.Remove("ModelConfig");
                    }

                    if (xmlDictionnary.ContainsKey("Languages"))
                    {
                        TextMultilanguagesTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo, isMessageClip);
                    }

                    if (xmlDictionnary.ContainsKey("Style"))
                    {
                        StyleTransform(ref xmlDictionnary, ref result);
                    }

                    if (xmlDictionnary.ContainsKey("ContentConditions"))
                    {
                        ContentConditionsTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo);
                    }
                    // Added last, so in the result's insertion order the converted keys come
                    // before Type.
                    result.Add("Type", "input");
                    break;

                //Keyboard
                case (int)ComponentName.KeyBoard:
                    result.Add("Type", "keyboard");
                    break;

                //Form
                case (int)ComponentName.Form:
                    result.Add("Type", "form");
                    result.Add("Object", new List<object>());
#pragma warning disable CS8604 // Possible null reference argument.
                    foreach (string key in componentNameTable.Keys)
                    {
                        if (xmlDictionnary.ContainsKey(key))
                        {
                            if (xmlDictionnary[key] != null)
                            {
                                // Unlike Complex, Form does not prefix. Its own DataSource and
                                // DataSourceNode replace the inherited ones for its children, and
                                // the inherited pair is used only when they are missing. The
                                // Form's own DataSource keys stay in xmlDictionnary and are copied
                                // by the final loop.
                                string tempDataSource = xmlDictionnary.ContainsKey("DataSource") ? xmlDictionnary["DataSource"].ToString() : dataSourceNodeInfo[0];
                                string tempDataSourceNode = xmlDictionnary.ContainsKey("DataSourceNode") ? xmlDictionnary["DataSourceNode"].ToString() : dataSourceNodeInfo[1];
                                if (xmlDictionnary[key].GetType().Equals(typeof(List<object>)))
                                {
                                    foreach (object tempDic in xmlDictionnary[key] as List<object>)
                                    {
                                        (result["Object"] as List<object>).Add(ConvertComponent(tempDic as Dictionary<string, object>, key, componentNameTable, drawTypeNameTable, new string[] { tempDataSource, tempDataSourceNode }, isMessageClip, data));
                                    }
                                }
                                else
                                {
                                    (result["Object"] as List<object>).Add(ConvertComponent((xmlDictionnary[key] as Dictionary<string, object>), key, componentNameTable, drawTypeNameTable, new string[] { tempDataSource, tempDataSourceNode }, isMessageClip, data));
                                }
                            }
                            // Removed even when null, so child elements never reach the final
                            // copy.
                            xmlDictionnary.Remove(key);
                        }
                    }
#pragma warning restore CS8604 // Possible null reference argument.
                    break;

                //Checkbox
                case (int)ComponentName.Checkbox:
                    result.Add("Type", "checkbox");
                    break;

                //Slider
                case (int)ComponentName.Slider:
                    result.Add("Type", "slider");
                    break;

                //Thumbnails
                case (int)ComponentName.Thumbnails:
                    result.Add("Type", "thumbnails");

                    // Maps the old overflow direction: "left" becomes "rows", "top" becomes
                    // "columns", and any other value is kept.
                    if (xmlDictionnary.ContainsKey("OverflowDirection"))
                    {
                        if (xmlDictionnary["OverflowDirection"].ToString() == "left")
                        {
                            xmlDictionnary["OverflowDirection"] = "rows";
                        }
                        else if (xmlDictionnary["OverflowDirection"].ToString() == "top")
                        {
                            xmlDictionnary["OverflowDirection"] = "columns";
                        }
                    }

                    if (xmlDictionnary.ContainsKey("Style"))
                    {
                        // Only a single style string that starts with "borderColor:" is used.
                        // "borderColor:#FF0000" gives BorderColor "#FF0000" and drops any plain
                        // BorderColor key so it is not copied as well. Any other style is
                        // discarded.
                        string tempStyle = xmlDictionnary["Style"] as string;
                        if (tempStyle.IndexOf("borderColor:") == 0)
                        {
                            tempStyle = tempStyle.Replace("borderColor:", "");
                            result.Add("BorderColor", tempStyle);
                            if (xmlDictionnary.ContainsKey("BorderColor"))
                            {
                                xmlDictionnary.Remove("BorderColor");
                            }
                        }
                        xmlDictionnary.Remove("Style");
                    }

                    // Uses the same size mapping as media.
                    HandleImageSize(ref xmlDictionnary, ref result);
                    break;

                //Dropdown
                case (int)ComponentName.Dropdown:
                    result.Add("Type", "dropdown");
                    break;

                //ListChar
                case (int)ComponentName.ListChar:
                    result.Add("Type", "listChar");
                    break;

                //OnClose
                case (int)ComponentName.OnClose:
                    result.Add("Type", "onClose");
                    break;

                //OnMotion
                case (int)ComponentName.OnMotion:
                    result.Add("Type", "onMotion");
                    break;

                //OnKeyPress
                case (int)ComponentName.OnKeyPress:
                    result.Add("Type", "onKeyPress");
                    break;

                //Conditions
                case (int)ComponentName.Conditions:
                    result.Add("Type", "conditions");
                    break;
            }

            // Runs for every component after its branch. Each call handles at most one of
            // LoadCondition, ChildConditions and Conditions, so for Complex this picks up a key
            // the earlier call left in place.
            ConditionsTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo);

            // Events must be converted before the copy loop, so that the raw Events and Actions
            // keys are gone from xmlDictionnary.
            EventsTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo);

            // Every key not handled above passes through unchanged, keeping its XML name and
            // value. A key already written to result makes Add throw ArgumentException.
            foreach (string key in xmlDictionnary.Keys)
            {
                result.Add(key, xmlDictionnary[key]);
            }

            return result;
        }

        /// <summary>
        /// Turns Style into a list of two-element string arrays [name, value]. Each entry splits at
        /// its first colon, and the value may itself contain colons: "fontSize: 12px" gives
        /// ["fontSize", "12px"] after trimming. An entry with no colon makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static void StyleTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result)
        {
            List<object> tempValue = new List<object>();
            // Starting MOGT integration, some styles will have multiple values in a array
            if (xmlDictionnary["Style"].GetType().Equals(typeof(List<object>)))
            {
                // Positions of fontFamily and fontFamilyHTML in tempValue, or -1 when absent. If a
                // name appears more than once, its last position is kept.
                int indexFontFamily = -1;
                int indexFontFamilyHTML = -1;
                for (int i = 0; i < (xmlDictionnary["Style"] as List<object>).Count; i++)
                {
                    string tempName = (xmlDictionnary["Style"] as List<object>)[i].ToString().Split(':')[0];
                    string tempValueStr = (xmlDictionnary["Style"] as List<object>)[i].ToString().Substring((tempName.Length + 1));
                    tempValueStr = tempValueStr.Trim();
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                    // A value written as [getFromData:X] is unwrapped to X by dropping everything
                    // up to the first colon and the closing bracket. "[getFromData:Data:Color]"
                    // becomes "Data:Color".
                    if (tempValueStr.Contains("[getFromData:") && tempValueStr.Last() == ']')
                    {
                        tempValueStr = tempValueStr.Substring(tempValueStr.IndexOf(":") + 1);
                        tempValueStr = tempValueStr.Remove(tempValueStr.Length - 1, 1);
                    }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                    // Entries keep the order of the Style elements.
                    tempValue.Add(new string[] { tempName, tempValueStr });

                    //Use in MOGT integration only. HTMLValue will overwrite Value, only if there is a HTMLValue
                    if (tempName == "fontFamilyHTML")
                    {
                        indexFontFamilyHTML = i;
                    }

                    if (tempName == "fontFamily")
                    {
                        indexFontFamily = i;
                    }
                }

                //Since we only want to overwrite legacy style (html), not overwrite them and leave a dupicate
                if (indexFontFamily != -1 && indexFontFamilyHTML != -1)
                {
                    (tempValue[indexFontFamilyHTML] as string[])[0] = "fontFamily";
                    // The rename happens first and the plain fontFamily entry is removed
                    // afterwards by index, so the HTML value survives under the name fontFamily.
                    // Removing an entry shifts the ones after it, which is why the rename must
                    // come before the removal.
                    tempValue.RemoveAt(indexFontFamily);
                }
                //If there isn't a fontFamily variant, but a fontFamilyHTML variant, just update the existing value as a real fontFamily
                else if (indexFontFamilyHTML != -1)
                {
                    (tempValue[indexFontFamilyHTML] as string[])[0] = "fontFamily";
                }
            }
            else
            {
                // A single Style string follows the same split and unwrap rules, and a
                // fontFamilyHTML name is simply renamed.
                string tempName = (xmlDictionnary["Style"] as string).Split(':')[0];
                string tempValueStr = (xmlDictionnary["Style"] as string).Substring((tempName.Length + 1));
                tempValueStr = tempValueStr.Trim();
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                if (tempValueStr.Contains("[getFromData:") && tempValueStr.Last() == ']')
                {
                    tempValueStr = tempValueStr.Substring(tempValueStr.IndexOf(":") + 1);
                    tempValueStr = tempValueStr.Remove(tempValueStr.Length - 1, 1);
                }
#pragma warning restore CS8602 // Dereference of a possibly null reference.

                // StyleTransform for MOGT, overwrite HTML to legacy Value (or overwrite the Value with the legacy value)
                if (tempName == "fontFamilyHTML")
                {
                    tempName = "fontFamily";
                }

                tempValue.Add(new string[] { tempName, tempValueStr });
            }
            // result must not already contain Style, or Add throws. Style is removed from
            // xmlDictionnary so it is not copied raw.
            result.Add("Style", tempValue);
            xmlDictionnary.Remove("Style");
        }

        /// <summary>
        /// Converts each language child of Languages into its own content dictionary under
        /// result["Languages"], keyed by the language name with its first letter in lower case.
        /// Each language uses the same source order as the main text: Value or ValueHTML, then
        /// DataSourceNode, then ModelConfig. A language with none of these is skipped.
        /// </summary>
        private static void TextMultilanguagesTransform(ref Dictionary<string, object> xmlDictionary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo, bool isMessageClip)
        {
            if (xmlDictionary.ContainsKey("Languages"))
            {
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                // Only a dictionary of languages is handled. A scalar or a list leaves result
                // untouched, and Languages is still removed at the end.
                if (xmlDictionary["Languages"]?.GetType().Equals(typeof(Dictionary<string, object>)) ?? false)
                {
                    foreach (string key in (xmlDictionary["Languages"] as Dictionary<string, object>).Keys)
                    {
                        // Example: a key "Fr" becomes "fr"; only the first character changes.
                        string tempLang = key.First().ToString().ToLower() + key.Substring(1);
                        Dictionary<string, object>? tempValueHtml = (xmlDictionary["Languages"] as Dictionary<string, object>)[key] as Dictionary<string, object>;
                        if (tempValueHtml != null)
                        {
                            if (tempValueHtml.ContainsKey("Value") || tempValueHtml.ContainsKey("ValueHTML"))
                            {
                                Dictionary<string, object> elemContent = new Dictionary<string, object>();
                                // The language dictionary is passed by ref and loses its Value and
                                // ValueHTML keys here. The text entries go into elemContent, not
                                // into result.
                                TextValueTransform(ref tempValueHtml, ref elemContent, dataSourceNodeInfo, isMessageClip);
                                if (!result.ContainsKey("Languages"))
                                {
                                    result.Add("Languages", new Dictionary<string, object>());
                                }
                                (result["Languages"] as Dictionary<string, object>).Add(tempLang, elemContent);
                            }
                            else if (tempValueHtml.ContainsKey("DataSourceNode"))
                            {
                                Dictionary<string, object> elemContent = new Dictionary<string, object>();
                                // The first DataSource found applies to the whole component: the
                                // component's own key if present, otherwise the language's. It is
                                // stored at the top level, not per language.
                                if (!result.ContainsKey("DataSource"))
                                {
                                    if (xmlDictionary.ContainsKey("DataSource"))
                                    {
                                        result.Add("DataSource", xmlDictionary["DataSource"]);
                                    }
                                    else if (tempValueHtml.ContainsKey("DataSource"))
                                    {
                                        result.Add("DataSource", tempValueHtml["DataSource"]);
                                    }
                                }
                                elemContent.Add("ValueTable", new List<TextInfo>());
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
                                DateFormat? dateFormat = null;
                                NumberFormat? numberFormat = null;
                                TextFormatting? textFormatting = null;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
                                // The format comes from the component-level keys in xmlDictionary,
                                // not from the language entry, so all languages share the same
                                // date, number or text format.
                                GlobalTextElementFormat(xmlDictionary, ref dateFormat, ref numberFormat, ref textFormatting);
                                TextDataSourceNodeTransform(tempValueHtml["DataSourceNode"].ToString(), ref elemContent, dataSourceNodeInfo, dateFormat, numberFormat, textFormatting);
                                if (!result.ContainsKey("Languages"))
                                {
                                    result.Add("Languages", new Dictionary<string, object>());
                                }
                                (result["Languages"] as Dictionary<string, object>).Add(tempLang, elemContent);
                            }
                            else if (tempValueHtml.ContainsKey("ModelConfig"))
                            {
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
                                DateFormat? dateFormat = null;
                                NumberFormat? numberFormat = null;
                                TextFormatting? textFormatting = null;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
                                // As in the branch above, the format is read from the component,
                                // not from the language.
                                GlobalTextElementFormat(xmlDictionary, ref dateFormat, ref numberFormat, ref textFormatting);
                                Dictionary<string, object> elemContent = new Dictionary<string, object>();
                                TextModelConfigTransform(tempValueHtml, ref elemContent, isMessageClip, dateFormat, numberFormat, textFormatting);
                                if (!result.ContainsKey("Languages"))
                                {
                                    result.Add("Languages", new Dictionary<string, object>());
                                }
                                (result["Languages"] as Dictionary<string, object>).Add(tempLang, elemContent);
                            }
                        }
                    }
                }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
            }
            // Removed whether or not anything was converted, so the raw Languages block is never
            // copied.
            xmlDictionary.Remove("Languages");
        }

        /// <summary>
        /// Builds result["ValueTable"], a list of TextInfo entries alternating literal text and
        /// bindings written as [..] in Value or ValueHTML. HTML attributes in the literal text
        /// before a binding configure that binding: data-field, data-function, data-dateformat-*,
        /// data-datetime*, data-numberformat-* and data-textformat-*. The per-binding format state
        /// is cleared after each binding. result must not already contain ValueTable, since it is
        /// added with Add.
        /// </summary>
        private static void TextValueTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo, bool isMessageClip)
        {
            result.Add("ValueTable", new List<TextInfo>());
            // ValueHTML takes precedence over Value when both exist. It is copied into Value so
            // the rest of the method reads only Value.
            if (xmlDictionnary.ContainsKey("ValueHTML"))
            {
                xmlDictionnary["Value"] = xmlDictionnary["ValueHTML"];
            }

#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
#pragma warning disable CS8602 // Dereference of a possibly null reference.
#pragma warning disable CS8604 // Possible null reference argument.
            // A null Value, which is what an empty <Value/> element becomes, makes ToString throw
            // NullReferenceException.
            string tempWord = xmlDictionnary["Value"].ToString();
            if (xmlDictionnary.ContainsKey("DataSource"))
            {
                // A DataSource on the element becomes the default for bindings without a colon,
                // through TextDataSourceNodeTransform.
                result.Add("DataSource", xmlDictionnary["DataSource"]);
                xmlDictionnary.Remove("DataSource");
            }
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
#pragma warning restore CS8602 // Dereference of a possibly null reference.
#pragma warning restore CS8604 // Possible null reference argument.
            //In the xml file, the value we replace have '[' ']' for example: [Clip.Datasources.clip_DataSource.Stuff]
            //but in the new version of the producer, we need : Clip.Datasources.clip_DataSource:Stuff
            if (tempWord.Contains("<font") && tempWord.Contains("</font>"))
            {
                // Converts <font> tags to <span> tags. Regex.Split yields one more text piece than
                // there are tags, and the loop reads pieces at even j and tags at odd j to rebuild
                // the string. Example: <font size="12" color="#fff">Hi</font> gives the pieces ""
                // and "Hi</font>" plus one tag, and ends as <span style="font-size:12; color:#fff;
                // ">Hi</span>.
                string[] splittedTempWord = Regex.Split(tempWord, @"\<font.*?\>");
                MatchCollection matchedWord = Regex.Matches(tempWord, @"\<font.*?\>");
                // dec indexes the tag matches and increment indexes the text pieces; j runs over
                // both.
                int dec = 0;
                int increment = 0;

                tempWord = "";
                for (int j = 0; j < (splittedTempWord.Length + matchedWord.Count); j++)
                {
                    if (j % 2 == 0)
                    {
                        tempWord += splittedTempWord[increment];
                        increment++;
                    }
                    else
                    {
                        string newSpan = "";
                        if (!matchedWord[dec].Equals("<font>"))
                        {
                            int indexOfAttributeString;
                            int indexOfLast;
                            string tempFont = matchedWord[dec].Value;

                            newSpan += "<span style=\"";

                            //inlineStyle
                            if (tempFont.Contains("style"))
                            {
                                // The style attribute is read and cut out first, so the later
                                // searches for size and color cannot match inside its text, such
                                // as a font-size declaration. Each value is taken between the
                                // first two double quotes after the attribute name, then the whole
                                // name="value" text is removed from tempFont. Values must use
                                // double quotes.
                                indexOfAttributeString = tempFont.IndexOf('"', tempFont.IndexOf("style", 0));
                                indexOfLast = tempFont.IndexOf('"', indexOfAttributeString + 1);

                                newSpan += tempFont.Substring(indexOfAttributeString + 1, indexOfLast - indexOfAttributeString - 1) + " ";
                                tempFont = tempFont.Remove(tempFont.IndexOf("style", 0), indexOfLast - tempFont.IndexOf("style", 0) + 1);
                            }

                            //size
                            if (tempFont.Contains("size"))
                            {
                                indexOfAttributeString = tempFont.IndexOf('"', tempFont.IndexOf("size", 0));
                                indexOfLast = tempFont.IndexOf('"', indexOfAttributeString + 1);

                                newSpan += "font-size:" + tempFont.Substring(indexOfAttributeString + 1, indexOfLast - indexOfAttributeString - 1) + "; ";
                                tempFont = tempFont.Remove(tempFont.IndexOf("size", 0), indexOfLast - tempFont.IndexOf("size", 0) + 1);
                            }

                            //color
                            if (tempFont.Contains("color"))
                            {
                                indexOfAttributeString = tempFont.IndexOf('"', tempFont.IndexOf("color", 0));
                                indexOfLast = tempFont.IndexOf('"', indexOfAttributeString + 1);

                                newSpan += "color:" + tempFont.Substring(indexOfAttributeString + 1, indexOfLast - indexOfAttributeString - 1) + "; ";
                                tempFont = tempFont.Remove(tempFont.IndexOf("color", 0), indexOfLast - tempFont.IndexOf("color", 0) + 1);
                            }

                            //face
                            if (tempFont.Contains("face"))
                            {
                                indexOfAttributeString = tempFont.IndexOf('"', tempFont.IndexOf("face", 0));
                                indexOfLast = tempFont.IndexOf('"', indexOfAttributeString + 1);

                                newSpan += "font-family:" + tempFont.Substring(indexOfAttributeString + 1, indexOfLast - indexOfAttributeString - 1) + "; ";
                                tempFont = tempFont.Remove(tempFont.IndexOf("face", 0), indexOfLast - tempFont.IndexOf("face", 0) + 1);
                            }

                            // Once the known attributes are cut out, dropping the first five
                            // characters removes "<font". Any other attributes and the closing ">"
                            // remain and are appended to the span.
                            tempFont = tempFont.Remove(0, 5);

                            // When no style was collected, the tag opens as a bare "<span".
                            if (!newSpan.Equals("<span style=\""))
                            {
                                newSpan += '"';
                            }
                            else
                            {
                                newSpan = "<span";
                            }
                            newSpan += tempFont.TrimStart(' ');

                            tempWord += newSpan;
                        }
                        else
                        {
                            tempWord += matchedWord[dec]?.ToString();
                        }
                        dec++;
                    }
                }
                // Plain text replacements convert the remaining font text, such as the closing
                // tags, which the loop copied as they were.
                tempWord = tempWord.Replace("<font", "<span");
                tempWord = tempWord.Replace("</font>", "</span>");
            }

            // On N'A PAS de [] dans les newsTicker
            string? dataSourceNodeType = null;
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            // A component-level format key gives every literal text entry a format type. Date is
            // chosen over Number, and Number over Text.
            if (xmlDictionnary.ContainsKey("DateFormat"))
            {
                dataSourceNodeType = "Date";
            }
            else if (xmlDictionnary.ContainsKey("CurrencyFormat") || xmlDictionnary.ContainsKey("NumberFormat"))
            {
                dataSourceNodeType = "Number";
            }
            else if (xmlDictionnary.ContainsKey("TextFormat"))
            {
                dataSourceNodeType = "Text";
            }
#pragma warning restore CS8602 // Dereference of a possibly null reference.

#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
            // Formats for a single binding, collected from data-* attributes in the text before it
            // and cleared after each binding.
            DateFormat? dateFormat = null;
            NumberFormat? numberFormat = null;
            TextFormatting? textFormatting = null;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.

            // Set when the text before a binding declared data-function, so that binding becomes a
            // DataFunction placeholder.
            bool foundFunction = false;
#pragma warning disable CS8602 // Dereference of a possibly null reference.
#pragma warning disable CS8604 // Possible null reference argument.
            // Bindings are non-greedy [..] runs: "Hello [Data:Name]!" splits into "Hello " and "!"
            // with the single match "[Data:Name]". The pieces come from the converted text and the
            // matches from the stored Value.
            string[] splittedTempWord2 = Regex.Split(tempWord, @"\[.*?\]");
            MatchCollection matchedWord2 = Regex.Matches(xmlDictionnary["Value"].ToString(), @"\[.*?\]");
#pragma warning restore CS8602 // Dereference of a possibly null reference.
#pragma warning restore CS8604 // Possible null reference argument.

            // Set by a message-clip data-field so the following binding uses it in place of the
            // bracket text; cleared after each binding.
            string tempDataSourceNode = "";
            int tempIndexOfSplitWord = 0;
            int matchIndex = 0;

            // Set by a data-field in a clip that is not a message clip, so the next binding
            // becomes a ModelConfig entry.
            bool modelConfig = false;
            // Even j is literal text and odd j is a binding. tempIndexOfSplitWord counts pieces
            // and matchIndex counts matches, because j itself runs over both.
            for (int j = 0; j < (splittedTempWord2.Length + matchedWord2.Count); j++)
            {
                if (j % 2 == 0)
                {
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                    // An empty piece, such as the text before a leading binding, adds no entry but
                    // still advances tempIndexOfSplitWord.
                    if (splittedTempWord2[tempIndexOfSplitWord] != "")
                    {
                        // Literal text keeps its HTML, including any data-* attributes, as a Value
                        // entry.
                        TextInfo tempContent = new TextInfo
                        {
                            Value = splittedTempWord2[tempIndexOfSplitWord],
                            ValueType = "Value"
                        };
                        // Each literal gets its own format objects built from the component keys;
                        // they are not shared with the bindings.
                        if (dataSourceNodeType != null)
                        {
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
                            DateFormat? dateFormat2 = null;
                            NumberFormat? numberFormat2 = null;
                            TextFormatting? textFormatting2 = null;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
                            GlobalTextElementFormat(xmlDictionnary, ref dateFormat2, ref numberFormat2, ref textFormatting2);
                            tempContent.NumberFormat = numberFormat2;
                            tempContent.DateFormat = dateFormat2;
                            tempContent.TextFormatting = textFormatting2;
                            tempContent.FormatType = dataSourceNodeType;
                        }
                        (result["ValueTable"] as List<TextInfo>).Add(tempContent);
                        // data-field marks the next binding as a field name rather than a data
                        // path.
                        if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-field"))
                        {
                            //if it's not a messageClip, the field is read from the model config
                            if (!isMessageClip)
                            {
                                modelConfig = true;
                            }
                            else
                            {
                                // Message clips read from the "items" source. It is set only when
                                // no DataSource was given.
                                if (!result.ContainsKey("DataSource"))
                                {
                                    result.Add("DataSource", "items");
                                }
                                if (!splittedTempWord2[tempIndexOfSplitWord].Contains("data-function") && matchIndex < matchedWord2.Count)
                                {
                                    // [1..^1] strips the brackets: "[Title]" gives
                                    // "MessageList._Message.Structure.Title". The matchIndex check
                                    // covers the piece after the last bracket, which has no
                                    // binding to point at.
                                    tempDataSourceNode = "MessageList._Message.Structure." + matchedWord2[matchIndex].Value[1..^1];
                                }
                            }
                        }

                        // Convert the data-[type]format element added in the xml to a number/date/text format for newsTicker
                        if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-datetimeformat") && splittedTempWord2[tempIndexOfSplitWord].Contains("data-datetimelocale") ||
                            splittedTempWord2[tempIndexOfSplitWord].Contains("data-dateformat-format") && splittedTempWord2[tempIndexOfSplitWord].Contains("data-dateformat-locale"))
                        {
                            // Either attribute pair gives the date format: data-datetimeformat
                            // with data-datetimelocale, or data-dateformat-format with
                            // data-dateformat-locale. The first pair is used when both exist. Each
                            // value is the first double-quoted string after the attribute name,
                            // with the quotes removed: data-datetimelocale="fr-CA" gives "fr-CA".
                            dateFormat = new DateFormat();
                            if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-datetimeformat") && splittedTempWord2[tempIndexOfSplitWord].Contains("data-datetimelocale"))
                            {
#pragma warning disable CS8604 // Possible null reference argument.
                                dateFormat.Locale = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-datetimelocale")..]).Value;
                                dateFormat.Format = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-datetimeformat")..]).Value;
#pragma warning restore CS8604 // Possible null reference argument.
                            }
                            else
                            {
#pragma warning disable CS8604 // Possible null reference argument.
                                dateFormat.Locale = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-dateformat-locale")..]).Value;
                                dateFormat.Format = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-dateformat-format")..]).Value;
#pragma warning restore CS8604 // Possible null reference argument.
                            }
                            dateFormat.Locale = dateFormat.Locale.Replace("\"", "");
                            dateFormat.Format = dateFormat.Format.Replace("\"", "");

                        }
                        // A number format requires data-numberformat-locale. Style, currency and
                        // fraction digits are optional, and the currency is read only when the
                        // style is "currency".
                        if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-numberformat-locale"))
                        {
                            numberFormat = new NumberFormat();
#pragma warning disable CS8604 // Possible null reference argument.
                            numberFormat.Locale = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-numberformat-locale")..]).Value;
#pragma warning restore CS8604 // Possible null reference argument.
                            numberFormat.Locale = numberFormat.Locale.Replace("\"", "");
                            if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-numberformat-style"))
                            {
#pragma warning disable CS8604 // Possible null reference argument.
                                numberFormat.Style = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-numberformat-style")..]).Value;
#pragma warning restore CS8604 // Possible null reference argument.
                                numberFormat.Style = numberFormat.Style.Replace("\"", "");

                                if (numberFormat.Style == "currency")
                                {
                                    if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-numberformat-currency"))
                                    {
#pragma warning disable CS8604 // Possible null reference argument.
                                        // Example: data-numberformat-style="currency" with
                                        // data-numberformat-currency="EUR" sets Style "currency"
                                        // and Currency "EUR".
                                        numberFormat.Currency = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-numberformat-currency")..]).Value;
#pragma warning restore CS8604 // Possible null reference argument.
                                        numberFormat.Currency = numberFormat.Currency.Replace("\"", "");
                                    }
                                }
                            }
                            if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-numberformat-maximumfractiondigits"))
                            {
#pragma warning disable CS8604 // Possible null reference argument.
                                string tempMaximumFractionDigits = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-numberformat-maximumfractiondigits")..]).Value.Replace("\"", "");
#pragma warning restore CS8604 // Possible null reference argument.
                                // A fraction digit count that is not a number is ignored and
                                // leaves the NumberFormat default.
                                if (int.TryParse(tempMaximumFractionDigits, out int maxFraction))
                                {
                                    numberFormat.MaxFractionDigits = maxFraction;
                                }
                            }
                            if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-numberformat-minimumfractiondigits"))
                            {
#pragma warning disable CS8604 // Possible null reference argument.
                                string tempMinimumFractionDigits = new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-numberformat-minimumfractiondigits")..]).Value.Replace("\"", "");
#pragma warning restore CS8604 // Possible null reference argument.
                                if (int.TryParse(tempMinimumFractionDigits, out int minFraction))
                                {
                                    numberFormat.MinFractionDigits = minFraction;
                                }
                            }
                        }
                        // The text formatting flags must be "true" or "false" in any letter case;
                        // other text makes bool.Parse throw FormatException.
                        if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-textformat-removeall") || splittedTempWord2[tempIndexOfSplitWord].Contains("data-textformat-removelinks"))
                        {
                            textFormatting = new TextFormatting();
                            if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-textformat-removeall"))
                            {
#pragma warning disable CS8604 // Possible null reference argument.
                                textFormatting.RemoveAll = bool.Parse(new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-textformat-removeall")..]).Value.Replace("\"", ""));
#pragma warning restore CS8604 // Possible null reference argument.
                            }
                            if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-textformat-removelinks"))
                            {
#pragma warning disable CS8604 // Possible null reference argument.
                                textFormatting.RemoveLinks = bool.Parse(new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-textformat-removelinks")..]).Value.Replace("\"", ""));
#pragma warning restore CS8604 // Possible null reference argument.
                            }
                            if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-textformat-removelinksformatting"))
                            {
#pragma warning disable CS8604 // Possible null reference argument.
                                textFormatting.RemoveLinksFormatting = bool.Parse(new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-textformat-removelinksformatting")..]).Value.Replace("\"", ""));
#pragma warning restore CS8604 // Possible null reference argument.
                            }
                        }
                        // A data-function attribute turns the next binding into a function entry
                        // in result["DataFunction"]. The function name is the first quoted value
                        // after data-function, and every other data-* attribute in the same text
                        // becomes a parameter.
                        if (splittedTempWord2[tempIndexOfSplitWord].Contains("data-function"))
                        {
                            Dictionary<string, object> dataFunction = new Dictionary<string, object>();

                            // First we add the function name
                            int functionStartIndex = splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-function");
                            dataFunction.Add("Function", new Regex(@"\"".*?\""").Match(splittedTempWord2[tempIndexOfSplitWord][splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-function")..]).Value.Replace("\"", ""));

                            // Then we add all the parameters after
                            dataFunction.Add("Parameter", new Dictionary<string, string>());
                            // j + 1 is the step of the binding that follows this text in the
                            // alternating walk.
                            dataFunction.Add("ValueTableIndex", j + 1);
                            //split the args
                            int startingIndex = splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-");
                            while (startingIndex != -1)
                            {
                                //if == -1 -> substring crashes.
                                if (startingIndex != functionStartIndex && startingIndex >= 0 && startingIndex != functionStartIndex)
                                {
                                    // The key is the text between "data-" and "=", with its first
                                    // letter in upper case. data-field="Title" gives Field =
                                    // "Title", and data-numberformat-locale="fr" gives
                                    // Numberformat-locale = "fr".
                                    string key = new Regex("data-.*?=").Match(splittedTempWord2[tempIndexOfSplitWord][startingIndex..]).Value.Replace("data-", "").Replace("=", "");
                                    char[] keyChars = key.ToCharArray();
                                    keyChars[0] = char.ToUpper(keyChars[0]);
                                    key = new string(keyChars);
                                    string parameter = new Regex("\".*?\"").Match(splittedTempWord2[tempIndexOfSplitWord][startingIndex..]).Value.Replace("\"", "");
                                    // In a message clip a Field parameter becomes Node. It is
                                    // prefixed with "MessageList._Message.Structure." unless
                                    // already present, and Datasource is forced to "items".
                                    // data-field="Title" gives Node
                                    // "MessageList._Message.Structure.Title".
                                    if (key == "Field" & isMessageClip)
                                    {
                                        key = "Node";
                                        if (!parameter.Contains("MessageList._Message.Structure"))
                                        {
                                            parameter = "MessageList._Message.Structure." + parameter;
                                        }
                                        if ((dataFunction["Parameter"] as Dictionary<string, string>).ContainsKey("Datasource"))
                                        {
                                            (dataFunction["Parameter"] as Dictionary<string, string>)["Datasource"] = "items";
                                        }
                                        else
                                        {
                                            (dataFunction["Parameter"] as Dictionary<string, string>).Add("Datasource", "items");
                                        }
                                    }
                                    // A later attribute with the same key overwrites the earlier
                                    // value.
                                    if ((dataFunction["Parameter"] as Dictionary<string, string>).ContainsKey(key))
                                    {
                                        (dataFunction["Parameter"] as Dictionary<string, string>)[key] = parameter;
                                    }
                                    else
                                    {
                                        (dataFunction["Parameter"] as Dictionary<string, string>).Add(key, parameter);
                                    }
                                }
                                startingIndex = splittedTempWord2[tempIndexOfSplitWord].IndexOf("data-", startingIndex + 5);
                            }
                            // All function entries of one text go into one DataFunction list, in
                            // order.
                            if (!result.ContainsKey("DataFunction"))
                            {
                                result.Add("DataFunction", new List<object>());
                            }
                            (result["DataFunction"] as List<object>).Add(dataFunction);
                            foundFunction = true;
                        }
                    }
                    tempIndexOfSplitWord++;
                }
                else
                {
                    // The binding path is the bracket contents without the brackets, unless a
                    // message-clip data-field supplied one: "[Data:Name]" gives "Data:Name".
                    string tempDataSourceNode2 = tempDataSourceNode == "" ? matchedWord2[matchIndex].Value[1..^1] : tempDataSourceNode;
                    tempDataSourceNode = "";
                    // A function binding adds a placeholder with an empty Value. Its format is
                    // chosen in the order number, then date, then text.
                    if (foundFunction)
                    {
                        TextInfo tempValue = new TextInfo
                        {
#pragma warning disable CS8601 // Possible null reference assignment.
                            Value = "", ValueType = "DataFunction"
#pragma warning restore CS8601 // Possible null reference assignment.
                        };
                        // Number comes before date here and in the ModelConfig branch.
                        // TextDataSourceNodeTransform and TextModelConfigTransform check date
                        // first.
                        if (numberFormat != null)
                        {
                            tempValue.FormatType = "Number";
                            tempValue.NumberFormat = numberFormat;
                        }
                        else if (dateFormat != null)
                        {
                            tempValue.FormatType = "Date";
                            tempValue.DateFormat = dateFormat;
                        }
                        else if (textFormatting != null)
                        {
                            tempValue.FormatType = "Text";
                            tempValue.TextFormatting = textFormatting;
                        }
                        (result["ValueTable"] as List<TextInfo>).Add(tempValue);
                        foundFunction = false;
                    }
                    else if (modelConfig)
                    {
#pragma warning disable CS8601 // Possible null reference assignment.
                        // A field binding stores the bracket text as ModelConfig, with the same
                        // format precedence as the function branch.
                        TextInfo tempValue = new TextInfo { ValueType = "ModelConfig", ModelConfig = tempDataSourceNode2 };
#pragma warning restore CS8601 // Possible null reference assignment.
                        if (numberFormat != null)
                        {
                            tempValue.FormatType = "Number";
                            tempValue.NumberFormat = numberFormat;
                        }
                        else if (dateFormat != null)
                        {
                            tempValue.FormatType = "Date";
                            tempValue.DateFormat = dateFormat;
                        }
                        else if (textFormatting != null)
                        {
                            tempValue.FormatType = "Text";
                            tempValue.TextFormatting = textFormatting;
                        }

                        (result["ValueTable"] as List<TextInfo>).Add(tempValue);

                        modelConfig = false;
                    }
                    else
                    {
                        // A plain binding is resolved against the parent context and split into a
                        // data source and a node.
                        TextDataSourceNodeTransform(tempDataSourceNode2, ref result, dataSourceNodeInfo, dateFormat, numberFormat, textFormatting);
                    }
                    #region setNull
                    // Formats apply to one binding only; the next binding needs its own
                    // attributes.
                    dateFormat = null;
                    numberFormat = null;
                    textFormatting = null;
                    #endregion

                    matchIndex++;
                }
            }
            // The consumed keys are removed so the final copy in ConvertComponent does not add
            // them back.
            xmlDictionnary.Remove("Value");
            xmlDictionnary.Remove("ValueHTML");
        }

        /// <summary>
        /// Adds one DataSourceNode entry to result["ValueTable"], which must already exist. The
        /// path is prefixed with the parent's node and data source unless it already contains them,
        /// then split at its last colon. With parent info {"News", "Items"} and "Title":
        /// "Items.Title", then "News:Items.Title", giving DataSource "News" and node "Items.Title".
        /// </summary>
        private static void TextDataSourceNodeTransform(string tempWord, ref Dictionary<string, object> result, string[]? dataSourceNodeInfo, DateFormat? dateFormat = null, NumberFormat? numberFormat = null, TextFormatting? textFormatting = null)
        {
            if (dataSourceNodeInfo != null)
            {
                // The test is a substring check, so a path that contains the parent node text
                // anywhere is left without the prefix.
                tempWord = string.IsNullOrEmpty(dataSourceNodeInfo[1]) || tempWord.Contains(dataSourceNodeInfo[1]) ? tempWord : dataSourceNodeInfo[1] + "." + tempWord;
                tempWord = string.IsNullOrEmpty(dataSourceNodeInfo[0]) || tempWord.Contains(dataSourceNodeInfo[0] + ":") ? tempWord : dataSourceNodeInfo[0] + ":" + tempWord;
            }

            // getFromData: is stripped after prefixing. With parent data source "P",
            // "getFromData:Data:Name" becomes "P:Data:Name", which gives DataSource "P:Data" and
            // node "Name".
            if (tempWord.Contains("getFromData:"))
            {
                tempWord = tempWord.Replace("getFromData:", "");
            }
            string dataSource = "";
            // Splitting at the last colon keeps nested sources together: "A:B:Node" gives
            // DataSource "A:B" and node "Node".
            if (tempWord.Contains(':'))
            {
                dataSource = tempWord.Substring(0, tempWord.LastIndexOf(':'));
                tempWord = tempWord.Substring(tempWord.LastIndexOf(':') + 1);
            }
            else if (result.ContainsKey("DataSource"))
            {
                // Without a colon, the component's DataSource is used, or an empty string when
                // there is none.
                dataSource = result["DataSource"].ToString();
            }

            // The first binding sets the component's top-level DataSource. Later bindings keep
            // their own source only in their TextInfo.
            if (!result.ContainsKey("DataSource"))
            {
                result.Add("DataSource", dataSource);
            }

#pragma warning disable CS8601 // Possible null reference assignment.
            TextInfo temp = new TextInfo
            {
                ValueType = "DataSourceNode",
                DataSourceNode = tempWord,
                DataSource = dataSource
            };
#pragma warning restore CS8601 // Possible null reference assignment.

            // Only one format is attached: date first, then number, then text.
            if (dateFormat != null)
            {
                temp.FormatType = "Date";
                temp.DateFormat = dateFormat;
            }
            else if (numberFormat != null)
            {
                temp.FormatType = "Number";
                temp.NumberFormat = numberFormat;
            }
            else if (textFormatting != null)
            {
                temp.FormatType = "Text";
                temp.TextFormatting = textFormatting;
            }
            (result["ValueTable"] as List<TextInfo>).Add(temp);
        }

        /// <summary>
        /// Adds one ModelConfig-based entry to ValueTable, creating the list if needed. In a
        /// message clip the field becomes a node under "MessageList._Message.Structure." in the
        /// "items" source, so ModelConfig "Title" gives node
        /// "MessageList._Message.Structure.Title". Otherwise the field name is kept as ModelConfig.
        /// </summary>
        private static void TextModelConfigTransform(Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, bool isMessageClip, DateFormat? dateFormat = null, NumberFormat? numberFormat = null, TextFormatting? textFormatting = null)
        {
            if (!result.ContainsKey("ValueTable"))
            {
                result.Add("ValueTable", new List<TextInfo>());
            }

#pragma warning disable CS8601 // Possible null reference assignment.
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            TextInfo temp = new TextInfo();
            if (isMessageClip)
            {
                temp.ValueType = "DataSourceNode";
                temp.DataSourceNode = "MessageList._Message.Structure." + xmlDictionnary["ModelConfig"].ToString();
                temp.DataSource = "items";
            }
            else
            {
                temp.ValueType = "ModelConfig";
                temp.ModelConfig = xmlDictionnary["ModelConfig"].ToString();
            }
#pragma warning restore CS8601 // Possible null reference assignment.
#pragma warning restore CS8602 // Dereference of a possibly null reference.
            if (dateFormat != null)
            {
                temp.FormatType = "Date";
                temp.DateFormat = dateFormat;
            }
            else if (numberFormat != null)
            {
                temp.FormatType = "Number";
                temp.NumberFormat = numberFormat;
            }
            else if (textFormatting != null)
            {
                temp.FormatType = "Text";
                temp.TextFormatting = textFormatting;
            }

            (result["ValueTable"] as List<TextInfo>).Add(temp);
        }

        /// <summary>
        /// Reads at most one component-level format key into the matching ref object, checking
        /// DateFormat, CurrencyFormat, NumberFormat and TextFormat in that order. Values are
        /// colon-separated; without a colon an empty format object is still created. When no key
        /// matches, the objects the caller passed are left as they were.
        /// </summary>
        private static void GlobalTextElementFormat(Dictionary<string, object> xmlDictionnary, ref DateFormat? dateFormat, ref NumberFormat? numberFormat, ref TextFormatting? textFormatting)
        {
            if (xmlDictionnary.ContainsKey("DateFormat"))
            {
                dateFormat = new DateFormat();
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                string tempDateFormat = xmlDictionnary["DateFormat"].ToString();
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                if (tempDateFormat.Contains(":"))
                {
                    // Example: "fr-CA:yyyy-MM-dd" gives Locale "fr-CA" and Format "yyyy-MM-dd".
                    dateFormat.Locale = tempDateFormat.Split(':')[0];
                    dateFormat.Format = tempDateFormat.Split(':')[1];
                }
            }
            else if (xmlDictionnary.ContainsKey("CurrencyFormat"))
            {
                numberFormat = new NumberFormat();
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                string tempDateFormat = xmlDictionnary["CurrencyFormat"].ToString();
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                if (tempDateFormat.Contains(":"))
                {
                    // Only the locale is taken from the value; the style is always "currency" and
                    // the currency always "CAD".
                    numberFormat.Locale = tempDateFormat.Split(':')[0];
                    numberFormat.Style = "currency";
                    numberFormat.Currency = "CAD";
                }
            }
            else if (xmlDictionnary.ContainsKey("NumberFormat"))
            {
                numberFormat = new NumberFormat();
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                string tempDateFormat = xmlDictionnary["NumberFormat"].ToString();
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                if (tempDateFormat.Contains(":"))
                {
                    // Expects locale:style:currency, such as "en-US:currency:USD". With only two
                    // parts, index 2 throws IndexOutOfRangeException.
                    numberFormat.Locale = tempDateFormat.Split(':')[0];
                    numberFormat.Style = tempDateFormat.Split(':')[1];
                    numberFormat.Currency = tempDateFormat.Split(':')[2];
                }
            }
            else if (xmlDictionnary.ContainsKey("TextFormat"))
            {
                textFormatting = new TextFormatting();
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                string tempDateFormat = xmlDictionnary["TextFormat"].ToString();
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                if (tempDateFormat.Contains(":"))
                {
                    // Expects three booleans, as in "true:false:false", for RemoveAll, RemoveLinks
                    // and RemoveLinksFormatting in that order.
                    textFormatting.RemoveAll = bool.Parse(tempDateFormat.Split(':')[0]);
                    textFormatting.RemoveLinks = bool.Parse(tempDateFormat.Split(':')[1]);
                    textFormatting.RemoveLinksFormatting = bool.Parse(tempDateFormat.Split(':')[2]);
                }
            }
        }

        /// <summary>
        /// Copies Fill and Stroke, and records the shape found in Graphics as DrawType with
        /// shape-specific defaults. Shapes are looked up by the draw type table's keys; a second
        /// shape key in the same Graphics would make the second DrawType Add throw.
        /// </summary>
        private static void CanvasGraphicTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, Dictionary<string, string> drawTypeNameTable)
        {
            // Graphics must be a dictionary; the as-cast yields null for any other shape.
            Dictionary<string, object> tempGraphic = xmlDictionnary["Graphics"] as Dictionary<string, object>;
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            if (tempGraphic.ContainsKey("Fill"))
            {
                result.Add("Fill", tempGraphic["Fill"]);
            }

            if (tempGraphic.ContainsKey("Stroke"))
            {
                result.Add("Stroke", tempGraphic["Stroke"]);
            }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
#pragma warning disable CS8604 // Possible null reference argument.
            foreach (string key in drawTypeNameTable.Keys)
            {
                if (tempGraphic.ContainsKey(key))
                {
                    // The table value is parsed and compared with the DrawTypeName ordinals;
                    // continue moves on to the next table key.
                    switch (int.Parse(drawTypeNameTable[key]))
                    {
                        //DrawRect
                        case (int)DrawTypeName.DrawRect:
                            result.Add("DrawType", key);
                            continue;

                        //DrawRoundRect
                        case (int)DrawTypeName.DrawRoundRect:
                            result.Add("DrawType", key);
                            // Round rectangles always get a fixed radius of 30; a radius in the
                            // XML is not read here.
                            result.Add("Radius", 30);
                            continue;

                        //DrawEllipse
                        case (int)DrawTypeName.DrawEllipse:
                            result.Add("DrawType", key);
                            continue;

                        //DrawPath
                        case (int)DrawTypeName.DrawPath:
                            result.Add("DrawType", key);
                            // A path starts with empty Command and Data lists.
                            result.Add("Command", new List<object>());
                            result.Add("Data", new List<object>());
                            continue;
                    }
                }
            }
#pragma warning restore CS8604 // Possible null reference argument.

            // Removed so the raw Graphics block is not copied after conversion.
            xmlDictionnary.Remove("Graphics");
        }

        /// <summary>
        /// Converts each language of a media element into its own dictionary under
        /// result["Languages"], keyed with a lower-cased first letter. A language with Source is
        /// handled before one with DataSourceNode, and a language with neither is skipped.
        /// </summary>
        private static void MediaMultilanguagesTransform(ref Dictionary<string, object> xmlDictionary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo)
        {
#pragma warning disable CS8604 // Possible null reference argument.
            if (xmlDictionary.ContainsKey("Languages") && xmlDictionary["Languages"].GetType().Equals(typeof(Dictionary<string, object>)))
            {
                foreach (string key in (xmlDictionary["Languages"] as Dictionary<string, object>).Keys)
                {
                    string tempLang = key.First().ToString().ToLower() + key.Substring(1);
                    Dictionary<string, object>? tempContent = (xmlDictionary["Languages"] as Dictionary<string, object>)[key] as Dictionary<string, object>;
                    if (tempContent != null)
                    {
                        if (tempContent.ContainsKey("Source"))
                        {
                            Dictionary<string, object> tempValueContent = new Dictionary<string, object>();
                            // The prefix is stripped before MediaSourceTransform, so bracketed and
                            // plain sources both lose it.
                            tempContent["Source"] = RemoveImageTemplateFromSource(tempContent["Source"] as string);
                            MediaSourceTransform(ref tempContent, ref tempValueContent);
                            // MediaSourceTransform only moves bracketed sources that contain a
                            // colon, so a plain path is copied here to keep it in the language
                            // entry.
                            if (!tempValueContent.ContainsKey("Source") && tempContent.ContainsKey("Source"))
                            {
                                tempValueContent.Add("Source", tempContent["Source"]);
                            }
                            if (!result.ContainsKey("Languages"))
                            {
                                result.Add("Languages", new Dictionary<string, object>());
                            }
                            (result["Languages"] as Dictionary<string, object>).Add(tempLang, tempValueContent);
                        }
                        else if (tempContent.ContainsKey("DataSourceNode"))
                        {
                            Dictionary<string, object> tempValueContent = new Dictionary<string, object>();
                            MediaDataSourceNodeTransform(ref tempContent, ref tempValueContent, dataSourceNodeInfo);
                            if (!result.ContainsKey("Languages"))
                            {
                                result.Add("Languages", new Dictionary<string, object>());
                            }
                            (result["Languages"] as Dictionary<string, object>).Add(tempLang, tempValueContent);
                        }
                    }
                }
#pragma warning restore CS8604 // Possible null reference argument.
            }
            xmlDictionary.Remove("Languages");
        }

        /// <summary>
        /// Resolves a media DataSourceNode against the parent context into DataSource and
        /// DataSourceNode in result. When a parent node exists it is always prefixed, without the
        /// containment check used for text. Only the part after the last colon is kept as the node.
        /// </summary>
        private static void MediaDataSourceNodeTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo)
        {
            if (dataSourceNodeInfo != null)
            {
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                // Example: parent info {"News", "Items"} with node "Photo" gives "Items.Photo". A
                // DataSource "Img" becomes "News:Img", and without one the parent's "News" is
                // used.
                xmlDictionnary["DataSourceNode"] = string.IsNullOrEmpty(dataSourceNodeInfo[1]) ? xmlDictionnary["DataSourceNode"] : dataSourceNodeInfo[1] + "." + xmlDictionnary["DataSourceNode"];
                if (xmlDictionnary.ContainsKey("DataSource"))
                {
                    result.Add("DataSource", string.IsNullOrEmpty(dataSourceNodeInfo[0]) ? xmlDictionnary["DataSource"] : dataSourceNodeInfo[0] + ":" + xmlDictionnary["DataSource"]);
                    xmlDictionnary.Remove("DataSource");
                }
                else
                {
                    result.Add("DataSource", dataSourceNodeInfo[0]);
                }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
            }

#pragma warning disable CS8602 // Dereference of a possibly null reference.
            string tempDataSourceNode = xmlDictionnary["DataSourceNode"].ToString();
#pragma warning restore CS8602 // Dereference of a possibly null reference.
            if (tempDataSourceNode.Contains("getFromData:"))
            {
                tempDataSourceNode = tempDataSourceNode.Replace("getFromData:", "");
            }
            // Drops any data source prefix inside the node: "Data:Image" becomes "Image".
            if (tempDataSourceNode.Contains(':'))
            {
                tempDataSourceNode = tempDataSourceNode[(tempDataSourceNode.LastIndexOf(':') + 1)..];
            }
            // An empty data source falls back to "Data".
            if (result["DataSource"].ToString() == "")
            {
                result["DataSource"] = "Data";
            }
            result.Add("DataSourceNode", tempDataSourceNode);
            xmlDictionnary.Remove("DataSourceNode");
        }

        /// <summary>
        /// Splits a bracketed Source such as "[News:Items:Photo]" into DataSource "News:Items" and
        /// Source "Photo". The brackets are removed, all parts except the last are joined again
        /// with colons, and the last part also loses any images/template/ prefix. When the data
        /// source is "ModelConfig", the source is also written as ModelConfig. Unbracketed sources
        /// are untouched, and a bracketed one without a colon only loses its brackets and stays in
        /// xmlDictionnary.
        /// </summary>
        private static void MediaSourceTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result)
        {
#pragma warning disable CS8602 // Dereference of a possibly null reference.
#pragma warning disable CS8604 // Possible null reference argument.
            if (xmlDictionnary.ContainsKey("Source") && (xmlDictionnary["Source"] as string).First() == '[' && (xmlDictionnary["Source"] as string).Last() == ']')
            {
                xmlDictionnary["Source"] = (xmlDictionnary["Source"] as string).Substring(1, (xmlDictionnary["Source"] as string).Length - 2);
                if ((xmlDictionnary["Source"] as string).Contains(":"))
                {
                    // The number of colon-separated parts, one more than the number of colons.
                    int qtyColon = (xmlDictionnary["Source"] as string).Split(':').Length;
                    string tempDataSource = "";
                    for (int splitIndex = 0; splitIndex < (qtyColon - 1); splitIndex++)
                    {
                        tempDataSource += (splitIndex > 0 ? ":" : "") + (xmlDictionnary["Source"] as string).Split(':')[splitIndex];
                    }
                    // An existing DataSource in result is overwritten and any DataSource on the
                    // element is dropped, so the one inside the brackets is the one that remains.
                    if (result.ContainsKey("DataSource"))
                    {
                        result["DataSource"] = tempDataSource;
                    }
                    else
                    {
                        result.Add("DataSource", tempDataSource);
                    }
                    if (xmlDictionnary.ContainsKey("DataSource"))
                    {
                        xmlDictionnary.Remove("DataSource");
                    }
                    tempDataSource = (xmlDictionnary["Source"] as string).Split(':')[qtyColon - 1];
                    tempDataSource = RemoveImageTemplateFromSource(tempDataSource);
                    result.Add("Source", tempDataSource);
                    if (result.ContainsKey("DataSource") && result["DataSource"].ToString() == "ModelConfig")
                    {
                        result.Add("ModelConfig", tempDataSource);
                    }
                    xmlDictionnary.Remove("Source");
                }
            }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
#pragma warning restore CS8604 // Possible null reference argument.
        }

        /// <summary>
        /// Builds result["Border"] from the border entries of a list Style. Each entry is split on
        /// colons and only its second part is kept, so "borderWidth:2px" gives Width "2px". The
        /// first occurrence of each property wins. A single Style string is not read, and Style is
        /// always removed.
        /// </summary>
        private static void MediaBorderStyle(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result)
        {
            //If there is a style, it has to have border properties
            if (xmlDictionnary["Style"].GetType().Equals(typeof(List<object>)))
            {
                Dictionary<string, object> border = new Dictionary<string, object>();
#pragma warning disable CS8604 // Possible null reference argument.
                foreach (string s in xmlDictionnary["Style"] as List<object>)
                {
#pragma warning restore CS8604 // Possible null reference argument.
                    // Entries without a colon are ignored.
                    if (s.Contains(':'))
                    {
                        string option = s.Split(':')[0];
                        string value = s.Split(':')[1];
                        switch (option)
                        {
                            case "borderWidth":
                                if (border.ContainsKey("Width"))
                                {
                                    continue;
                                }
                                else
                                {
                                    border.Add("Width", value);
                                }
                                continue;

                            case "borderColor":
                                if (border.ContainsKey("Color"))
                                {
                                    continue;
                                }
                                else
                                {
                                    border.Add("Color", value);
                                }
                                continue;

                            case "borderRadius":
                                if (!border.ContainsKey("Radius"))
                                {
                                    border.Add("Radius", value);
                                }
                                continue;
                        }
                    }
                }
                // Border is written only when at least one border property was found, and it
                // replaces any earlier Border.
                if (border.Count > 0)
                {
                    if (result.ContainsKey("Border"))
                    {
                        result["Border"] = border;
                    }
                    else
                    {
                        result.Add("Border", border);
                    }
                }
            }
            xmlDictionnary.Remove("Style");
        }

        /// <summary>
        /// Maps the old size mode: "letterbox" becomes "contain", "stretch" stays "stretch", and
        /// any other value becomes "cover".
        /// </summary>
        private static void HandleImageSize(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result)
        {
            if (xmlDictionnary.ContainsKey("Size"))
            {
                if (xmlDictionnary["Size"].ToString() == "letterbox")
                {
                    result.Add("Size", "contain");
                }
                else if (xmlDictionnary["Size"].ToString() == "stretch")
                {
                    result.Add("Size", "stretch");
                }
                else
                {
                    result.Add("Size", "cover");
                }
                xmlDictionnary.Remove("Size");
            }
        }

        //Remove the leading 'images/template/' part of the path sent
        //Useful in the case of Layout, so we do not need to manually remove from the file manger
        private static string RemoveImageTemplateFromSource(string source)
        {
            // The IndexOf test limits this to a leading prefix. 16 is the length of
            // "images/template/", so "images/template/logo.png" becomes "logo.png", while
            // "img/images/template/a.png" is unchanged.
            if (source.Contains("images/template/") && source.IndexOf("images/template/") == 0)
            {
                source = source.Substring(16);
            }
            return source;
        }

        /// <summary>
        /// Converts ContentConditions into a list of dictionaries in result, each holding an Id and
        /// its converted conditions. With a list of ContentCondition children the id is read from
        /// ConditionId; with a single child it is read from Id. A ContentConditions value that is
        /// not a dictionary adds nothing, but the key is still removed.
        /// </summary>
        private static void ContentConditionsTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo)
        {
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
            Dictionary<string, object>? api = xmlDictionnary["ContentConditions"] as Dictionary<string, object>;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
            if (api != null)
            {
                // Any ContentConditions already in result is replaced with a fresh list.
                if (result.ContainsKey("ContentConditions"))
                {
                    result["ContentConditions"] = new List<object>();
                }
                else
                {
                    result.Add("ContentConditions", new List<object>());
                }

                if (api.ContainsKey("ContentCondition"))
                {
                    if (api["ContentCondition"].GetType().Equals(typeof(List<object>)))
                    {
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                        foreach (Dictionary<string, object> tempDic in api["ContentCondition"] as List<object>)
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                        {
                            Dictionary<string, object> tempValue = new Dictionary<string, object>();
#pragma warning disable CS8604 // Possible null reference argument.
                            if (tempDic.ContainsKey("ConditionId"))
                            {
                                tempValue.Add("Id", tempDic["ConditionId"]);
                            }
#pragma warning restore CS8604 // Possible null reference argument.
#pragma warning disable CS8604 // Possible null reference argument.
                            if (tempDic.ContainsKey("Conditions"))
                            {
                                // The Conditions value is wrapped in a new dictionary, so
                                // ConditionsTransform removes the key from the wrapper and not
                                // from the source child.
                                Dictionary<string, object> tempChildValue = new Dictionary<string, object>();
                                tempChildValue.Add("Conditions", tempDic["Conditions"]);
                                ConditionsTransform(ref tempChildValue, ref tempValue, dataSourceNodeInfo);
                            }
#pragma warning restore CS8604 // Possible null reference argument.
                            (result["ContentConditions"] as List<object>).Add(tempValue);
                        }
                    }
                    else if (api["ContentCondition"].GetType().Equals(typeof(Dictionary<string, object>)))
                    {
                        Dictionary<string, object> tempDic = api["ContentCondition"] as Dictionary<string, object>;
                        Dictionary<string, object> tempValue = new Dictionary<string, object>();
#pragma warning disable CS8604 // Possible null reference argument.
                        if (tempDic.ContainsKey("Id"))
                        {
                            tempValue.Add("Id", tempDic["Id"]);
                        }
#pragma warning restore CS8604 // Possible null reference argument.
#pragma warning disable CS8604 // Possible null reference argument.
                        if (tempDic.ContainsKey("Conditions"))
                        {
                            // Here the child itself is passed, so its Conditions key is removed
                            // from it. ConditionsTransform looks for LoadCondition and
                            // ChildConditions first, so if the child has one of those, that key is
                            // converted instead.
                            ConditionsTransform(ref tempDic, ref tempValue, dataSourceNodeInfo);
                        }
#pragma warning restore CS8604 // Possible null reference argument.
                        (result["ContentConditions"] as List<object>).Add(tempValue);
                    }
                }
            }
            xmlDictionnary.Remove("ContentConditions");
        }

        /// <summary>
        /// Method to determine which transform method to use during the transform process
        /// </summary>
        /// <param name="xmlDictionnary">The clip configuration from the xml file</param>
        /// <param name="result">The EVVAVIO.LIVE Clip Configuration</param>
        private static void ConditionsTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo)
        {
            // Handles one kind per call, in the order LoadCondition, ChildConditions, Conditions.
            // The handled key is removed, so a second call picks up the next kind.
            if (xmlDictionnary.ContainsKey("LoadCondition"))
            {
                LoadConditionTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo);
            }
            else if (xmlDictionnary.ContainsKey("ChildConditions"))
            {
                LoadConditionTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo, true);
            }
            else if (xmlDictionnary.ContainsKey("Conditions"))
            {
                ConditionTransform(ref xmlDictionnary, ref result, dataSourceNodeInfo);
            }
        }

        /// <summary>
        /// Transform the show and change condition object from the old to the new
        /// </summary>
        /// <param name="xmlDictionnary">The clip configuration from the xml file</param>
        /// <param name="result">The EVVAVIO.LIVE clip configuration</param>
        private static void ConditionTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo)
        {
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            // Conditions is either a list of typed entries or a single entry. loadCondition
            // entries set Load to false and fill Condition and Change. childLoad entries set
            // ChildLoad to false and fill ChildConditions and ChildChange. Entries of other types
            // add to Condition without touching Load.
            object tempObject = xmlDictionnary["Conditions"];
            if (tempObject.GetType().Equals(typeof(List<object>)))
            {
                int index = 0;
                // index is the position of the next and-group under Condition, shared by
                // loadCondition entries and entries of other types. indexLoad does the same for
                // childLoad entries under ChildConditions. indexOther counts other-type entries.
                int indexLoad = 0;
                int indexOther = 0;

                // Each entry needs a Type key, or the indexer throws KeyNotFoundException.
                foreach (Dictionary<string, object> tempValue in (tempObject as List<object>))
                {
                    string globalLoadKey, conditionKey, changeKey;
                    switch ((string)tempValue["Type"])
                    {
                        case "loadCondition":
                            globalLoadKey = "Load";
                            conditionKey = "Condition";
                            changeKey = "Change";
                            if (result.ContainsKey(globalLoadKey))
                            {
                                result[globalLoadKey] = false;
                            }
                            else
                            {
                                result.Add(globalLoadKey, false);
                            }
                            // Index 0 creates Condition and Change, so whichever entry first
                            // reaches index 0 creates them; later entries only add a new group.
                            InnerConditionTransform(ref result, conditionKey, changeKey, tempValue, index);
                            // True only for the first loadCondition entry, because index exceeds
                            // indexOther by the number of loadCondition entries already seen. That
                            // entry adds the single ["Load", true] change. With types [other,
                            // load, load], the checks are 1 == 1, then 2 != 1.
                            if (index == indexOther)
                            {
                                (((result[changeKey] as List<object>)[0] as List<object>)).Add(new List<object> { globalLoadKey, true });
                            }
                            // The shared index keeps loadCondition groups and groups of other
                            // types in one sequence under Condition: types [load, other, load]
                            // fill groups 0, 1 and 2.
                            index++;
                            break;

                        case "childLoad":
                            globalLoadKey = "ChildLoad";
                            conditionKey = "ChildConditions";
                            changeKey = "ChildChange";
                            if (result.ContainsKey(globalLoadKey))
                            {
                                result[globalLoadKey] = false;
                            }
                            else
                            {
                                result.Add(globalLoadKey, false);
                            }
                            InnerConditionTransform(ref result, conditionKey, changeKey, tempValue, indexLoad);
                            // Only the first childLoad entry adds ["ChildLoad", true] to
                            // ChildChange.
                            if (indexLoad == 0)
                            {
                                (((result[changeKey] as List<object>)[0] as List<object>)).Add(new List<object> { globalLoadKey, true });
                            }
                            indexLoad++;
                            break;

                        default:
                            conditionKey = "Condition";
                            changeKey = "Change";
                            InnerConditionTransform(ref result, conditionKey, changeKey, tempValue, index);
                            index++;
                            indexOther++;
                            break;
                    }
                }
            }
            else if (tempObject.GetType().Equals(typeof(Dictionary<string, object>)))
            {
#pragma warning disable CS8604 // Possible null reference argument.
                // A single entry without Type is ignored, but Conditions is still removed.
                if ((tempObject as Dictionary<string, object>).ContainsKey("Type"))
#pragma warning restore CS8604 // Possible null reference argument.
                {
                    switch ((string)((tempObject as Dictionary<string, object>)["Type"]))
                    {
                        case "loadCondition":
                        {
                            string globalLoadKey = "Load";
                            string conditionKey = "Condition";
                            string changeKey = "Change";

                            // Unlike the list path, Load is only overwritten when present and
                            // never added. ConvertComponent always sets Load first, so there it
                            // becomes false.
                            if (result.ContainsKey(globalLoadKey))
                            {
                                result[globalLoadKey] = false;
                            }
                            // With the default andIndex of 0, Condition and Change are created
                            // here, so result must not already contain them.
                            InnerConditionTransform(ref result, conditionKey, changeKey, tempObject as Dictionary<string, object>);
                            ((result[changeKey] as List<object>)[0] as List<object>).Add(new List<object> { globalLoadKey, true });
                        }
                        break;

                        case "childLoad":
                        {
                            string globalLoadKey = "ChildLoad";
                            string conditionKey = "ChildConditions";
                            string changeKey = "ChildChange";

                            if (result.ContainsKey(globalLoadKey))
                            {
                                result[globalLoadKey] = false;
                            }
                            InnerConditionTransform(ref result, conditionKey, changeKey, tempObject as Dictionary<string, object>);
                            ((result[changeKey] as List<object>)[0] as List<object>).Add(new List<object> { globalLoadKey, true });
                        }
                        break;

                        default:
                        {
                            string conditionKey = "Condition";
                            string changeKey = "Change";

                            InnerConditionTransform(ref result, conditionKey, changeKey, tempObject as Dictionary<string, object>);
                        }
                        break;
                    }
                }
            }
            xmlDictionnary.Remove("Conditions");
#pragma warning restore CS8602 // Dereference of a possibly null reference.
        }

        /// <summary>
        /// Transform the inner condition object, from the old to the new
        /// </summary>
        /// <param name="result">The new object</param>
        /// <param name="resultConditionKey">The type of the condition to handle (could be inside an array or simple branch link to a dictionary)</param>
        /// <param name="changeKey">The key of the change condition</param>
        /// <param name="condition">The current list condition to convert</param>
        /// <param name="andIndex">The index of the andCondition</param>
        private static void InnerConditionTransform(ref Dictionary<string, object> result, string resultConditionKey, string changeKey, Dictionary<string, object> condition, int andIndex = 0)
        {
            // Output shape: result[key] is a one-element list whose element is a list of groups,
            // and each group is a list of converted conditions; Change has the same two outer
            // levels. Group andIndex receives this entry's conditions. Index 0 creates both keys
            // with Add, so result must not contain them yet, and groups must be added in the order
            // 0, 1, 2.
            if (andIndex == 0)
            {
                result.Add(resultConditionKey, new List<object>());
                (result[resultConditionKey] as List<object>).Add(new List<object>());

                result.Add(changeKey, new List<object>());
                (result[changeKey] as List<object>).Add(new List<object>());
            }
            ((result[resultConditionKey] as List<object>)[0] as List<object>).Add(new List<object>());

#pragma warning disable CS8602 // Dereference of a possibly null reference.
            // Without a Condition key the new group stays empty.
            if (condition.ContainsKey("Condition"))
            {
                if (condition["Condition"].GetType().Equals(typeof(List<object>)))
                {
                    // Several Condition children each become one entry in the same group, and each
                    // copies the Name of the whole entry.
                    for (int i = 0; i < (condition["Condition"] as List<object>).Count; i++)
                    {
                        Dictionary<string, object> tempPut = new Dictionary<string, object>();

                        //Add Name
                        if (condition.ContainsKey("Name"))
                        {
                            tempPut.Add("Name", condition["Name"]);
                        }
                        //Add Quantifier
                        if (((condition["Condition"] as List<object>)[i] as Dictionary<string, object>).ContainsKey("Quantifier"))
                        {
                            tempPut.Add("Quantifiers", new List<object>());
                            if (((condition["Condition"] as List<object>)[i] as Dictionary<string, object>)["Quantifier"].GetType().Equals(typeof(List<object>)))
                            {
                                foreach (Dictionary<string, object> tempQuantifier in ((condition["Condition"] as List<object>)[i] as Dictionary<string, object>)["Quantifier"] as List<object>)
                                {
                                    (tempPut["Quantifiers"] as List<object>).Add(tempQuantifier);
                                }
                            }
                            else
                            {
                                (tempPut["Quantifiers"] as List<object>).Add(((condition["Condition"] as List<object>)[i] as Dictionary<string, object>)["Quantifier"]);
                            }
                        }
                        //Add Argument
                        if (((condition["Condition"] as List<object>)[i] as Dictionary<string, object>).ContainsKey("Argument"))
                        {
                            // Each argument keeps Side and Type at the top level and moves every
                            // other key into a Property dictionary. {Side: left, Type: data,
                            // Datasource: News} becomes {Side: left, Type: data, Property:
                            // {Datasource: News}}. Argument is read as a list; a single Argument
                            // child arrives as a dictionary, and the as-cast then yields null.
                            tempPut.Add("Argument", new List<object>());
                            for (int y = 0; y < ((((condition["Condition"] as List<object>)[i] as Dictionary<string, object>)["Argument"] as List<object>).Count); y++)
                            {
                                (tempPut["Argument"] as List<object>).Add(new Dictionary<string, object>());
                                Dictionary<string, object> tempDic = ((((condition["Condition"] as List<object>)[i] as Dictionary<string, object>)["Argument"] as List<object>)[y] as Dictionary<string, object>);
                                foreach (string key in tempDic.Keys)
                                {
                                    if (key == "Side" || key == "Type")
                                    {
                                        ((tempPut["Argument"] as List<object>)[y] as Dictionary<string, object>).Add(key, tempDic[key]);
                                    }
                                    else
                                    {
                                        if (!((tempPut["Argument"] as List<object>)[y] as Dictionary<string, object>).ContainsKey("Property"))
                                        {
                                            ((tempPut["Argument"] as List<object>)[y] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                                        }
                                        (((tempPut["Argument"] as List<object>)[y] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add(key, tempDic[key]);
                                    }
                                }
                            }
                        }

                        //Add Operator
                        if (((condition["Condition"] as List<object>)[i] as Dictionary<string, object>).ContainsKey("Operator"))
                        {
                            tempPut.Add("Operator", ((condition["Condition"] as List<object>)[i] as Dictionary<string, object>)["Operator"]);
                        }

                        //Add CaseSensitive
                        if (((condition["Condition"] as List<object>)[i] as Dictionary<string, object>).ContainsKey("CaseSensitive"))
                        {
                            tempPut.Add("CaseSensitive", ((condition["Condition"] as List<object>)[i] as Dictionary<string, object>)["CaseSensitive"]);
                        }

                        ((((result[resultConditionKey] as List<object>)[0]) as List<object>)[andIndex] as List<object>).Add(tempPut);
                    }
                }
                else if (condition["Condition"].GetType().Equals(typeof(Dictionary<string, object>)))
                {
                    // A single Condition child gets the same conversion as each list item above.
                    Dictionary<string, object> tempValueJson = new Dictionary<string, object>();

                    //Add Name
                    if (condition.ContainsKey("Name"))
                    {
                        tempValueJson.Add("Name", condition["Name"]);
                    }
                    //Add Quantifier
                    if ((condition["Condition"] as Dictionary<string, object>).ContainsKey("Quantifier"))
                    {
                        tempValueJson.Add("Quantifiers", new List<object>());
                        if ((condition["Condition"] as Dictionary<string, object>)["Quantifier"].GetType().Equals(typeof(List<object>)))
                        {
                            foreach (Dictionary<string, object> tempQuantifier in (condition["Condition"] as Dictionary<string, object>)["Quantifier"] as List<object>)
                            {
                                (tempValueJson["Quantifiers"] as List<object>).Add(tempQuantifier);
                            }
                        }
                        else
                        {
                            (tempValueJson["Quantifiers"] as List<object>).Add((condition["Condition"] as Dictionary<string, object>)["Quantifier"]);
                        }
                    }

                    //Add Argument
                    if ((condition["Condition"] as Dictionary<string, object>).ContainsKey("Argument"))
                    {
                        tempValueJson.Add("Argument", new List<object>());
                        for (int y = 0; y < (((condition["Condition"] as Dictionary<string, object>)["Argument"] as List<object>).Count); y++)
                        {
                            (tempValueJson["Argument"] as List<object>).Add(new Dictionary<string, object>());
                            Dictionary<string, object> tempDic = (((condition["Condition"] as Dictionary<string, object>)["Argument"] as List<object>)[y] as Dictionary<string, object>);
                            foreach (string key in tempDic.Keys)
                            {
                                if (key == "Side" || key == "Type")
                                {
                                    ((tempValueJson["Argument"] as List<object>)[y] as Dictionary<string, object>).Add(key, tempDic[key]);
                                }
                                else
                                {
                                    if (!((tempValueJson["Argument"] as List<object>)[y] as Dictionary<string, object>).ContainsKey("Property"))
                                    {
                                        ((tempValueJson["Argument"] as List<object>)[y] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                                    }
                                    (((tempValueJson["Argument"] as List<object>)[y] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add(key, tempDic[key]);
                                }
                            }
                        }
                    }

                    //Add Operator
                    if ((condition["Condition"] as Dictionary<string, object>).ContainsKey("Operator"))
                    {
                        tempValueJson.Add("Operator", (condition["Condition"] as Dictionary<string, object>)["Operator"]);
                    }
                    //Add CaseSensitive
                    if ((condition["Condition"] as Dictionary<string, object>).ContainsKey("CaseSensitive"))
                    {
                        tempValueJson.Add("CaseSensitive", (condition["Condition"] as Dictionary<string, object>)["CaseSensitive"]);
                    }

                    ((((result[resultConditionKey] as List<object>)[0]) as List<object>)[andIndex] as List<object>).Add(tempValueJson);
                }
            }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
        }

        /// <summary>
        /// Transform the load condition object from the old to the new
        /// </summary>
        /// <param name="xmlDictionnary">The clip configuration from the xml file</param>
        /// <param name="result">The EVVAVIO.LIVE clip configuration</param>
        private static void LoadConditionTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo, bool forChild = false)
        {
            // Parses condition strings from LoadCondition, or from ChildConditions when forChild
            // is true, into the Condition or ChildConditions structure that
            // InnerConditionTransform also builds. The load flag is set to false first, and a
            // change entry that sets it back to true is created. A string such as "[Price>=10]"
            // loses its first '[' and ']' and is split into alternatives at '|'. Each alternative
            // becomes a two-argument comparison appended to one group.
            string loadConditionKey, globalLoadKey, conditionKey, changeKey;

            if (forChild)
            {
                globalLoadKey = "ChildLoad";
                // For children, the input key and the output key are both ChildConditions; they
                // live in different dictionaries.
                loadConditionKey = "ChildConditions";
                conditionKey = "ChildConditions";
                changeKey = "ChildChange";
            }
            else
            {
                globalLoadKey = "Load";
                loadConditionKey = "LoadCondition";
                conditionKey = "Condition";
                changeKey = "Change";
            }

#pragma warning disable CS8602 // Dereference of a possibly null reference.
            if (xmlDictionnary.ContainsKey(loadConditionKey))
            {
                // Load is set to false, or added as false when absent.
                if (result.ContainsKey(globalLoadKey))
                {
                    result[globalLoadKey] = false;
                }
                else
                {
                    result.Add(globalLoadKey, false);
                }

                // Created with Add, so result must not already contain the condition or change
                // key.
                result.Add(conditionKey, new List<object>());
                (result[conditionKey] as List<object>).Add(new List<object>());

                result.Add(changeKey, new List<object>());
                (result[changeKey] as List<object>).Add(new List<object>());
                ((result[changeKey] as List<object>)[0] as List<object>).Add(new List<object> { globalLoadKey, true });

                // Several LoadCondition children arrive as a list, and each one whose Condition is
                // a string gets its own group at index j. A single child is handled by the branch
                // further down, which writes into group 0.
                if (xmlDictionnary[loadConditionKey].GetType().Equals(typeof(List<object>)))
                {
#pragma warning disable CS8604 // Possible null reference argument.
                    for (int j = 0; j < (xmlDictionnary[loadConditionKey] as List<object>).Count; j++)
                    {
                        // A child whose Condition is missing or not a string gets no group.
                        if (((xmlDictionnary[loadConditionKey] as List<object>)[j] as Dictionary<string, object>).ContainsKey("Condition") && ((xmlDictionnary[loadConditionKey] as List<object>)[j] as Dictionary<string, object>)["Condition"].GetType().Equals(typeof(string)))
                        {
                            ((result[conditionKey] as List<object>)[0] as List<object>).Add(new List<object>());

                            string tempString = ((xmlDictionnary[loadConditionKey] as List<object>)[j] as Dictionary<string, object>)["Condition"].ToString();
                            //Remove the '[' and ']' if exist
                            if (tempString.Contains('['))
                            {
                                tempString = tempString.Remove(tempString.IndexOf('['), 1);
                            }
                            if (tempString.Contains(']'))
                            {
                                tempString = tempString.Remove(tempString.IndexOf(']'), 1);
                            }

                            //Remove "getFromData:" that we don't need anymore
                            if (tempString.Contains("getFromData:"))
                            {
                                tempString = tempString.Replace("getFromData:", "");
                            }

                            //Split the multiple conditions
                            string[] multipleCondition = tempString.Split(OR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < multipleCondition.Length; i++)
                            {
                                // The first operator contained in the text wins and the loop
                                // breaks. An alternative with no known operator adds nothing.
                                foreach (string tempLogicOperator in LogicOperator)
                                {
                                    if (multipleCondition[i].Contains(tempLogicOperator))
                                    {
                                        // Create static condition
                                        Dictionary<string, object> cond = new Dictionary<string, object>();
                                        // Parsed string conditions always get an empty Name.
                                        cond.Add("Name", "");


                                        // Create argument
                                        cond.Add("Argument", new List<object>());
                                        // Set Operator type
                                        cond.Add("Operator", HandleOldLogicOperateur(tempLogicOperator));


                                        // Create left conditions
                                        (cond["Argument"] as List<object>).Add(new Dictionary<string, object>());
                                        ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Side", "left");
                                        ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                                        // The text is split on the matched operator, with empty
                                        // parts dropped: "Price>=10" gives "Price" and "10", while
                                        // "Flag=" gives only "Flag".
                                        string[] tempStringArray = multipleCondition[i].Split(tempLogicOperator, StringSplitOptions.RemoveEmptyEntries);
                                        string separationChar;

                                        // Set type and datasource in explicit data source node
                                        if (tempStringArray[0].Contains(':'))
                                        {
                                            if (tempStringArray[0].Contains("ModelConfig"))
                                            {
                                                ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "field");
                                                tempStringArray[0] = tempStringArray[0].Substring(tempStringArray[0].LastIndexOf(':') + 1);
                                            }
                                            else if (tempStringArray[0].Contains("function"))
                                            {
                                                ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "data");

                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", tempStringArray[0].Substring(0, tempStringArray[0].LastIndexOf(':')) + ":" + dataSourceNodeInfo[0]);
                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Function", "");

                                                tempStringArray[0] = tempStringArray[0].Substring(tempStringArray[0].LastIndexOf(':') + 1);
                                            }
                                            else
                                            {
                                                ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "data");
                                                // Each separator is added only when both sides are
                                                // non-empty. Parent {"News", "Items"} with
                                                // "Sub:Price" gives Datasource "News:Sub" and node
                                                // "Items.Price"; with an empty parent the result is
                                                // "Sub" and "Price".
                                                separationChar = dataSourceNodeInfo[0] != "" && tempStringArray[0].Substring(0, tempStringArray[0].LastIndexOf(':')) != "" ? ":" : "";
                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", dataSourceNodeInfo[0] + separationChar + tempStringArray[0].Substring(0, tempStringArray[0].LastIndexOf(':')));
                                                separationChar = dataSourceNodeInfo[1] != "" && tempStringArray[0].Substring(tempStringArray[0].LastIndexOf(':') + 1) != "" ? "." : "";
                                                tempStringArray[0] = dataSourceNodeInfo[1] + separationChar + tempStringArray[0].Substring(tempStringArray[0].LastIndexOf(':') + 1);
                                            }
                                        }
                                        else
                                        {
                                            ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "data");
                                            (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", dataSourceNodeInfo[0]);
                                            // Without a colon, the parent data source is used
                                            // unchanged and the node joins the parent node:
                                            // "Price" under {"News", "Items"} gives "News" and
                                            // "Items.Price".
                                            separationChar = dataSourceNodeInfo[1] != "" && tempStringArray[0] != "" ? "." : "";
                                            tempStringArray[0] = dataSourceNodeInfo[1] + separationChar + tempStringArray[0];
                                        }

                                        // Set function
                                        if (tempStringArray[0].Trim().Contains(" "))
                                        {
                                            if ((((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).ContainsKey("Function"))
                                            {
                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Function"] = tempStringArray[0].Split(' ')[1];
                                            }
                                            else
                                            {
                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Function", tempStringArray[0].Split(' ')[1]);
                                            }
                                            tempStringArray[0] = tempStringArray[0].Split(' ')[0];
                                        }
                                        else if ((((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).ContainsKey("Function"))
                                        {
                                            (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Function"] = tempStringArray[0];
                                        }

                                        // Set datasource node
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("DataSourceNode", tempStringArray[0]);

                                        //Set as static condition if no '.' in the node and no datasource -> need to be executed after the datasource node is set
                                        if (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Type"].ToString() == "data" && (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Datasource"].ToString() == "")
                                        {
                                            // A data argument with no data source reads from
                                            // "items" when its node has a dot, and otherwise
                                            // becomes a static value. With an empty parent, "10"
                                            // becomes {Type: static, Value: "10"}, while
                                            // "Item.Price" gets Datasource "items".
                                            if ((((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["DataSourceNode"].ToString().Contains("."))
                                            {
                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Datasource"] = "items";
                                            }
                                            else
                                            {
                                                ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Type"] = "static";
                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Remove("Datasource");
                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Value", (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["DataSourceNode"]);
                                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Remove("DataSourceNode");
                                            }
                                        }

                                        // Create right conditions
                                        (cond["Argument"] as List<object>).Add(new Dictionary<string, object>());
                                        ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Side", "right");
                                        ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                                        // A missing right side, as in "Flag=", becomes a static
                                        // empty value.
                                        if (tempStringArray.Length > 1 && !string.IsNullOrEmpty(tempStringArray[1]))
                                        {
                                            // Set type and datasource in explicit data source node
                                            if (tempStringArray[1].Contains(':'))
                                            {
                                                if (tempStringArray[1].Contains("ModelConfig"))
                                                {
                                                    ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "field");
                                                    tempStringArray[1] = tempStringArray[1].Substring(tempStringArray[1].LastIndexOf(':') + 1);

                                                }
                                                else if (tempStringArray[1].Contains("function"))
                                                {

                                                    ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "data");

                                                    (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", tempStringArray[1].Substring(0, tempStringArray[1].LastIndexOf(':')) + ":" + dataSourceNodeInfo[0]);
                                                    (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Function", "");

                                                    tempStringArray[1] = tempStringArray[1].Substring(tempStringArray[1].LastIndexOf(':') + 1);
                                                }
                                                else
                                                {
                                                    ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "data");

                                                    separationChar = dataSourceNodeInfo[0] != "" && tempStringArray[1].Substring(0, tempStringArray[1].LastIndexOf(':')) != "" ? ":" : "";
                                                    (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", dataSourceNodeInfo[0] + separationChar + tempStringArray[1].Substring(0, tempStringArray[1].LastIndexOf(':')));

                                                    separationChar = dataSourceNodeInfo[1] != "" && tempStringArray[1].Substring(tempStringArray[1].LastIndexOf(':') + 1) != "" ? "." : "";
                                                    tempStringArray[1] = dataSourceNodeInfo[1] + separationChar + tempStringArray[1].Substring(tempStringArray[1].LastIndexOf(':') + 1);
                                                }

                                            }
                                            else
                                            {
                                                ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "data");
                                                (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", dataSourceNodeInfo[0]);
                                                separationChar = dataSourceNodeInfo[1] != "" && tempStringArray[1] != "" ? "." : "";
                                                tempStringArray[1] = dataSourceNodeInfo[1] + separationChar + tempStringArray[1];
                                            }

                                            // Set function
                                            if (tempStringArray[1].Trim().Contains(" "))
                                            {
                                                if ((((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).ContainsKey("Function"))
                                                {
                                                    (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Function"] = tempStringArray[1].Split(' ')[1];
                                                }
                                                else
                                                {
                                                    (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Function", tempStringArray[1].Split(' ')[1]);
                                                }
                                                tempStringArray[1] = tempStringArray[1].Split(' ')[0];
                                            }
                                            else if ((((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).ContainsKey("Function"))
                                            {
                                                (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Function"] = tempStringArray[1];
                                            }
                                            // Set datasource node
                                            (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("DataSourceNode", tempStringArray[1]);
                                        }
                                        else
                                        {
                                            ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                                            (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Value", "");
                                        }

                                        //Set as static condition if no '.' in the node and no datasource -> need to be executed after the datasource node is set
                                        if (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Type"].ToString() == "data" && (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Datasource"].ToString() == "")
                                        {
                                            // Same static fallback as for the left argument,
                                            // applied to the right.
                                            if ((((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["DataSourceNode"].ToString().Contains("."))
                                            {
                                                (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Datasource"] = "items";
                                            }
                                            else
                                            {
                                                ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Type"] = "static";
                                                (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Remove("Datasource");
                                                (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Value", (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["DataSourceNode"]);
                                                (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Remove("DataSourceNode");
                                            }
                                        }

                                        (((result[conditionKey] as List<object>)[0] as List<object>)[j] as List<object>).Add(cond);
                                        break;
                                    }
                                }
                            }
                        }
                    }
#pragma warning restore CS8604 // Possible null reference argument.
                }
                else if (xmlDictionnary[loadConditionKey].GetType().Equals(typeof(Dictionary<string, object>)) && (xmlDictionnary[loadConditionKey] as Dictionary<string, object>).ContainsKey("Condition") && (xmlDictionnary[loadConditionKey] as Dictionary<string, object>)["Condition"].GetType().Equals(typeof(string)))
                {
                    ((result[conditionKey] as List<object>)[0] as List<object>).Add(new List<object>());
                    // Same parsing as the list branch, but every alternative goes into group 0.
                    string tempString = (xmlDictionnary[loadConditionKey] as Dictionary<string, object>)["Condition"].ToString();
                    //Remove the '[' and ']' if exist
                    if (tempString.Contains('['))
                    {
                        tempString = tempString.Remove(tempString.IndexOf('['), 1);
                    }
                    if (tempString.Contains(']'))
                    {
                        tempString = tempString.Remove(tempString.IndexOf(']'), 1);
                    }

                    //Remove "getFromData:" that we don't need anymore
                    if (tempString.Contains("getFromData:"))
                    {
                        tempString = tempString.Replace("getFromData:", "");
                    }

                    //Split the multiple conditions
                    string[] multipleCondition = tempString.Split(OR.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    for (int i = 0; i < multipleCondition.Length; i++)
                    {
                        foreach (string tempLogicOperator in LogicOperator)
                        {
                            if (multipleCondition[i].Contains(tempLogicOperator))
                            {
                                // Create static condition
                                Dictionary<string, object> cond = new Dictionary<string, object>();
                                cond.Add("Name", "");

                                // Create argument
                                cond.Add("Argument", new List<object>());
                                // Set Operator type
                                cond.Add("Operator", HandleOldLogicOperateur(tempLogicOperator));

                                // Create left conditions
                                (cond["Argument"] as List<object>).Add(new Dictionary<string, object>());
                                ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Side", "left");
                                ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                                string[] tempStringArray = multipleCondition[i].Split(tempLogicOperator, StringSplitOptions.RemoveEmptyEntries);
                                string separationChar;

                                // Set type and datasource in explicit data source node
                                if (tempStringArray[0].Contains(':'))
                                {
#pragma warning disable CS8604 // Possible null reference argument.
                                    if (tempStringArray[0].Contains("ModelConfig"))
                                    {
                                        ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "field");
                                        tempStringArray[0] = tempStringArray[0].Substring(tempStringArray[0].LastIndexOf(':') + 1);
                                    }
                                    else if (tempStringArray[0].Contains("function"))
                                    {
                                        ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "data");

                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", tempStringArray[0].Substring(0, tempStringArray[0].LastIndexOf(':')) + ":" + dataSourceNodeInfo[0]);
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Function", "");

                                        tempStringArray[0] = tempStringArray[0].Substring(tempStringArray[0].LastIndexOf(':') + 1);
                                    }
                                    else
                                    {
                                        ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "data");
                                        separationChar = dataSourceNodeInfo[0] != "" && tempStringArray[0].Substring(0, tempStringArray[0].LastIndexOf(':')) != "" ? ":" : "";
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", dataSourceNodeInfo[0] + separationChar + tempStringArray[0].Substring(0, tempStringArray[0].LastIndexOf(':')));
                                        separationChar = dataSourceNodeInfo[1] != "" && tempStringArray[0].Substring(tempStringArray[0].LastIndexOf(':') + 1) != "" ? "." : "";
                                        tempStringArray[0] = dataSourceNodeInfo[1] + separationChar + tempStringArray[0].Substring(tempStringArray[0].LastIndexOf(':') + 1);
                                    }
#pragma warning restore CS8604 // Possible null reference argument.
                                }
                                else
                                {
                                    ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "data");
                                    (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", dataSourceNodeInfo[0]);
                                    separationChar = dataSourceNodeInfo[1] != "" && tempStringArray[0] != "" ? "." : "";
                                    tempStringArray[0] = dataSourceNodeInfo[1] + separationChar + tempStringArray[0];
                                }

                                // Set function
                                if (tempStringArray[0].Trim().Contains(" "))
                                {
                                    if ((((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).ContainsKey("Function"))
                                    {
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Function"] = tempStringArray[0].Split(' ')[1];
                                    }
                                    else
                                    {
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Function", tempStringArray[0].Split(' ')[1]);
                                    }
                                    tempStringArray[0] = tempStringArray[0].Split(' ')[0];
                                }
                                else if ((((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).ContainsKey("Function"))
                                {
                                    (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Function"] = tempStringArray[0];
                                }

                                // Set datasource node
                                (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("DataSourceNode", tempStringArray[0]);

                                //Set as static condition if no '.' in the node and no datasource -> need to be executed after the datasource node is set
                                if (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Type"].ToString() == "data" && (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Datasource"].ToString() == "")
                                {
                                    if ((((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["DataSourceNode"].ToString().Contains("."))
                                    {
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Datasource"] = "items";
                                    }
                                    else
                                    {
                                        ((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Type"] = "static";
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Remove("Datasource");
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Value", (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["DataSourceNode"]);
                                        (((cond["Argument"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Remove("DataSourceNode");
                                    }
                                }

                                // Create right conditions
                                (cond["Argument"] as List<object>).Add(new Dictionary<string, object>());
                                ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Side", "right");
                                ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                                if (tempStringArray.Length > 1 && !string.IsNullOrEmpty(tempStringArray[1]))
                                {
                                    // Set type and datasource in explicit data source node
                                    if (tempStringArray[1].Contains(':'))
                                    {
#pragma warning disable CS8604 // Possible null reference argument.
                                        if (tempStringArray[1].Contains("ModelConfig"))
                                        {
                                            ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "field");
                                            tempStringArray[1] = tempStringArray[1].Substring(tempStringArray[1].LastIndexOf(':') + 1);
                                        }
                                        else if (tempStringArray[1].Contains("function"))
                                        {
                                            ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "data");

                                            (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", tempStringArray[1].Substring(0, tempStringArray[1].LastIndexOf(':')) + ":" + dataSourceNodeInfo[0]);
                                            (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Function", "");

                                            tempStringArray[1] = tempStringArray[1].Substring(tempStringArray[1].LastIndexOf(':') + 1);
                                        }
                                        else
                                        {
                                            ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "data");

                                            separationChar = dataSourceNodeInfo[0] != "" && tempStringArray[1].Substring(0, tempStringArray[1].LastIndexOf(':')) != "" ? ":" : "";
                                            (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", dataSourceNodeInfo[0] + separationChar + tempStringArray[1].Substring(0, tempStringArray[1].LastIndexOf(':')));

                                            separationChar = dataSourceNodeInfo[1] != "" && tempStringArray[1].Substring(tempStringArray[1].LastIndexOf(':') + 1) != "" ? "." : "";
                                            tempStringArray[1] = dataSourceNodeInfo[1] + separationChar + tempStringArray[1].Substring(tempStringArray[1].LastIndexOf(':') + 1);
                                        }
#pragma warning restore CS8604 // Possible null reference argument.
                                    }
                                    else
                                    {
                                        ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "data");
                                        (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Datasource", dataSourceNodeInfo[0]);
                                        separationChar = dataSourceNodeInfo[1] != "" && tempStringArray[1] != "" ? "." : "";
                                        tempStringArray[1] = dataSourceNodeInfo[1] + separationChar + tempStringArray[1];
                                    }

                                    // Set function
                                    if (tempStringArray[1].Trim().Contains(" "))
                                    {
                                        if ((((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).ContainsKey("Function"))
                                        {
                                            (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Function"] = tempStringArray[1].Split(' ')[1];
                                        }
                                        else
                                        {
                                            (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Function", tempStringArray[1].Split(' ')[1]);
                                        }
                                        tempStringArray[1] = tempStringArray[1].Split(' ')[0];
                                    }
                                    else if ((((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).ContainsKey("Function"))
                                    {
                                        (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Function"] = tempStringArray[1];
                                    }
                                    // Set datasource node
                                    (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("DataSourceNode", tempStringArray[1]);
                                }
                                else
                                {
                                    ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                                    (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Value", "");
                                }

                                //Set as static condition if no '.' in the node and no datasource -> need to be executed after the datasource node is set
                                if (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Type"].ToString() == "data" && (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Datasource"].ToString() == "")
                                {
                                    if ((((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["DataSourceNode"].ToString().Contains("."))
                                    {
                                        (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["Datasource"] = "items";
                                    }
                                    else
                                    {
                                        ((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Type"] = "static";
                                        (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Remove("Datasource");
                                        (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("Value", (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>)["DataSourceNode"]);
                                        (((cond["Argument"] as List<object>)[1] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Remove("DataSourceNode");
                                    }
                                }

                                (((result[conditionKey] as List<object>)[0] as List<object>)[0] as List<object>).Add(cond);
                                break;
                            }
                        }
                    }
                }
                // LoadCondition is removed even when its value had an unexpected shape and
                // produced no conditions.
                xmlDictionnary.Remove(loadConditionKey);
            }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
        }

        /// <summary>
        /// Transform old logic operator to new ones
        /// </summary>
        /// <param name="logicOperator"></param>
        /// <returns></returns>
        private static string HandleOldLogicOperateur(string logicOperator)
        {
            // Maps the old operator tokens to named operators; any other token returns an empty
            // string, and "startWith" keeps its name.
            string result = "";
            switch (logicOperator)
            {
                case "=":
                    result = "equals";
                    break;
                case "!=":
                    result = "notEquals";
                    break;
                case ">":
                    result = "greaterThan";
                    break;
                case ">=":
                    result = "greaterThanOrEquals";
                    break;
                case "<":
                    result = "lowerThan";
                    break;
                case "<=":
                    result = "lowerThanOrEquals";
                    break;
                case "D>":
                    result = "dateGreaterThan";
                    break;
                case "D>=":
                    result = "dateGreaterThanOrEquals";
                    break;
                case "D<":
                    result = "dateLowerThan";
                    break;
                case "D<=":
                    result = "dateLowerThanOrEquals";
                    break;
                case "startWith":
                    result = "startWith";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Transform events action dictionary from the old to the new
        /// </summary>
        /// <param name="xmlDictionnary"></param>
        /// <param name="result"></param>
        private static void EventsTransform(ref Dictionary<string, object> xmlDictionnary, ref Dictionary<string, object> result, string[] dataSourceNodeInfo)
        {
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            // Handles two source formats. Events holds colon-separated strings converted by
            // EventsArgsOldTransform, and Actions holds structured Events children converted by
            // EventArgsTransform. Both append to result["Events"], which is created here before
            // either helper runs.
            if (xmlDictionnary.ContainsKey("Events"))
            {
                result.Add("Events", new List<object>());
                if (xmlDictionnary["Events"].GetType().Equals(typeof(List<object>)))
                {
                    // Each entry is cast to string; several Events children arrive as a list of
                    // strings.
                    foreach (string elem in xmlDictionnary["Events"] as List<object>)
                    {
                        EventsArgsOldTransform(elem, ref result);
                    }
                }
                else
                {
                    EventsArgsOldTransform(xmlDictionnary["Events"].ToString(), ref result);
                }
                xmlDictionnary.Remove("Events");
            }

            if (xmlDictionnary.ContainsKey("Actions"))
            {
                result.Add("Events", new List<object>());
                if (xmlDictionnary["Actions"].GetType().Equals(typeof(List<object>)))
                {
                    // Each Actions child may hold one Events dictionary or a list of them; other
                    // shapes are skipped.
                    foreach (Dictionary<string, object> tempValue in xmlDictionnary["Actions"] as List<object>)
                    {
                        if (tempValue.ContainsKey("Events"))
                        {
                            if (tempValue["Events"].GetType().Equals(typeof(List<object>)))
                            {
                                foreach (Dictionary<string, object> elem in tempValue["Events"] as List<object>)
                                {
                                    EventArgsTransform(elem, ref result, dataSourceNodeInfo);
                                }
                            }
                            else if (tempValue["Events"].GetType().Equals(typeof(Dictionary<string, object>)))
                            {
                                EventArgsTransform(tempValue["Events"] as Dictionary<string, object>, ref result, dataSourceNodeInfo);
                            }
                        }
                    }
                }
                else if (xmlDictionnary["Actions"].GetType().Equals(typeof(Dictionary<string, object>)) && (xmlDictionnary["Actions"] as Dictionary<string, object>).ContainsKey("Events"))
                {
#pragma warning disable CS8604 // Possible null reference argument.
                    if ((xmlDictionnary["Actions"] as Dictionary<string, object>)["Events"].GetType().Equals(typeof(List<object>)))
                    {
#pragma warning disable CS8604 // Possible null reference argument.
                        foreach (Dictionary<string, object> elem in (xmlDictionnary["Actions"] as Dictionary<string, object>)["Events"] as List<object>)
                        {
                            EventArgsTransform(elem, ref result, dataSourceNodeInfo);
                        }
                    }
                    else if ((xmlDictionnary["Actions"] as Dictionary<string, object>)["Events"].GetType().Equals(typeof(Dictionary<string, object>)))
                    {
                        EventArgsTransform((xmlDictionnary["Actions"] as Dictionary<string, object>)["Events"] as Dictionary<string, object>, ref result, dataSourceNodeInfo);
                    }
#pragma warning restore CS8604 // Possible null reference argument.
                }
#pragma warning restore CS8604 // Possible null reference argument.
                xmlDictionnary.Remove("Actions");
            }
#pragma warning restore CS8602 // Dereference of a possibly null reference.
        }

        /// <summary>
        /// Transform event args dictionary from the old to the new
        /// </summary>
        /// <param name="action"></param>
        /// <param name="result"></param>
        private static void EventArgsTransform(Dictionary<string, object> action, ref Dictionary<string, object> result, string[] dataSourceNodeInfo)
        {
            // Builds one event. Type and Name are copied, Argument children become Args entries,
            // and every other key becomes a static Args entry named after the key. DynamicArgs
            // always starts empty. The event is appended to result["Events"], which
            // EventsTransform creates before calling this.
            Dictionary<string, object> tempEvent = new Dictionary<string, object>();
            tempEvent.Add("DynamicArgs", new Dictionary<string, object>());
            tempEvent.Add("Args", new List<object>());
#pragma warning disable CS8602 // Dereference of a possibly null reference.
            foreach (string key in action.Keys)
            {
                if (key == "Type" || key == "Name")
                {
                    tempEvent.Add(key, action[key]);
                }
                else if ("Argument" == key)
                {
                    // A single Argument child arrives as a dictionary and fills Args[0]; several
                    // arrive as a list and fill Args[j] for each j.
                    if (!action[key].GetType().Equals(typeof(List<object>)))
                    {
                        Dictionary<string, object> operation = action["Argument"] as Dictionary<string, object>;
                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        foreach (string k in operation.Keys)
                        {
                            if (k == "Name")
                            {
                                // An argument named "Events" is renamed "action"; other names are
                                // lower-cased.
                                if (operation[k].ToString() == "Events")
                                {
                                    ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add(k, "action");
                                }
                                else
                                {
                                    ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add(k, operation[k].ToString().ToLower());
                                }
                            }
                            else if (k == "Type" || k == "Property")
                            {
                                ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add(k, operation[k]);
                            }
                            else if (k == "Value")
                            {
                                if (operation.ContainsKey("Name") && operation["Name"].ToString().ToLower() == "conditions")
                                {
                                    Dictionary<string, object> tempValue = new Dictionary<string, object>();
                                    ConditionsTransform(ref operation, ref tempValue, dataSourceNodeInfo);
                                    ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add(k, tempValue);
                                }
                                else if (operation.ContainsKey("Name") && operation["Name"].ToString().ToLower() == "filters")
                                {
                                    // For filters the Value dictionary itself is converted, so its
                                    // LoadCondition, ChildConditions or Conditions key is replaced
                                    // by the converted structure.
                                    Dictionary<string, object> tempValue = new Dictionary<string, object>();
                                    Dictionary<string, object> tempFilters = operation[k] as Dictionary<string, object>;
                                    ConditionsTransform(ref tempFilters, ref tempValue, dataSourceNodeInfo);
                                    ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add(k, tempValue);
                                }
                                else
                                {
                                    ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add(k, operation[k]);
                                }
                            }
                            else
                            {
                                // Other keys go into a Property dictionary, with Datasource
                                // renamed DataSource.
                                if (!((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).ContainsKey("Property"))
                                {
                                    ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                                }
                                if (k == "Datasource")
                                {
                                    (((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("DataSource", operation[k]);
                                }
                                else
                                {
                                    (((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add(k, operation[k]);
                                }
                            }
                        }
                        // Every argument ends up with a Value, empty when none was given.
                        if (!operation.ContainsKey("Value"))
                        {
                            ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", "");
                        }
                    }
                    else
                    {
                        for (int j = 0; j < (action["Argument"] as List<object>).Count; j++)
                        {
#pragma warning disable CS8604 // Possible null reference argument.
                            Dictionary<string, object> operation = (action["Argument"] as List<object>)[j] as Dictionary<string, object>;
#pragma warning restore CS8604 // Possible null reference argument.
                            (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                            foreach (string k in operation.Keys)
                            {
                                if (k == "Name")
                                {
                                    if (operation[k].ToString() == "Events")
                                    {
                                        ((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).Add(k, "action");
                                    }
                                    else
                                    {
                                        ((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).Add(k, operation[k].ToString().ToLower());
                                    }
                                }
                                else if (k == "Type" || k == "Property")
                                {
                                    ((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).Add(k, operation[k]);
                                }
                                else if (k == "Value")
                                {
                                    if (operation.ContainsKey("Name") && operation["Name"].ToString().ToLower() == "conditions")
                                    {
                                        Dictionary<string, object> tempValue = new Dictionary<string, object>();
                                        ConditionsTransform(ref operation, ref tempValue, dataSourceNodeInfo);
                                        ((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).Add(k, tempValue);
                                    }
                                    else if (operation.ContainsKey("Name") && operation["Name"].ToString().ToLower() == "filters")
                                    {
                                        Dictionary<string, object> tempValue = new Dictionary<string, object>();
                                        Dictionary<string, object> tempFilters = operation[k] as Dictionary<string, object>;
                                        ConditionsTransform(ref tempFilters, ref tempValue, dataSourceNodeInfo);
                                        ((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).Add(k, tempValue);
                                    }
                                    else
                                    {
                                        ((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).Add(k, operation[k]);
                                    }
                                }
                                else
                                {
                                    if (!((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).ContainsKey("Property"))
                                    {
                                        ((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                                    }
                                    if (k == "Datasource")
                                    {
                                        (((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add("DataSource", operation[k]);
                                    }
                                    else
                                    {
                                        (((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>)["Property"] as Dictionary<string, object>).Add(k, operation[k]);
                                    }
                                }
                            }
                            if (!operation.ContainsKey("Value"))
                            {
                                ((tempEvent["Args"] as List<object>)[j] as Dictionary<string, object>).Add("Value", "");
                            }
                        }
                    }
                }
                else
                {
                    // Any other key becomes a static argument named after the key in lower case,
                    // with "Events" renamed "action". A key Target with value "x" gives {Name:
                    // target, Type: static, Property: {}, Value: x}.
                    Dictionary<string, object> operation = new Dictionary<string, object>();
                    if (key == "Events")
                    {
                        operation.Add("Name", "action");
                    }
                    else
                    {
                        operation.Add("Name", key.ToLower());
                    }
                    operation.Add("Type", "static");
                    operation.Add("Property", new Dictionary<string, object>());
                    // For conditions only the Condition part of the converted result is kept. When
                    // the conversion produced none, for example from childLoad entries only, Value
                    // is null.
                    if (key.ToLower() == "conditions")
                    {
                        Dictionary<string, object> tempValue = new Dictionary<string, object>();
                        Dictionary<string, object> tempCondition = new Dictionary<string, object>();
                        tempCondition.Add("Conditions", action[key]);
#pragma warning restore CS8602 // Dereference of a possibly null reference.
                        ConditionsTransform(ref tempCondition, ref tempValue, dataSourceNodeInfo);
#pragma warning disable CS8602 // Dereference of a possibly null reference.
                        if (tempValue.ContainsKey("Condition"))
                        {
                            operation.Add("Value", tempValue["Condition"]);
                        }
                        else
                        {
                            operation.Add("Value", null);
                        }
                    }
                    else if (key.ToLower() == "filters")
                    {
                        // Filters keep the whole converted dictionary as their Value.
                        Dictionary<string, object> tempValue = new Dictionary<string, object>();
                        Dictionary<string, object> tempFilters = action[key] as Dictionary<string, object>;
                        ConditionsTransform(ref tempFilters, ref tempValue, dataSourceNodeInfo);
                        operation.Add("Value", tempValue);
                    }
                    else
                    {
                        operation.Add("Value", action[key]);
                    }
                    (tempEvent["Args"] as List<object>).Add(operation);
                }
            }
            (result["Events"] as List<object>).Add(tempEvent);
        }

        /// <summary>
        /// Transform old events args dictionnary to the new
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="result"></param>
        private static void EventsArgsOldTransform(string elem, ref Dictionary<string, object> result)
        {
            // Parses an old event string "type:arg1:arg2..." into an event with fixed, named
            // static arguments for each type; strings without a colon are ignored. Example:
            // "openPage:main:home:42" gives Type "openPage" with zone "main", page "home" and
            // parameter "42".
            if (elem.Contains(":"))
            {
                Dictionary<string, object> tempEvent = new Dictionary<string, object>();
                // Parts are taken by position, so a string with fewer parts than its type needs
                // throws IndexOutOfRangeException, and a value that contains a colon is cut at it.
                string[] things = elem.Split(':');

                tempEvent.Add("Name", "");
                tempEvent.Add("Type", things[0]);
                // Args starts with one empty dictionary; a type not listed below leaves it empty.
                tempEvent.Add("Args", new List<object>());
                (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                tempEvent.Add("DynamicArgs", new Dictionary<string, object>());

                switch (things[0])
                {
                    // Visibility events take things[1] as their single element argument.
                    case ("show"):
                    case ("hide"):
                    case ("toggle"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "element");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                        break;

                    // Both navigation types take zone and page, plus an optional parameter.
                    case ("goToWithContext"):
                    case ("openPage"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "zone");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Name", "page");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Value", things[2]);
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        // The parameter argument is added only when there are exactly four parts.
                        if (things.Length == 4)
                        {
                            (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                            ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Name", "parameter");
                            ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Type", "static");
                            ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Value", things[3]);
                            ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                        }
                        break;

                    // Takes zone and page; any further parts are ignored.
                    case ("closePage"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "zone");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Name", "page");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Value", things[2]);
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                        break;

                    // Takes the history action first, then the zone.
                    case ("history"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "action");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Name", "zone");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Value", things[2]);
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                        break;

                    // Needs four parts: target, action and url.
                    case ("webComponent"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "target");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Name", "action");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Value", things[2]);
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Name", "url");
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Value", things[3]);
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                        break;

                    // Timer events name only their target timer.
                    case ("stopTimer"):
                    case ("startTimer"):
                    case ("resetTimer"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "target");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                        break;

                    // Takes action, target and direction, so four parts are required.
                    case ("pageScroll"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "action");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Name", "target");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Value", things[2]);
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Name", "direction");
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Value", things[3]);
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                        break;

                    // Same argument layout as pageScroll.
                    case ("textScroll"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "action");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Name", "target");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Value", things[2]);
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Name", "direction");
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Value", things[3]);
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());
                        break;

                    // Takes datasource, conditions and filters as plain strings; these are not
                    // converted through ConditionsTransform.
                    case ("AddDataSourceFilters"):

                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "datasource");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Name", "conditions");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Value", things[2]);
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Name", "filters");
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Value", things[3]);
                        ((tempEvent["Args"] as List<object>)[2] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        break;

                    // Takes the data source and the filter name to remove.
                    case ("RemoveDataSourceFilters"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "datasource");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        (tempEvent["Args"] as List<object>).Add(new Dictionary<string, object>());
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Name", "filtername");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Value", things[2]);
                        ((tempEvent["Args"] as List<object>)[1] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        break;

                    // Takes only the data source whose filters are cleared.
                    case ("ClearDataSourceFilters"):
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Name", "datasource");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Type", "static");
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Value", things[1]);
                        ((tempEvent["Args"] as List<object>)[0] as Dictionary<string, object>).Add("Property", new Dictionary<string, object>());

                        break;
                }

                (result["Events"] as List<object>).Add(tempEvent);
            }
        }
    }
}
