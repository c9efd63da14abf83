using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// A user of the company, offered as a report filter.
    /// </summary>
    public class User
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public int usuario_id { get; set; }
        public string nombre { get; set; }

        public Task<Reply<List<User>>> GetListUser()
        {
            return ServiceClient.Get<Reply<List<User>>>("User/GetListUser", Token, new { cia_id = Cia_id });
        }
    }
}
