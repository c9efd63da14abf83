using System.Text.RegularExpressions;

namespace FenreTra.Portable.Helpers
{
    /// <summary>
    /// Checks the shape of an e-mail address (name@domain.tld).
    /// </summary>
    public static class EmailFormat
    {
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
