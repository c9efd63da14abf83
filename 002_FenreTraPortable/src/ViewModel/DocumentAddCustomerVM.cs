/*
 * Loads one page of active customers for the picker and, when one is chosen, writes it and labels
 * derived from it into secure storage before popping back to the previous page. GetCustomersPaging
 * and selectCustomer share nothing but storage: the company id and token are read on each load,
 * and every key for the chosen customer is written before the pop. Customers and Records raise
 * change notifications, so a bound list and counter follow each page.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Pages the active customers for a document and hands the chosen one to the document editor
    /// through "datosCliente" and its companion keys.
    /// </summary>
    public class DocumentAddCustomerVM : INotifyPropertyChanged
    {
        private ObservableCollection<Cliente> customers = new ObservableCollection<Cliente>();
        public ObservableCollection<Cliente> Customers
        {
            get { return customers; }
            set
            {
                customers = value;
                OnPropertyChanged("Customers");
            }
        }

        private Cliente dataGridSelectedCustomer;
        public Cliente DataGridSelectedCustomer
        {
            get { return dataGridSelectedCustomer; }
            set
            {
                dataGridSelectedCustomer = value;
                OnPropertyChanged("DataGridSelectedCustomer");
            }
        }

        private decimal records = 0;
        public decimal Records
        {
            get { return records; }
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }

        /// <summary>
        /// cantidad and indice go to the service unchanged along with the search text, defaulting
        /// to 5 and 0; a missing or non-numeric "ciaFCL" makes long.Parse throw into the catch.
        /// </summary>
        public async Task<ObservableCollection<Cliente>> GetCustomersPaging(string busqueda, int cantidad = 5, int indice = 0)
        {
            try
            {
                Cliente customerSL = new Cliente
                {
                    Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                // Only active customers (estado 1) can be put on a document.
                var res = await customerSL.GetCustomersPaging(busqueda, cantidad, indice, 1);
                // The collection is replaced rather than appended to, so a single Customers
                // notification covers the new page; Records takes the total the service reports,
                // not the size of this page.
                Customers = new ObservableCollection<Cliente>(res.Obj);
                Records = res.Total;
                return Customers;
            }
            catch (Exception)
            {
                // On any failure the bound list is emptied while Records keeps its previous value.
                return Customers = new ObservableCollection<Cliente>();
            }
        }

        /// <summary>
        /// Being async void, the caller cannot await it, so every failure becomes an alert here and
        /// the page stays open.
        /// </summary>
        public async void selectCustomer(Cliente customer)
        {
            try
            {
                string name = customer.nombre;
                // Stored as "0" when missing, as the editor does, so the save can parse it.
                customer.exoneracion_porcentaje_compra = customer.exoneracion_porcentaje_compra ?? "0";
                string percent = customer.exoneracion_porcentaje_compra;
                // A percent of null, empty, "0" or "0.0" counts as no exoneration: the name gets
                // no label and the exoneration key is stored empty.
                bool exonerated = !string.IsNullOrEmpty(percent) && percent != "0" && percent != "0.0";
                // Same label as the editor builds for a loaded document: "Name (13%)".
                CrossSecureStorage.Current.SetValue("clienteNombre", exonerated ? name + " (" + percent.Replace(".00", "").Replace(".0", "") + "%)" : name);
                CrossSecureStorage.Current.SetValue("datosCliente", JsonConvert.SerializeObject(customer));
                // A discount of zero or less is stored as an empty string, not "0".
                CrossSecureStorage.Current.SetValue("clienteDescuento", customer.descuento > 0 ? customer.descuento.ToString() : "");
                // Example: document number A-1 with percent 13 gives "A-1 (13%)"; a label with
                // ".00" trimmed is only built for clienteNombre.
                CrossSecureStorage.Current.SetValue("clienteExoneracion", exonerated ? customer.exoneracion_numero_documento + " (" + percent + "%)" : "");
                // The key is deleted rather than blanked when there is no price list, so
                // DocumentAddProductVM sees it as empty and keeps the products' own prices.
                if (customer.precio_id.HasValue)
                {
                    CrossSecureStorage.Current.SetValue("precio_id", customer.precio_id.ToString());
                }
                else
                {
                    CrossSecureStorage.Current.DeleteKey("precio_id");
                }
                // Pops only after every key above has been written, so the previous page reads the
                // new customer when it returns.
                await Application.Current.MainPage.Navigation.PopAsync();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
