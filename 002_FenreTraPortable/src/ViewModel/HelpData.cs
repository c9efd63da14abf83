/*
 * Round-trips a HelpData holding one HelpPage through an XML string, using XmlSerializer on both
 * sides.
 */
using FenreTra.Portable.Views;
using System.Xml.Serialization;

namespace FenreTra.Portable.ViewModel
{
    public class HelpData
    {
        public HelpData()
        {
            // Gives every new instance a non-null currentHelp; deserialization runs this
            // constructor before filling properties from the XML.
            currentHelp = new HelpPage();
        }
        public HelpPage currentHelp { get; set; }

        public string Serialize()
        {
            var serializer = new XmlSerializer(typeof(HelpData));
            using (var sw = new System.IO.StringWriter())
            {
                serializer.Serialize(sw, this);
                return sw.GetStringBuilder().ToString();
            }
        }

        /// <summary>
        /// Throws if strAppData is not XML for HelpData; a null string makes the StringReader
        /// constructor throw.
        /// </summary>
        public static HelpData Deserialize(string strAppData)
        {
            var serializer = new XmlSerializer(typeof(HelpData));
            using (var sr = new System.IO.StringReader(strAppData))
            {
                var appData = (HelpData)serializer.Deserialize(sr);
                return appData;
            }

        }
    }
}
