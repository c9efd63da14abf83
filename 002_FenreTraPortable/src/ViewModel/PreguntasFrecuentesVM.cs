/*
 * Builds the fixed list of four help entries at construction, each pairing a localized question
 * and answer from Languages with the link shown after it; the first three share the web page
 * constant and the last gives a support e-mail address instead.
 */
using System.Collections.ObjectModel;
using FenreTra.Portable.Helpers;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The questions and answers of the help page; each answer ends with a link to follow up.
    /// </summary>
    public class PreguntasFrecuentesVM
    {
        /// <summary>
        /// The follow-up link for every entry except the last.
        /// </summary>
        const string web = "https://www.invoicing.example/index.html#/facturaElectronica";

        public ObservableCollection<PreguntaFrecuente> Items { get; set; }

        public PreguntasFrecuentesVM()
        {
            Items = new ObservableCollection<PreguntaFrecuente>
            {
                new PreguntaFrecuente { Question = Languages.FaQCreateCount, Answer = Languages.FaQCreateCountAnswer, Link = web },
                new PreguntaFrecuente { Question = Languages.FaQWhereBuy, Answer = Languages.FaQWhereBuyAnswer, Link = web },
                new PreguntaFrecuente { Question = Languages.FaQWhereBuyRecargues, Answer = Languages.FaQWhereBuyRecarguesAnswer, Link = web },
                new PreguntaFrecuente { Question = Languages.FaQDeleteCount, Answer = Languages.FaQDeleteCountAnswer, Link = "soporte@invoicing.example" },
            };
        }
    }

    /// <summary>
    /// Link holds either a web address or an e-mail address, so whatever shows it must handle both
    /// forms.
    /// </summary>
    public class PreguntaFrecuente
    {
        public string Question { get; set; }
        public string Answer { get; set; }
        public string Link { get; set; }
    }
}
