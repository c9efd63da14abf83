using System;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Fields shared by the lines of a stored invoice (FacturaDetalle) and quote (ProformaDetalle).
    /// </summary>
    public class DocumentoDetalle
    {
        public long producto_id { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
        public int unidad_id { get; set; }
        public string tipo { get; set; }
        /// <summary>
        /// CABYS code of the line; when empty the product's segundo_codigo is used.
        /// </summary>
        public string cabys { get; set; }
        public decimal cantidad { get; set; }
        /// <summary>
        /// 0 marks a gift line, whose reference price is regaliaPrecio.
        /// </summary>
        public decimal precio { get; set; }
        public decimal regaliaPrecio { get; set; }
        public decimal descuento { get; set; }
        public string exoneracion_tipo_documento { get; set; }
        public string exoneracion_numero_documento { get; set; }
        public string exoneracion_nombre_institucion { get; set; }
        public DateTime? exoneracion_fecha_emision { get; set; }
        /// <summary>
        /// A double, as the editor compares it with the customer's percentage parsed as double.
        /// </summary>
        public double porcentajeExoneracion { get; set; }
        public Producto gen_producto { get; set; }
    }
}
