/*
 * Holds a reference to an activities page and can round-trip itself through an XML string. The
 * page property is excluded, so Serialize writes only an empty root element. Deserialize builds a
 * new instance through the parameterless constructor, which creates a fresh ActivitiesPage.
 */
using System.IO;
using System.Xml.Serialization;
using Xamarin.Forms;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Wraps the current activities page; the page itself is left out of the XML written by XmlSerializer.
    /// </summary>
    public class ActivityData
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, and it runs on every
        /// Deserialize.
        /// </summary>
        public ActivityData()
        {
            currentActivity = new ActivitiesPage();
        }

        [XmlIgnore]
        public ActivitiesPage currentActivity { get; set; }

        public string Serialize()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ActivityData));

            using (StringWriter writer = new StringWriter())
            {

                serializer.Serialize(writer, this);
                // The StringWriter's buffer already holds the whole document once Serialize
                // returns.
                return writer.GetStringBuilder().ToString();
            }
        }

        public static ActivityData Deserialize(string strAppData)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ActivityData));

            using (StringReader reader = new StringReader(strAppData))
            {
                // The cast is safe because the serializer was built for ActivityData; XML with a
                // different root element throws instead.
                ActivityData result = (ActivityData)serializer.Deserialize(reader);
                return result;
            }
        }


    }
}
