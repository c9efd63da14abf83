/*
 * Wraps a single VerClientes record so it can be written to an XML string with XmlSerializer and
 * rebuilt from such a string.
 */
using FenreTra.Portable.Views;

using System.IO;
using System.Xml.Serialization;
using System;

namespace FenreTra.Portable.ViewModel
{
    public class ClienteData
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, and it also keeps
        /// currentCustomer from being null on a new instance.
        /// </summary>
        public ClienteData()
        {
            currentCustomer = new VerClientes();
        }

        public VerClientes currentCustomer { get; set; }

        public string Serialize()
        {
            XmlSerializer xs = new XmlSerializer(typeof(ClienteData));
            using (StringWriter sw = new StringWriter())
            {
                xs.Serialize(sw, this);
                return sw.GetStringBuilder().ToString();
            }
        }

        public static ClienteData Deserialize(String strAppData)
        {
            XmlSerializer xs = new XmlSerializer(typeof(ClienteData));
            using (StringReader sw = new StringReader(strAppData))
            {
                // Malformed XML, or XML with a different root element, makes Deserialize throw
                // InvalidOperationException.
                ClienteData cls = (ClienteData)xs.Deserialize(sw);
                return cls;
            }
        }
    }
}
