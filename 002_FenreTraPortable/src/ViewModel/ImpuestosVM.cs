using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// ViewModel de los Impuestos de un producto
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class ImpuestosVM : System.ComponentModel.INotifyPropertyChanged
    {
        //datos del producto seleccionado
        Models.Impuestos parameterProduct;

        //datos que se selecciona de Picker del Impuesto
        public Models.Impuestos selectTaxes;

        //Define si la lista está visible
        bool isVisible;

        // altura que debe tener el ListView
        int height;

        /// <summary>
        /// Gets or sets the Cia_id.
        /// </summary>
        /// <value>
        /// The Cia_id .
        /// </value>
        public string Cia_id { get; set; }

        /// <summary>
        /// Gets or sets the Product_id.
        /// </summary>
        /// <value>
        /// The Product_id .
        /// </value>
        public string Product_id { get; set; }


        /// <summary>
        /// Gets or sets the parametros de un producto.
        /// </summary>
        /// <value>
        /// Sets the valuel of data parametros de un producto.
        /// </value>
        public Models.Impuestos DataProduct
        {
            get
            {
                return this.parameterProduct;
            }

            set
            {
                this.parameterProduct = value;
                OnPropertyChanged("DataProduct");
            }
        }

        //Inicializa la lista de impuestos del producto
        ObservableCollection<Models.Impuestos> taxesProduct = null;

        /// <summary>
        /// Gets or sets los impuestos del producto.
        /// </summary>
        /// <value>
        /// Sets the value of the value selected imageuestos del producto.
        /// </value>
        public ObservableCollection<Models.Impuestos> ListTaxesProduct
        {
            get
            {
                return this.taxesProduct;
            }

            set
            {
                this.taxesProduct = value;
                OnPropertyChanged("ListTaxesProduct");
            }
        }

        //Inicializa la lista de impuestos del Picker del Impuesto
        ObservableCollection<Models.Impuestos> taxes = null;
        /// <summary>
        /// Gets or sets la lista de Impuestos del Picker del impuesto.
        /// </summary>
        /// <value>
        /// Sets the value al Picker del impuesto.
        /// </value>
        public ObservableCollection<Models.Impuestos> ListTaxes
        {
            get
            {
                return this.taxes;
            }

            set
            {
                this.taxes = value;
                OnPropertyChanged("ListTaxes");
            }
        }

        /// <summary>
        /// Gets or sets the Impuestos.
        /// </summary>
        /// <value>
        /// Sets the Impuesto.
        /// </value>
        public Models.Impuestos SelectTaxes
        {
            get
            {
                return this.selectTaxes;
            }

            set
            {
                this.selectTaxes = value;
                OnPropertyChanged("SelectTaxes");
            }
        }

        /// <summary>
        /// Gets or sets la Visibilidad del label.
        /// </summary>
        /// <value>
        /// Sets the value la visibilidad del label.
        /// </value>
        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                this.isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Gets or sets el titulo.
        /// </summary>
        /// <value>
        /// Sets the value el titulo.
        /// </value>
        private string title { get; set; }
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets o sets la altura que debe tener el ListView
        /// </summary>
        public int Height
        {
            get
            {
                return this.height;
            }

            set
            {
                this.height = value;
                OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Inicializa és la primera sección de lo que llega en el constructor 
        /// </summary>
        /// <param name="cProduct">The c product.</param>
        public ImpuestosVM(Models.Producto cProduct)
        {
            // This is written to the field, so no IsVisible change is raised; the same holds for
            // title below.
            isVisible = false;
         
            this.Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL", null);
            this.Product_id = cProduct.producto_id.ToString();

            this.title = Languages.ProductTaxes + cProduct.nombre;

            //Carga la lista de impuestos del Picker
            this.ListTaxes = new ObservableCollection<Models.Impuestos>
                        (JsonConvert.DeserializeObject<List<Models.Impuestos>>(CrossSecureStorage.Current.GetValue("listTaxes", null)));
            // SelectTaxes is null if no entry has Codigo "10"; ValidateData then throws inside
            // SaveListTaxesProduct and the generic error alert is shown.
            this.SelectTaxes = ListTaxes.FirstOrDefault(t => t.Codigo == "10");
            // This is async void, so the constructor returns before the product's taxes arrive,
            // and ListTaxesProduct stays null until then.
            GetTaxesProduct();

        }

        /// <summary>
        /// Obtiene los Impuestos del producto
        /// </summary>
        async void GetTaxesProduct()
        {
            try
            {

                Models.Producto productosSL = new Models.Producto();
                productosSL.Cia_id = long.Parse(this.Cia_id);
                productosSL.Token =
                            CrossSecureStorage.Current.GetValue("tokenFCL", null);
                var numberTaxe = await productosSL.GetTaxesProduct(Product_id);
                List<Models.Impuestos> numberTaxes = numberTaxe;
                //busco su nombre
                List<Models.Impuestos> ListPicker = new List<Models.Impuestos>();
                // This keeps the picker's own objects and their order, not the server's: picker
                // [A, B, C] with server [C, A] gives [A, C]. An id returned twice adds its entry
                // twice.
                ListTaxes.All(t => {
                    numberTaxes.All(n => {
                        if (t.impuesto_id == n.impuesto_id)
                        {
                            ListPicker.Add(t);
                        }
                        return true;
                    });

                    return true;
                });

                //inicializar IDs en 0
                var buttonId = 0;
                // buttonID equals each item's index in ListTaxesProduct, starting at 0. Since
                // these are the picker objects, the matching picker entries carry the same
                // buttonID.
                ListPicker.All(p => {
                    p.buttonID = buttonId++;
                    return true;
                });

                ListTaxesProduct = new ObservableCollection<Models.Impuestos>(ListPicker);

                if (ListTaxesProduct.Count == 0)
                {
                    IsVisible = false;
                }
                else
                {
                    IsVisible = true;
                    // Each row gets 100, e.g. 3 taxes give a height of 300. Height is not changed
                    // when the list becomes empty.
                    Height = ListTaxesProduct.Count * 100;
                }

            }
            catch (Exception)
            {
                // This hides the list but leaves ListTaxesProduct as it was.
                this.IsVisible = false;
            }
        }

        /// <summary>
        /// Arma la lista de impuestos a guardar
        /// </summary>
        /// <param name="listTaxesProduct">Lista temporal de impuesto</param>
        /// <returns></returns>
        List<object> CreatetoSave(List<Models.Impuestos> listTaxesProduct)
        {
            // Builds the complete set to store, not only the change. The order is fixed: first a
            // ModeloImpuesto with impuesto_Id "0" for the product, then one entry per tax with
            // factorIVA "0". E.g. taxes 3 and 5 give [{product, 0}, {product, 3, "0"}, {product,
            // 5, "0"}].
            List<object> listJson = new List<object>();

            Models.ModeloImpuesto modelImport = new Models.ModeloImpuesto()
            {
                producto_Id = this.Product_id,
                impuesto_Id = 0.ToString(),
            };

            listJson.Add(modelImport);

            foreach (var item in listTaxesProduct)
            {
                Models.ModeloAgregarImpuestos modelTaxesProducts = new Models.ModeloAgregarImpuestos()
                {
                    producto_Id = this.Product_id,
                    impuesto_Id = item.impuesto_id,
                    factorIVA = 0.ToString()
                };
                listJson.Add(modelTaxesProducts);

            }

            return listJson;
        }

        /// <summary>
        /// Guarda los cambios del impuesto
        /// </summary>
        /// <param name="listTaxesProduct"></param>
        public async void SaveListTaxesProduct(List<Models.Impuestos> listTaxesProduct)
        {
            // This method is async void, so an exception not caught here cannot be observed by the
            // caller; every failure ends in the generic error alert.
            try
            {
                // Validation runs before the duplicate test, so with the Codigo "10" entry
                // selected only ErrorSelectImpuesto is shown and nothing is sent.
                var isValid = await ValidateData();
                if (!isValid) return;

                // A tax already on the product is not added again; ErrorTaxeEqual is shown
                // instead.
                var boolean = listTaxesProduct.Any(a => a.impuesto_id == SelectTaxes.impuesto_id);
                if (boolean == false)
                {
                    using (UserDialogs.Instance.Loading(Languages.Save, null, null, true))
                    {
                        var ListJsonNewTaxe2 = CreatetoSave(listTaxesProduct);

                        Models.ModeloAgregarImpuestos ntaxes = new Models.ModeloAgregarImpuestos()
                        {
                            producto_Id = this.Product_id,
                            impuesto_Id = SelectTaxes.impuesto_id,
                            factorIVA = 0.ToString(),
                        };
                        // The new tax goes last, after the existing ones built by CreatetoSave.
                        ListJsonNewTaxe2.Add(ntaxes);

                        // The request body is [Cia_id, [header, taxes...]]: the company id as a
                        // string, then the list built above.
                        List<object> ListJsonNewtaxe = new List<object>();
                        ListJsonNewtaxe.Add(this.Cia_id);
                        ListJsonNewtaxe.Add(ListJsonNewTaxe2);

                        Models.Producto productTaxe = new Models.Producto
                        {
                            Cia_id = long.Parse(this.Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL", null)
                        };

                        var response = await productTaxe.SaveChangesListTaxesProduct<List<object>>(ListJsonNewtaxe);
                        // A reply marked Ok whose Obj is the text "false" still counts as a
                        // failure.
                        if (!response.Ok || response.Obj == "false")
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            return;
                        }

                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseImpuestoProducto, Languages.Accept);
                        // The list is reloaded from the server rather than updated locally. The
                        // call is not awaited, so the loading dialog closes before the reload
                        // finishes.
                        this.GetTaxesProduct();
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.ErrorTaxeEqual, Languages.Accept);
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }

        /// <summary>
        /// Elimina los impuestos del producto.
        /// </summary>
        /// <param name="listTaxesProduct">Lista de impuestos del producto.</param>
        /// <param name="position">posición del impuesto en la lista.</param>
        public async void DeleteToList(List<Models.Impuestos> listTaxesProduct, int position)
        {
            try
            {
                // An out-of-range position throws here and ends in the generic error alert. The
                // prompt joins nombre and monto with no separator.
                var answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.EliminateTaxeProduct + listTaxesProduct[position].nombre + listTaxesProduct[position].monto + "?", Languages.Yes, Languages.No);
                if (!answer) return;

                    using (UserDialogs.Instance.Loading(Languages.Eliminate, null, null, true))
                    {
                        // The item is removed from the caller's list before saving and is not put
                        // back if the save fails.
                        listTaxesProduct.Remove(listTaxesProduct[position]);

                        // The remaining list is sent in full; removing the last tax sends only the
                        // header entry.
                        var ListJsonNewTaxe2 = CreatetoSave(listTaxesProduct);

                        List<object> ListJsonNewTaxe = new List<object>();
                        ListJsonNewTaxe.Add(this.Cia_id);
                        ListJsonNewTaxe.Add(ListJsonNewTaxe2);

                        Models.Producto productTaxe = new Models.Producto
                        {
                            Cia_id = long.Parse(this.Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL", null)
                        };

                        // The same failure rule as in SaveListTaxesProduct applies: Ok with Obj
                        // "false" counts as a failure.
                        var response = await productTaxe.SaveChangesListTaxesProduct<List<object>>(ListJsonNewTaxe);
                        if (!response.Ok || response.Obj == "false")
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                            return;
                        }

                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseImpuestoProducto, Languages.Accept);
                        this.GetTaxesProduct();
                    }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                return;
            }
        }

        /// <summary>
        /// Valida los campos del impuestos del producto.
        /// </summary>
        /// <returns></returns>
        async Task<bool> ValidateData()
        {
            // Codigo "10" is the entry the picker starts on; saving is refused while it is still
            // selected.
            if (SelectTaxes.Codigo == "10")
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectImpuesto, Languages.Accept);
                return false;
            }

            return true;

        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="name">The property name.</param>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }



}
