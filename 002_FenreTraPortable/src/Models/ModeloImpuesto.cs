namespace FenreTra.Portable.Models
{
    /// <summary>
    /// First entry of the list posted by SaveChangesListTaxesProduct: names the product
    /// (impuesto_Id "0").
    /// </summary>
    public class ModeloImpuesto
    {
        public string producto_Id { get; set; }
        public string impuesto_Id { get; set; }
    }
}
