/*
 * Shows the signed-in user's profile, account email and available document count. The constructor
 * reads three JSON values from secure storage under the keys "Alltoken", "Cuenta" and
 * "CountDocument" and fills the backing fields directly. GetTypeUser then turns the token's uTipo
 * code into the Profile label. Nothing catches a failure while reading or parsing, so an error
 * propagates to whoever creates the view model.
 */
using System.ComponentModel;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
namespace FenreTra.Portable.ViewModel
{ 
    public class AboutVM : INotifyPropertyChanged
    {
        private Token token;
        public Token dataToken
        {
            get { return token; }
            set
            {
                token = value;
                OnPropertyChanged("dataToken");
            }
        }
        private string profile;

        public string Profile
        {
            get{return profile;}
            set
            {
                profile = value;
                OnPropertyChanged("Profile");
            }
        }
        private string acount;

        public string Acount
        {
            get{return acount;}
            set
            {
                acount = value;
                OnPropertyChanged("Acount");
            }
        }

        private int documentsAvailable;

        public int DocumentsAvailable
        {
            get{return documentsAvailable;}
            set
            {
                documentsAvailable = value;
                OnPropertyChanged("DocumentsAvailable");
            }
        }

        public AboutVM()
        {
            // acc.Email is read straight away, so the stored "Cuenta" JSON must deserialize to a
            // non-null object.
            token = JsonConvert.DeserializeObject<Token>(CrossSecureStorage.Current.GetValue("Alltoken"));
            Cuenta acc = JsonConvert.DeserializeObject<Cuenta>(CrossSecureStorage.Current.GetValue("Cuenta"));
            acount = acc.Email;
            var Counts = CrossSecureStorage.Current.GetValue("CountDocument");
            // The stored count is wrapped in a Reply<int>, and only its Obj is kept.
            var count = JsonConvert.DeserializeObject<Models.Reply<int>>(Counts);
            documentsAvailable = count.Obj;
            // This runs after token is assigned because GetTypeUser reads dataToken; a null token
            // would throw here.
            GetTypeUser();
        }

        /// <summary>
        /// Each code is tested separately, and the literals differ, so at most one branch sets
        /// Profile: uTipo "op" gives "Operador". A code outside the five leaves Profile null, since
        /// nothing else assigns it.
        /// </summary>
        private void GetTypeUser()
        {
            if (dataToken.uTipo == "sa")
            {
                Profile = "Super administrador";
            }
            if (dataToken.uTipo == "ad")
            {
                Profile = "Administrador";
            }
            if (dataToken.uTipo == "op")
            {
                Profile = "Operador";
            }
            if (dataToken.uTipo == "ct")
            {
                Profile = "Consulta";
            }
            if (dataToken.uTipo == "rp")
            {
                Profile = "Recepcionista";
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            // During the constructor nothing can have subscribed yet, so the Profile assignment
            // inside GetTypeUser raises nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
