namespace FenreTra.Portable
{
    /// <summary>
    /// Static settings shared across the app; changing a value here affects every page that reads
    /// it.
    /// </summary>
    public class Configuracion
    {
        //Apariencia de la aplicacion para la comparativa
        public static string appName = "belsalia";

        //Identificador único de la aplicación
        public const string appCod = "013";

        /// <summary>
        /// appCod is compared in App.OnStart to choose the theme, so changing it leaves the app
        /// with no merged theme.
        /// </summary>
        public const string themeApp = "MainThemeBelsalia";
        public const string iconoApp = "icono_belsalia";

        //Urls
        public static string urlCloudtest = "https://cloud.example/prod/";
        public static string urlCloud = "https://cloud.example/CloudWebApi/";
        public static string urlApiReportes = "https://api.example/reportes/api/";
        public static string urlApi = "https://api.example/prodv3/api/";
        public static string urlSignalR = "https://api.example/reportes/signalr";



        public static string logoApp = "logofacel.png";
        public static string iconApp = "icono_belsalia.png";
        public static string iconClaroApp = "icono_belsalia.png";

        //Colores con los que se realizara la comparativa de Themes
        public static string principalColorHex = "#18457e";
        /// <summary>
        /// principalColorHex is the same colour as colorBelsaliaRgb: 0x18=24, 0x45=69, 0x7e=126.
        /// </summary>
        public static string complementaryColorHex = "#bcdbef";

        //Colores de la aplicación para la comparativa
        public static string colorBelsaliaRgb = "24,69,126";
        public static string colorCyvilorRgb = "165,20,20";

    }
}
