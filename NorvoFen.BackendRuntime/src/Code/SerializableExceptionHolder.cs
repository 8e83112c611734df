/*
 * Wraps an exception so it can pass through XML serialization, storing it only as a string that
 * StringHelper produces from it and turns back into an exception. WriteXml writes that string
 * inside nested SerializableExceptionHolder and ExceptionAsString elements, ReadXml reads it back
 * from the same nesting, and GetSchema describes that layout. Because only the string is kept,
 * every read of Exception deserializes it again.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Ralvenor.EnterpriseLibrary.Tools;
using Ralvenor.EnterpriseLibrary.Logging;

namespace NorvoFen.BackendRuntime.Code
{
    /// <summary>
    /// Holds an exception and serializes it as XML.
    /// </summary>
    [Serializable]
    internal class SerializableExceptionHolder : IXmlSerializable
    {
        /// <summary>
        /// Used as holder for serialized data. 
        /// </summary>
        private string _exceptionAsString;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create the instance before calling
        /// ReadXml.
        /// </summary>
        public SerializableExceptionHolder() { }
        public SerializableExceptionHolder(Exception x)
        {
            Exception = x;
        }


        public Exception Exception
        {
            get
            {
                // The "as" cast gives null when the deserialized object is not an Exception.
                return StringHelper.DeserializeFromString(_exceptionAsString) as Exception;
            }

            set
            {
                _exceptionAsString = StringHelper.SerializeToString(value);
            }
        }

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            XmlSchema schema = new XmlSchema();
            schema.Namespaces.Add("xsd", "http://www.w3.org/2001/XMLSchema");
            schema.Namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            schema.Namespaces.Add("tns", "http://schemas.example/SerializableExceptionHolder");
            schema.Id = "SerializableExceptionHolderSchema";
            schema.TargetNamespace = "http://schemas.example/SerializableExceptionHolder";


            XmlSchemaElement element1 = new XmlSchemaElement();
            element1.Name = "SerializableExceptionHolder";

            XmlSchemaComplexType complexType = new XmlSchemaComplexType();
            XmlSchemaSequence sequence = new XmlSchemaSequence();

            XmlSchemaElement element = new XmlSchemaElement();
            element.Name = "ExceptionAsString";
            element.SchemaTypeName = new XmlQualifiedName("string", "http://www.w3.org/2001/XMLSchema");

            sequence.Items.Add(element);

            complexType.Particle = sequence;

            element1.SchemaType = complexType;

            schema.Items.Add(element1);


            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(schema);
            // Problems found while compiling the schema are logged as warnings and not thrown, and
            // the schema is returned either way.
            schemaSet.ValidationEventHandler += delegate(object sender, ValidationEventArgs e)
            {
                LogCentral.Current.LogWarn(string.Format("Error validation XML schema: {0}", e.Message));
            };
            schemaSet.Compile();

            return schema;
        }

        public void ReadXml(XmlReader reader)
        {
            // The first call consumes the wrapper element that XmlSerializer puts around this
            // object; the next two match what WriteXml writes. The three ReadEndElement calls
            // below close them in reverse order.
            reader.ReadStartElement();
            reader.ReadStartElement("SerializableExceptionHolder");
            reader.ReadStartElement("ExceptionAsString");
            _exceptionAsString = reader.ReadString();

            reader.ReadEndElement();
            reader.ReadEndElement();
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("SerializableExceptionHolder");
            writer.WriteStartElement("ExceptionAsString");
            // The text is XML-escaped on write, so ReadString gets the original string back.
            writer.WriteString(_exceptionAsString);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        #endregion
    }
}
