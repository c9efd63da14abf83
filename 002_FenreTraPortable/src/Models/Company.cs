using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// A company of the account (cached as JSON under "CiaAfectaSelected" and "ciaGetOne").
    /// button1ID (row index) and icon are filled by the app for the company list.
    /// </summary>
    public class Company
    {
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public string nombre { get; set; }
        public string identificacion { get; set; }
        public string logo { get; set; }
        public int button1ID { get; set; }
        public string icon { get; set; }
        public string nombreComercial { get; set; }
        public string identificacionTipo { get; set; }
        public string email { get; set; }
        public string telefono { get; set; }
        public string sitioWeb { get; set; }
        public string direccion { get; set; }
        public string moneda_id { get; set; }
        public int decimales { get; set; }
        public string codigoActividad { get; set; }
        public long pais_id { get; set; }
        public long provincia_id { get; set; }
        public long canton_id { get; set; }
        public long distrito_id { get; set; }
        public long barrio_id { get; set; }

        /// <summary>
        /// A session token for another company of the account (the company switch).
        /// </summary>
        public Task<Reply<Token>> UseCompany(long cia_id)
        {
            return ServiceClient.Post<Reply<Token>>("Company/UseCompany", Token, null, new { cia_id });
        }

        public Task<Reply<bool>> PostNewCompany(Company company)
        {
            return ServiceClient.Post<Reply<bool>>("Company/PostNewCompany", Token, company);
        }

        public Task<Reply<bool>> PostEditCompany(Company company)
        {
            return ServiceClient.Post<Reply<bool>>("Company/PostEditCompany", Token, company);
        }

        /// <summary>
        /// The places of a kind (pais, provincia, canton, distrito, barrio) inside padre_id.
        /// </summary>
        public Task<Reply<List<Ubicacion>>> GetUbicaciones(string tipo, long padre_id)
        {
            return ServiceClient.Get<Reply<List<Ubicacion>>>("Company/GetUbicaciones", Token, new { tipo, padre_id });
        }

        /// <summary>
        /// The registered name of an identification number.
        /// </summary>
        public Task<Reply<string>> GetNameTaxpayer(string identificacion)
        {
            return ServiceClient.Get<Reply<string>>("Company/GetNameTaxpayer", Token, new { identificacion });
        }

        /// <summary>
        /// One company of the account by its id.
        /// </summary>
        public Task<Reply<Company>> GetOne(long cia_id)
        {
            return ServiceClient.Get<Reply<Company>>("Company/GetOne", Token, new { cia_id });
        }

        /// <summary>
        /// The account's companies whose text contains busqueda, cantidad of them from indice.
        /// </summary>
        public Task<Reply<List<Company>>> GetListCompanies(string busqueda, int cantidad, int indice)
        {
            return ServiceClient.Get<Reply<List<Company>>>("Company/GetListCompanies", Token, new { cia_id = Cia_id, busqueda, cantidad, indice });
        }

        /// <summary>
        /// Whether the company Cia_id works with inventories (Obj).
        /// </summary>
        public Task<Reply<bool>> GetConfirmacionInventarios()
        {
            return ServiceClient.Get<Reply<bool>>("Company/GetConfirmacionInventarios", Token, new { cia_id = Cia_id });
        }

        /// <summary>
        /// Saves a company's print format (ModelEditFormat: its logo).
        /// </summary>
        public Task<Reply<bool>> PostFormat<T>(T model)
        {
            return ServiceClient.Post<Reply<bool>>("Company/PostFormat", Token, model);
        }
    }
}
