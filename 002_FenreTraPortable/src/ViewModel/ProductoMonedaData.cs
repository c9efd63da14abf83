using FenreTra.Portable.Views;
using System.IO;
using System.Xml.Serialization;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// ProductoMonedaData
    /// </summary>
    class ProductoMonedaData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductoMonedaData"/> class.
        /// </summary>
        public ProductoMonedaData()
        {
            // currentProduct is created up front, so a new instance never holds a null product.
            // XmlSerializer also needs this public parameterless constructor.
            currentProduct = new SyncProductosInventarios();
        }
        /// <summary>
        /// Gets or sets the current product.
        /// </summary>
        /// <value>
        /// The current product.
        /// </value>
        public SyncProductosInventarios currentProduct { get; set; }
        // Serializing Application Data  
        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            var serializer = new XmlSerializer(typeof(ProductoMonedaData));

            // The XML is built in memory and returned as a string. Nothing is written to disk.
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                return writer.GetStringBuilder().ToString();
            }
        }
        /// <summary>
        /// Deserializes the specified string application data.
        /// </summary>
        /// <param name="strAppData">The string application data.</param>
        /// <returns></returns>
        public static ProductoMonedaData Deserialize(string strAppData)
        {
            var serializer = new XmlSerializer(typeof(ProductoMonedaData));
            // The input is read from memory. A null string throws ArgumentNullException in the
            // StringReader constructor.
            using (var StrReader = new StringReader(strAppData)) // Deserializing Application Data  
            {
                var obj = (ProductoMonedaData)serializer.Deserialize(StrReader);
                return obj;
            }

        }
    }
}
