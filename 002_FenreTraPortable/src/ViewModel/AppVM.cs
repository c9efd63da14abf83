/*
 * Holds color names and brand flags for the views, where only the two navigation colors have
 * defaults and the other color fields stay null unless assigned.
 */
namespace FenreTra.Portable.ViewModel
{
    public class AppVM
    {
        public string colorCuerpo;
        public string colorPrincipal;
        public string colorSecundario;
        public string colorGrafico1;
        public string colorGrafico2;
        public string colorGrafico3;
        public string colorDefecto;
        public string colorPaginador;
        public string colorBlanco;
        /// <summary>
        /// These values are color names rather than hex codes.
        /// </summary>
        public string colorCelesteNav = "cornflowerblue";
        public string colorCelesteBordeNav = "dodgerblue";
        public bool EsCyvilor;
        public bool EsBelsalia;

        /// <summary>
        /// Flags default to Belsalia, and nothing shown changes them.
        /// </summary>
        public AppVM()
        {
            EsBelsalia = true;
            EsCyvilor = false;
        }
    }
}
