/*
 * Wraps a TiquetesPage so it can be saved and restored as an XML string with XmlSerializer:
 * Serialize writes this object to a string and Deserialize rebuilds one from such a string.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using System.IO;
using System.Xml.Serialization;

namespace FenreTra.Portable.ViewModel
{
    public class TiqueteData
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; on deserialization it runs
        /// first, then the stored values are set.
        /// </summary>
        public TiqueteData()
        {
            this.currentTickects = new TiquetesPage();
        }

        public TiquetesPage currentTickects { get; set; }
       
        public string Serialize()
        {
            var serializer = new XmlSerializer(typeof(TiqueteData));
            using (StringWriter textWriter = new StringWriter())
            {
                serializer.Serialize(textWriter, this);
                return textWriter.ToString();
            }
        }

        public static TiqueteData Deserialize(string strAppData)
        {
            var ser = new XmlSerializer(typeof(TiqueteData));
            using (var reader = new StringReader(strAppData))
            {
                var appData = (TiqueteData)ser.Deserialize(reader);
                return (appData);
            }
        }
    }
}
