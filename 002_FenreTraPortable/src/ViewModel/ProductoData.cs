using System.IO;
using System.Xml.Serialization;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// ProductoData
    /// </summary>
    public class ProductoData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductoData"/> class.
        /// </summary>
        public ProductoData()
        {
            // currentProduct is created up front, so a fresh instance serializes with an empty
            // product element. XmlSerializer also needs this public parameterless constructor.
            currentProduct = new MantenimientoProductosList();
        }
        /// <summary>
        /// Gets or sets the current product.
        /// </summary>
        /// <value>
        /// The current product.
        /// </value>
        public MantenimientoProductosList currentProduct { get; set; }
        /// <summary>
        /// Serializes to string.
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            // The XML root is ProductoData, with currentProduct as a child element. Only public
            // read/write members are written.
            var serializer = new XmlSerializer(typeof(ProductoData));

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
        public static ProductoData Deserialize(string strAppData)
        {
            // XML that does not match this shape makes Deserialize throw
            // InvalidOperationException. A null string fails in the StringReader constructor.
            var serializer = new XmlSerializer(typeof(ProductoData));
            using (var StrReader = new StringReader(strAppData)) // Deserializing Application Data  
            {
                var obj = (ProductoData)serializer.Deserialize(StrReader);
                return obj;
            }
        }
    }
}
