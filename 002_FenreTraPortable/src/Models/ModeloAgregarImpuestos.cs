namespace FenreTra.Portable.Models
{
    /// <summary>
    /// One tax of a product, in the list posted by SaveChangesListTaxesProduct.
    /// </summary>
    public class ModeloAgregarImpuestos
    {
        public string producto_Id { get; set; }
        public string impuesto_Id { get; set; }
        public string factorIVA { get; set; }
    }
}
