/*
 * A XAML markup extension that looks up Text as a key in the assembly's embedded resource strings.
 * It uses the culture reported by the platform's ILocalize service. Each instance captures that
 * culture when it is constructed, and all instances share one ResourceManager that is built on
 * first use.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using FenreTra.Portable.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Helpers
{
    /// <summary>
    /// Text is the content property, so a bare value inside the markup expression sets the key.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// ResourceId is a const, so it is available here even though it is declared below.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() =>
            new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private const string ResourceId = "FenreTra.Portable.Resources.Resource";

        readonly CultureInfo ci;

        public TranslateExtension()
        {
            // DependencyService.Get returns null when no ILocalize implementation is registered,
            // and this call then throws.
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            // ResourceManager falls back to the neutral resources when the culture has no entry,
            // so null means the key exists nowhere.
            var translation = ResMgr.Value.GetString(Text, ci);
            if (translation == null)
                throw new ArgumentException(
                    String.Format("Key '{0}' was not found in resources '{1}' for culture '{2}'.", Text, ResourceId,
                        ci.Name), "Text");

            return translation;
        }
    }
}
