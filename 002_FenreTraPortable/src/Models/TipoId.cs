namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Code and name of a picker entry: identification types, states, contingency codes, units.
    /// </summary>
    public class TipoId
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
