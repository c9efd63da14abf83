using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// An account the user may sign in to (cached as JSON under "Cuenta").
    /// </summary>
    public class Cuenta
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public string cta_id { get; set; }
        public string Email { get; set; }
        public string Nombre { get; set; }

        /// <summary>
        /// The accounts of the user with that e-mail and password; null when there are none.
        /// </summary>
        public async Task<List<Cuenta>> GetAccounts(string email, string password)
        {
            var res = await ServiceClient.Get<Reply<List<Cuenta>>>("Cuenta/GetAccounts", null, new { email, password });
            return res.Ok ? res.Obj : null;
        }

        /// <summary>
        /// The documents of the plan not used yet (Obj).
        /// </summary>
        public Task<CountDocuments> GetCountDocuments()
        {
            return ServiceClient.Get<CountDocuments>("Cuenta/GetCountDocuments", Token, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Opens a new account with its first company and user (the administrator).
        /// identificacionTipo: 01 física, 02 jurídica, 03 DIMEX, 04 NITE.
        /// </summary>
        public Task<Reply<bool>> Register(string nombre, string identificacionTipo, string identificacion, string email, string password)
        {
            return ServiceClient.Post<Reply<bool>>("Cuenta/Register", null, new { nombre, identificacionTipo, identificacion, email, password });
        }

        /// <summary>
        /// Activates a recharge code bought for the account; Obj the documents left after it.
        /// </summary>
        public Task<Reply<int>> ActivateRecharge(string codigo)
        {
            return ServiceClient.Post<Reply<int>>("Cuenta/ActivateRecharge", Token, new { codigo });
        }
    }
}
