/*
 * Loads one page of products from the API for a list view and keeps the result in two bound
 * properties. GetProductos fills Productos with that page and Registros with the total the server
 * reports. It needs the company id and token that a completed sign-in stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;

using Plugin.SecureStorage;
using Newtonsoft.Json;

using FenreTra.Portable.Models;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;

namespace FenreTra.Portable.ViewModel
{
    public class MantenimientoProductosList : INotifyPropertyChanged
    {
        private ObservableCollection<Producto> productos = null;
        public ObservableCollection<Producto> Productos
        {
            get { return productos; }
            set 
            { 
                productos = value;
                OnPropertyChanged("Productos");
            }
        }

        /// <summary>
        /// The total count from the reply, not the size of the current page. With 5 per page and a
        /// total of 12, Productos holds at most 5 items while Registros is 12.
        /// </summary>
        private decimal registros = 0;
        public decimal Registros
        {
            get { return registros; }
            set
            {
                registros = value;
                OnPropertyChanged("Registros");
            }
        }

        public MantenimientoProductosList()
        {
        }

        /// <summary>
        /// Loads one page of products: cantidad items at indice, filtered by busqueda, with estado
        /// passed through unchanged. It uses the company and token stored under ciaFCL and tokenFCL
        /// at sign-in.
        /// </summary>
        public async Task<ObservableCollection<Producto>> GetProductos(string busqueda, int cantidad = 5, int indice = 0, int estado = 100)
        {
            Producto productosSL = new Producto();
            // long.Parse throws unless ciaFCL holds a number, so this method must run after a
            // sign-in has written it.
            productosSL.Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
            productosSL.Token = CrossSecureStorage.Current.GetValue("tokenFCL", null);
            Reply<List<Producto>> res = await productosSL.GetProductsPaging(busqueda, cantidad, indice, estado);
            // The page is copied into a new collection, and setting Productos raises its change.
            Productos = new ObservableCollection<Producto>(res.Obj);
            Registros = res.Total;

            // Returns the same collection as Productos, so callers and bindings share one
            // instance.
            return Productos;
        }

        #region Eventos PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
