namespace FenreTra.Portable.Models
{
    /// <summary>
    /// Sign-in data kept in secure storage as "Credentials" when the user asks to be remembered.
    /// </summary>
    public class RememberCredentials
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public bool IsCheck { get; set; }
    }
}
