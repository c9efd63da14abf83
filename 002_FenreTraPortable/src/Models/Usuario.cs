using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// The user signing in: credentials, the chosen account and, after GenerarToken, the session.
    /// </summary>
    public class Usuario
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public Cuenta Cuenta { get; set; }
        public Token Token { get; set; }

        /// <summary>
        /// Signs in to Cuenta with Email and Password and keeps the session in Token; a refused
        /// sign-in leaves Token.Access_token empty.
        /// </summary>
        public async Task GenerarToken()
        {
            Token = await ServiceClient.Post<Token>("Usuario/GenerarToken", null, new { Email, Password, Cuenta });
        }

        /// <summary>
        /// Asks the server to e-mail the user of that address how to recover the password.
        /// </summary>
        public Task<Reply<bool>> RecoverPassword(string email)
        {
            return ServiceClient.Post<Reply<bool>>("Usuario/RecoverPassword", null, new { email });
        }
    }
}
