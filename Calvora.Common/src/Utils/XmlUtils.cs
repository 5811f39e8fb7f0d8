/*
 * Produces a sample XML document and an inferred XSD for a type. GenerateXMLFromClass creates an
 * instance through its parameterless constructor and fills null members recursively via
 * InitializeProperties and GetDefault, so nested elements appear in the output. It then serialises
 * the instance with XmlSerializer. The GenerateXSDFromXML overloads wrap a string or stream in a
 * reader and pass it to the TextReader version, which infers a schema from the XML and writes it
 * tab-indented. The class-based XSD methods chain the two steps.
 */
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Calvora.Common.Utils
{   
    public static class XmlUtils
    {
        public static string GenerateXSDFromClass<T>() where T : new()
        {                   
            return GenerateXSDFromXML(GenerateXMLFromClass<T>());
        }
        
        public static string GenerateXSDFromClass(Type type) 
        {                   
            return GenerateXSDFromXML(GenerateXMLFromClass(type));
        }

        public static string GenerateXMLFromClass<T>() where T : new()
        {
            return GenerateXMLFromClass(typeof(T));
        }

        public static string GenerateXMLFromClass(Type type) 
        {            
            // XmlSerializer needs a public parameterless constructor on the type, and so does the
            // Activator call below.
            XmlSerializer serializer = new XmlSerializer(type);

            var exampleObject = Activator.CreateInstance(type);
            
            // Filling empty members first lets every reachable member produce an element; null
            // members would be left out of the XML and so out of the inferred schema.
            InitializeProperties(exampleObject);

            var result = "";
            using (var stringWriter = new System.IO.StringWriter())
            using (var xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
            {
                serializer.Serialize(xmlWriter, exampleObject);
                result = stringWriter.ToString();
            }
            
            return result;
        }

        public static string GenerateXSDFromXML(System.IO.TextReader? strRead)
        {
            var result = "";
            try
            {
                System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(strRead);

                XmlSchemaSet xmlXsdSchemaSet = new XmlSchemaSet();

                XmlSchemaInference xmlSchemaInference = new XmlSchemaInference();

                // The schema is inferred from this one sample, so its types reflect the sample
                // values rather than the declared member types.
                xmlXsdSchemaSet = xmlSchemaInference.InferSchema(xmlReader);

                using (var stringWriter = new System.IO.StringWriter())
                {
                    var settings = new System.Xml.XmlWriterSettings
                    {
                        Indent = true,
                        IndentChars = "\t"
                    };
                    using (var xmlTextWriter = System.Xml.XmlWriter.Create(stringWriter, settings))
                    {
                        // Only the first schema in the set is written; when the document spans
                        // several namespaces the set holds several schemas, and the rest are not
                        // written.
                        foreach (XmlSchema schemaObj in xmlXsdSchemaSet.Schemas())
                        {
                            schemaObj.Write(xmlTextWriter);
                            break;
                        }
                        xmlReader.Close();
                    }
                    result = stringWriter.ToString();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        public static string GenerateXSDFromXML(System.IO.Stream stream)
        {
            // Disposing the reader also closes the caller's stream.
            using (var stringReader = new System.IO.StreamReader(stream))
            {
                return GenerateXSDFromXML(stringReader);
            }
        }

        public static string GenerateXSDFromXML(string xml)
        {
            using (var stringReader = new System.IO.StringReader(xml))
            {
                return GenerateXSDFromXML(stringReader);
            }
        }

        public static void InitializeProperties(object obj)
        {
            foreach (var prop in obj.GetType().GetProperties())
            {
                // Skipping members typed as the owning class stops endless recursion on direct
                // self-references; read-only members and indexers are skipped too.
                if (!(prop.PropertyType == obj.GetType()) && prop.CanWrite && prop.GetIndexParameters().Length == 0) //Avoid Self Reference Loop
                {
                    if (Attribute.IsDefined(prop, typeof(RelatedEntity)))
                    {
                        var relatedEntity = prop.GetCustomAttribute<RelatedEntity>();
                        // Parent links are left unset, so filling a child does not build its
                        // parent.
                        if (relatedEntity.RelationType == RelationType.Parent ||
                            relatedEntity.RelationType == RelationType.ParentContainer)
                        {
                            continue;
                        }
                    }

                    // Only null members are replaced; value types are never null and keep their
                    // defaults.
                    if (prop.GetValue(obj) == null)
                    {
                        prop.SetValue(obj, GetDefault(prop.PropertyType), null);
                    }

                    // Primitives, strings and any type whose name contains "List" are not
                    // descended into, so a list member ends up as an empty list.
                    if (!(prop.PropertyType.IsPrimitive || prop.PropertyType == typeof(string) ||
                          prop.PropertyType.Name.Contains("List"))) //Recurse through all objects
                    {

                        var val = prop.GetValue(obj, null);
                        if (val != null)
                        {
                            InitializeProperties(val);
                        }
                    }
                }
            }

            // Do the same as above for any public fields that are defined
            foreach (var fld in obj.GetType().GetFields())
            {
                // Public fields follow the same rules as the properties above.
                if (!(fld.FieldType == obj.GetType()) && fld.IsPublic) //Avoid Self Reference Loop
                {
                    if (Attribute.IsDefined(fld, typeof(RelatedEntity)))
                    {
                        var relatedEntity = fld.GetCustomAttribute<RelatedEntity>();
                        if (relatedEntity.RelationType == RelationType.Parent ||
                            relatedEntity.RelationType == RelationType.ParentContainer)
                        {
                            continue;
                        }
                    }

                    if (fld.GetValue(obj) == null)
                    {
                        fld.SetValue(obj, GetDefault(fld.FieldType));
                    }

                    if (!(fld.FieldType.IsPrimitive || fld.FieldType == typeof(string) ||
                          fld.FieldType.Name.Contains("List"))) // Avoid processing anything that's a base type or a list
                    {
                        var val = fld.GetValue(obj);
                        if (val != null)
                        {
                            InitializeProperties(val); // Recurse through sub-properties, but only if we're not dealing with something that's a list
                        }
                    }
                }
            }
        }

        public static object GetDefault(Type type)
        {
            // Strings get a single space
            if (type.Equals(typeof(string)))
            {
                return " ";
            }

            // Needs a public parameterless constructor; for a Nullable<T> type it returns null, so
            // such members stay null.
            return Activator.CreateInstance(type);
        }
    }
}
