namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Economic activity, of the catalogue or of the company.
    /// </summary>
    public class gen_actividadesEconomicas
    {
        public string codigo { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// "Actividad Principal" or "Actividad Secundaria" for the company's activities.
        /// </summary>
        public string descripcion { get; set; }
        public int buttonID { get; set; }
    }
}
