/*
 * Contract for reading the current CultureInfo and setting a new one as the locale.
 */
using System.Globalization;

namespace FenreTra.Portable.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
