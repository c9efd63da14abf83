/*
 * Edits one line of the document being built: a constructor fills the form from a stored product
 * (new line) or from a stored line and its index (edit), reads the currency, exchange rate and
 * flags from secure storage, then loads the tax list and, where stock matters, the stock in the
 * selected warehouse. Saving runs BuildLine, which validates the form, converts the price to
 * colones and works out discount, tax, exoneration and returned VAT. Short stock hands the line to
 * a confirmation dialog; otherwise Store folds it into the running totals and Back returns to the
 * document. The CABYS and exoneration pages reply through storage keys that the refresh command
 * picks up and deletes, and Start must run before any price is converted because it sets the rate
 * and currency.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// One line of the document being edited: a new one from the product chosen ("datosProducto")
    /// or an existing one by its index. Saving computes the line, updates the stored line list
    /// ("listaProductosDocumento") and the stored totals, and goes back to the document, which
    /// reads them on refresh. Amounts are kept in colones and shown in the document's currency.
    /// </summary>
    public class DetalleProductoVM : INotifyPropertyChanged
    {
        #region Attributes
        /// <summary>
        /// The product or line the form started from; BuildLine copies it, so fields not on the
        /// form (ids, code, service flag) carry into the saved line.
        /// </summary>
        Producto product;
        /// <summary>
        /// Stays -1 for a new line; EditDetailLine and DeleteLine use it as the position in the
        /// stored line list.
        /// </summary>
        int index = -1;
        /// <summary>
        /// The exoneration for this line, taken from an edited line or from the exoneration page's
        /// reply; when null, SetExoneration may fall back to the customer's.
        /// </summary>
        Producto exoneration;
        /// <summary>
        /// Colones per dollar from "tipoCambio"; with no stored rate it stays 1, so every
        /// conversion leaves amounts unchanged.
        /// </summary>
        decimal typeChange = 1;
        /// <summary>
        /// True when the document is in dollars: colon prices are divided by typeChange for display
        /// and multiplied back when saving.
        /// </summary>
        bool isUSD;
        #endregion

        #region Properties
        bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public string codeProduct { get; set; }

        string NameProduct;
        public string nameProduct
        {
            get => NameProduct;
            set
            {
                NameProduct = value;
                OnPropertyChanged("nameProduct");
            }
        }

        string DescriptionProduct;
        public string descriptionProduct
        {
            get => DescriptionProduct;
            set
            {
                DescriptionProduct = value;
                OnPropertyChanged("descriptionProduct");
            }
        }

        string codeCabys;
        public string CodeCabys
        {
            get => codeCabys;
            set
            {
                codeCabys = value;
                OnPropertyChanged("CodeCabys");
            }
        }

        string DiscountPorcent;
        public string discountPorcent
        {
            get => DiscountPorcent;
            set
            {
                DiscountPorcent = value;
                OnPropertyChanged("discountPorcent");
            }
        }

        string PriceProductShow;
        public string priceProductShow
        {
            get => PriceProductShow;
            set
            {
                PriceProductShow = value;
                OnPropertyChanged("priceProductShow");
            }
        }

        string quantityProduct;
        public string QuantityProduct
        {
            get => quantityProduct;
            set
            {
                quantityProduct = value;
                OnPropertyChanged("QuantityProduct");
            }
        }

        string ExonerationProduct;
        public string exonerationProduct
        {
            get => ExonerationProduct;
            set
            {
                ExonerationProduct = value;
                OnPropertyChanged("exonerationProduct");
            }
        }

        ObservableCollection<Impuestos> taxes;
        public ObservableCollection<Impuestos> Taxes
        {
            get => taxes;
            set
            {
                taxes = value;
                OnPropertyChanged("Taxes");
            }
        }

        Impuestos selectTypeTaxe;
        /// <summary>
        /// Only a taxed line can take an exoneration or have its VAT taken out of the price.
        /// </summary>
        public Impuestos SelectTypeTaxe
        {
            get => selectTypeTaxe;
            set
            {
                selectTypeTaxe = value;
                OnPropertyChanged("SelectTypeTaxe");
                // Recomputed on every tax change; a rate that is missing or does not parse reads
                // as 0 and so disables the exoneration.
                IsEnabledExoneration = value != null && Number(value.monto) > 0;
            }
        }

        bool isEnabledExoneration;
        public bool IsEnabledExoneration
        {
            get => isEnabledExoneration;
            set
            {
                isEnabledExoneration = value;
                OnPropertyChanged("IsEnabledExoneration");
            }
        }

        public bool IsIvai { get; set; }
        public bool IsRegalia { get; set; }

        bool isSwitchedRegalia;
        public bool IsSwitchedRegalia
        {
            get => isSwitchedRegalia;
            set
            {
                isSwitchedRegalia = value;
                OnPropertyChanged("IsSwitchedRegalia");
            }
        }

        public bool AfectaInventarios { get; set; }

        Existencias exitenciasPro;
        public Existencias ExitenciasPro
        {
            get => exitenciasPro;
            set
            {
                exitenciasPro = value;
                OnPropertyChanged("ExitenciasPro");
            }
        }

        public bool IsEdit { get; set; }
        /// <summary>
        /// Bound to the modal confirmation page that SaveLine opens for short stock.
        /// </summary>
        public ConfirmationModel modalConfirmationModel { get; set; }

        public Command refreshCommand { get; set; }
        public Command getCodeCabysCommand { get; set; }
        public Command editExonerationCommand { get; set; }
        public Command addProductCommand { get; set; }
        public Command editProductCommand { get; set; }
        public Command deleteProductCommand { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// A new line from the product stored by DocumentAddProductVM.selectProduct.
        /// </summary>
        public DetalleProductoVM()
        {
            // With nothing stored, "{}" yields an empty product, so the form opens blank instead
            // of failing on null.
            Producto catalog = JsonConvert.DeserializeObject<Producto>(CrossSecureStorage.Current.GetValue("datosProducto") ?? "{}");
            Start(catalog);
            // Catalog prices in dollars are brought to colones first; e.g. 10 USD at a rate of 500
            // gives 5000, shown as 10.00 on a dollar document and 5000.00 on a colon one.
            decimal price = catalog.moneda_id == "USD" ? catalog.precio * typeChange : catalog.precio;
            priceProductShow = decimal.Round(isUSD ? price / typeChange : price, 2).ToString();
            discountPorcent = "0";
            QuantityProduct = "1";
            LoadTaxes(catalog.impuesto_id);
        }

        /// <summary>
        /// The line at index of the document's stored lines.
        /// </summary>
        public DetalleProductoVM(Producto line, int index)
        {
            Start(line);
            this.index = index;
            IsEdit = true;
            // A gift line has a price of 0, so its original price is what goes back into the form.
            priceProductShow = decimal.Round(isUSD ? (line.regalia ? line.precioOriginal : line.precio) / typeChange : (line.regalia ? line.precioOriginal : line.precio), 2).ToString();
            discountPorcent = line.descuentoPorcentaje.ToString();
            QuantityProduct = line.cantidad.ToString();
            IsSwitchedRegalia = line.regalia;
            // Only a line saved with an exoneration keeps it as its own; otherwise SaveLine may
            // apply the customer's.
            if (!string.IsNullOrEmpty(line.exoneracion_selecionada))
            {
                exoneration = line;
                exonerationProduct = line.exoneracion_numero_documento;
            }
            LoadTaxes(line.impuesto_id);
        }

        /// <summary>
        /// Shared by both constructors; it has to run before any price is shown, because it sets
        /// isUSD and typeChange.
        /// </summary>
        void Start(Producto source)
        {
            product = source;
            codeProduct = source.codigo;
            nameProduct = source.nombre;
            descriptionProduct = source.descripcion;
            CodeCabys = source.segundo_codigo;
            IsIvai = CrossSecureStorage.Current.GetValue("IsIvai") == "True";
            IsRegalia = CrossSecureStorage.Current.GetValue("IsRegalia") == "True";
            isUSD = CrossSecureStorage.Current.GetValue("selectedCoin") == "USD";
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("tipoCambio")))
            {
                typeChange = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("tipoCambio"));
            }
            // Clears replies from earlier visits, so a refresh does not apply an old CABYS code or
            // exoneration to this line.
            CrossSecureStorage.Current.DeleteKey("Codecabys");
            CrossSecureStorage.Current.DeleteKey("datosExoneracion");
            refreshCommand = new Command(ExecuteRefreshCommand);
            getCodeCabysCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new CodeCabysPage()));
            editExonerationCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushAsync(new ExonerationPage(CodeCabys)));
            // Adding and editing share SaveLine, which chooses between them through IsEdit.
            addProductCommand = new Command(SaveLine);
            editProductCommand = new Command(SaveLine);
            deleteProductCommand = new Command(DeleteLine);
            // A service has no stock to check.
            AfectaInventarios = CrossSecureStorage.Current.GetValue("AfectaInventarios") == "True" && !source.esServicio;
            // GetExistencias is not awaited, so ExitenciasPro can still be null at save time, and
            // SaveLine then treats the stock as short.
            if (AfectaInventarios)
            {
                GetExistencias();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Not awaited by the constructors; a failure only shows an alert. A line whose tax id is
        /// not in the list gets no selected tax, so it can take no exoneration and cannot be saved.
        /// </summary>
        async void LoadTaxes(string impuesto_id)
        {
            try
            {
                Impuestos taxesSL = new Impuestos
                {
                    Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                Taxes = new ObservableCollection<Impuestos>(await taxesSL.GetTaxes());
                // Matched by tax id; FirstOrDefault gives null when nothing matches.
                SelectTypeTaxe = Taxes.FirstOrDefault(t => t.impuesto_id == impuesto_id);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorLoadingData, Languages.Accept);
            }
        }

        async void GetExistencias()
        {
            try
            {
                var inventories = new ConfiguracionInventarios
                {
                    Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL")),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                string code = product.codigo;
                // A saved document's lines come without their code: the catalogue gives it by the product's id.
                if (string.IsNullOrEmpty(code))
                {
                    var catalogue = new Producto { Cia_id = inventories.Cia_id, Token = inventories.Token };
                    // If the catalogue has no product with this id, code stays null and the stock
                    // query runs with it.
                    code = (await catalogue.GetProducts()).FirstOrDefault(p => p.producto_id == product.producto_id)?.codigo;
                }
                // Stock is looked up in the warehouse stored under "bodegaIdSelected".
                var res = await inventories.GetExistencias(code, long.Parse(CrossSecureStorage.Current.GetValue("bodegaIdSelected")));
                ExitenciasPro = res.Obj;
            }
            catch (Exception e)
            {
                // Failures are only logged, so ExitenciasPro keeps its earlier value and a null
                // value leads to the stock confirmation on save.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Picks up what the CABYS search and the exoneration page left in storage.
        /// </summary>
        void ExecuteRefreshCommand()
        {
            // Each reply is deleted once read, so it is applied once even when the page refreshes
            // again.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("Codecabys")))
            {
                CodeCabys = JsonConvert.DeserializeObject<TypeCodecabys>(CrossSecureStorage.Current.GetValue("Codecabys")).codigo;
                CrossSecureStorage.Current.DeleteKey("Codecabys");
            }
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosExoneracion")))
            {
                exoneration = JsonConvert.DeserializeObject<Producto>(CrossSecureStorage.Current.GetValue("datosExoneracion"));
                exonerationProduct = exoneration.exoneracion_numero_documento;
                CrossSecureStorage.Current.DeleteKey("datosExoneracion");
            }
            IsRefreshing = false;
        }

        /// <summary>
        /// Takes the IVA out of a price that includes it: 1130 at 13% gives 1000.
        /// </summary>
        public async void getIvaAsync()
        {
            // A price that does not parse, or no selected tax, stops here with an alert and leaves
            // the price unchanged.
            if (SelectTypeTaxe == null || !decimal.TryParse(Normal(priceProductShow), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal price))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPrice, Languages.Accept);
                return;
            }
            // The result is rounded to 2 decimals in the currency the price is shown in; a tax
            // rate that does not parse counts as 0 and leaves the price unchanged.
            priceProductShow = decimal.Round(price / (1 + Number(SelectTypeTaxe.monto) / 100), 2).ToString();
            // Set on the source product so that BuildLine's copy carries the flag into the saved
            // line.
            product.ivai = true;
        }

        async void SaveLine()
        {
            // Null means BuildLine has already shown the first validation error.
            Producto line = BuildLine();
            if (line == null)
            {
                return;
            }
            // Short stock only asks; the page adds or edits the line once the dialog is confirmed.
            if (AfectaInventarios && (ExitenciasPro == null || !ExitenciasPro.mostrar || ExitenciasPro.existencias1 < line.cantidad))
            {
                // Stored so the confirmation can save this same line; the dialog opens when stock
                // is unknown, not shown, or below the quantity, e.g. 3 in stock against a quantity
                // of 5.
                CrossSecureStorage.Current.SetValue("ProductoLineaDetalle", JsonConvert.SerializeObject(line));
                modalConfirmationModel = new ConfirmationModel
                {
                    Title = Languages.MessageConfirmation,
                    Message = Languages.ConfirmationMessageInsufficientStock,
                    AcceptButtonText = Languages.Yes,
                    CancelButtonText = Languages.No
                };
                // Returns without saving, so nothing is stored unless the confirmation goes ahead.
                await Application.Current.MainPage.Navigation.PushModalAsync(new ModalConfirmationPage { BindingContext = modalConfirmationModel });
                return;
            }
            if (IsEdit)
            {
                EditDetailLine(line);
            }
            else
            {
                AddDetailLine(line);
            }
        }

        /// <summary>
        /// The line from the form, or null after telling what is wrong.
        /// </summary>
        Producto BuildLine()
        {
            // The checks run in order and the first failure is the one reported.
            string error = null;
            // The quantity must be a whole number: "2.5" fails here and "0" at the next check.
            if (!long.TryParse(QuantityProduct, out long quantity))
            {
                error = Languages.ErrorCount;
            }
            else if (quantity <= 0)
            {
                error = Languages.ErrorCountNegative;
            }
            else if (!decimal.TryParse(Normal(priceProductShow), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal _))
            {
                error = Languages.ErrorPrice;
            }
            else if (!decimal.TryParse(Normal(discountPorcent), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal percent) || percent > 100)
            {
                error = Languages.ErrorDiscount;
            }
            else if (percent < 0)
            {
                error = Languages.ErrorDiscountNegative;
            }
            else if (SelectTypeTaxe == null)
            {
                error = Languages.ErrorSelectImpuesto;
            }
            if (error != null)
            {
                // The alert is not awaited; null is returned at once.
                Application.Current.MainPage.DisplayAlert(Languages.Error, error, Languages.Accept);
                return null;
            }

            // The JSON round trip makes an independent copy, so the form's source product is not
            // changed by the fields set below.
            Producto line = JsonConvert.DeserializeObject<Producto>(JsonConvert.SerializeObject(product));
            decimal shown = Number(priceProductShow);
            // Back to colones: 10 shown on a dollar document at 500 becomes 5000.
            decimal price = isUSD ? shown * typeChange : shown;
            line.nombre = nameProduct;
            line.descripcion = descriptionProduct;
            line.segundo_codigo = CodeCabys;
            line.cantidad = quantity;
            line.regalia = IsSwitchedRegalia;
            line.precioOriginal = price;
            // A gift charges nothing: price and shown price become 0, while precioOriginal and
            // regaliaPrecio keep the value.
            line.precio = line.regalia ? 0 : price;
            line.precioShow = line.regalia ? 0 : shown;
            line.regaliaPrecio = line.regalia ? price : 0;
            line.descuentoPorcentaje = Number(discountPorcent);
            // E.g. 2 units at 1000 with 10% give a discount of 200 and a total of 2000; a gift's
            // price of 0 makes both 0.
            line.descuento = line.cantidad * line.precio * line.descuentoPorcentaje / 100;
            line.total = line.cantidad * line.precio;
            // The total converted to the document's currency for display, as the price above is.
            line.totalShow = isUSD ? line.total / typeChange : line.total;
            line.impuesto_id = SelectTypeTaxe.impuesto_id;
            line.codigoImpuesto = SelectTypeTaxe.Codigo;
            line.impuestoTipo_id = SelectTypeTaxe.impuestoTipo_id;
            line.montoImpuesto = SelectTypeTaxe.monto;
            SetExoneration(line);

            // Same arithmetic as the editor's recalculation (CrearFacturaVM.ChangeIvadevuelto).
            decimal rate = Number(line.montoImpuesto) / 100;
            // A customer exoneration uses its purchase percentage and a line's own uses
            // porcentajeExoneracion; when both are null, Number gives 0 and nothing is exonerated.
            decimal percentExoneration = Number(line.exoneracion_selecionada == "Cliente" ? line.exoneracion_porcentaje_compra : line.porcentajeExoneracion) / 100;
            // A gift's discount is 0, so its tax base takes the discount from the original price
            // instead: 1 unit at 1000 with 10% gives 100, so the base is 900.
            decimal discountBase = line.regalia ? line.cantidad * line.precioOriginal * line.descuentoPorcentaje / 100 : line.descuento;
            decimal taxBase = line.cantidad * line.precioOriginal - discountBase;
            // E.g. a base of 1800 (2 × 1000 − 200) at 13% gives 234; a 50% exoneration makes 117
            // exonerated and 117 charged.
            line.monto_exonerado = taxBase * rate * percentExoneration;
            line.lineaimpuesto = taxBase * rate - line.monto_exonerado;
            line.lineadescuento = line.descuento;
            line.lineaSubTotal = line.total;
            // Without a stored payment method, "{}" gives one with no name, so no VAT is returned.
            FormaDePago payment = JsonConvert.DeserializeObject<FormaDePago>(CrossSecureStorage.Current.GetValue("tipoPago") ?? "{}");
            // VAT is returned only for a payment named "Tarjeta" and a tax rate stored as the
            // exact text "4.0"; the whole line tax is returned.
            line.lineaivadevuelto = payment?.nombre == "Tarjeta" && line.montoImpuesto == "4.0" ? line.lineaimpuesto : 0;
            return line;
        }

        /// <summary>
        /// The line's own exoneration when one was recorded; otherwise the customer's, on an IVA line.
        /// </summary>
        void SetExoneration(Producto line)
        {
            // The line's own exoneration always comes first.
            Producto source = exoneration;
            // The customer's exoneration is only considered when the selected tax has a rate above
            // 0 and a customer is stored.
            if (source == null && IsEnabledExoneration && !string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosCliente")))
            {
                Cliente customer = JsonConvert.DeserializeObject<Cliente>(CrossSecureStorage.Current.GetValue("datosCliente"));
                // It needs both a document number and a purchase percentage above 0.
                if (!string.IsNullOrEmpty(customer.exoneracion_numero_documento) && Number(customer.exoneracion_porcentaje_compra) > 0)
                {
                    source = new Producto
                    {
                        exoneracion_selecionada = "Cliente",
                        exoneracion_tipo_documento = customer.exoneracion_tipo_documento,
                        exoneracion_numero_documento = customer.exoneracion_numero_documento,
                        exoneracion_nombre_institucion = customer.exoneracion_nombre_institucion,
                        exoneracion_nombre_institucion_codigo = customer.exoneracion_nombre_institucion_codigo,
                        exoneracion_fecha_emision = customer.exoneracion_fecha_emision,
                        exoneracion_porcentaje_compra = customer.exoneracion_porcentaje_compra
                    };
                }
            }
            // Clears the fields the tax arithmetic reads, so a line copied from an exonerated one
            // is not exonerated without a source.
            if (source == null || source.exoneracion_selecionada == null)
            {
                line.exoneracion_selecionada = null;
                line.porcentajeExoneracion = null;
                line.exoneracion_porcentaje_compra = null;
                return;
            }
            line.exoneracion_selecionada = source.exoneracion_selecionada;
            line.exoneracion_tipo_documento = source.exoneracion_tipo_documento;
            line.exoneracion_numero_documento = source.exoneracion_numero_documento;
            line.exoneracion_nombre_institucion = source.exoneracion_nombre_institucion;
            line.exoneracion_nombre_institucion_codigo = source.exoneracion_nombre_institucion_codigo;
            line.exoneracion_fecha_emision = source.exoneracion_fecha_emision;
            line.exoneracion_porcentaje_compra = source.exoneracion_porcentaje_compra;
            line.porcentajeExoneracion = source.porcentajeExoneracion;
            line.exoneracion_articulo = source.exoneracion_articulo;
            line.exoneracion_inciso = source.exoneracion_inciso;
        }

        /// <summary>
        /// Appends the line and leaves both this page and the product list behind.
        /// </summary>
        public void AddDetailLine(Producto line)
        {
            List<Producto> lines = StoredLines();
            lines.Add(line);
            Store(lines, null, line);
            Back(2);
        }

        public void EditDetailLine(Producto line)
        {
            List<Producto> lines = StoredLines();
            // The replaced line is kept so Store can take its amounts off the totals.
            Producto old = lines[index];
            lines[index] = line;
            Store(lines, old, line);
            Back(1);
        }

        async void DeleteLine()
        {
            bool answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.EliminateProduct + " " + product.nombre + "?", Languages.Yes, Languages.No);
            if (!answer)
            {
                return;
            }
            List<Producto> lines = StoredLines();
            Producto old = lines[index];
            lines.RemoveAt(index);
            // With no new line, Store only subtracts the removed line's amounts.
            Store(lines, old, null);
            Back(1);
        }

        List<Producto> StoredLines()
        {
            string json = CrossSecureStorage.Current.GetValue("listaProductosDocumento");
            // A missing key means no lines yet.
            return string.IsNullOrEmpty(json) ? new List<Producto>() : JsonConvert.DeserializeObject<List<Producto>>(json);
        }

        /// <summary>
        /// Takes the old line's share off the stored totals, adds the new line's, and stores the
        /// lines with the document total: subtotal - discount + tax - VAT returned. With no line
        /// left the list's key goes, as the documents' save checks expect.
        /// </summary>
        void Store(List<Producto> lines, Producto old, Producto line)
        {
            // Each total is adjusted by difference rather than summed again: a stored subtotal of
            // 5000 with an old line of 2000 and a new one of 3000 gives 6000. Missing keys read as
            // 0.
            decimal discount = Stored("descuentoTotal") - (old?.lineadescuento ?? 0) + (line?.lineadescuento ?? 0);
            decimal subTotal = Stored("subTotal") - (old?.lineaSubTotal ?? 0) + (line?.lineaSubTotal ?? 0);
            decimal tax = Stored("impuestoTotal") - (old?.lineaimpuesto ?? 0) + (line?.lineaimpuesto ?? 0);
            decimal taxEspecial = Stored("impuestoTotalEspecial") - (old?.lineaimpuestoEspecial ?? 0) + (line?.lineaimpuestoEspecial ?? 0);
            decimal ivaDevuelto = Stored("ivaDevuelto") - (old?.lineaivadevuelto ?? 0) + (line?.lineaivadevuelto ?? 0);
            // E.g. subtotal 6000, discount 300, tax 741 and returned VAT 0 give 6441; the special
            // tax is stored but not added.
            decimal total = subTotal - discount + tax - ivaDevuelto;
            if (line != null)
            {
                // Set before the list is serialized, so it is stored with the line; returned VAT
                // is not taken off here.
                line.lineaTotal = line.lineaSubTotal - line.lineadescuento + line.lineaimpuesto;
            }
            CrossSecureStorage.Current.SetValue("descuentoTotal", discount.ToString());
            CrossSecureStorage.Current.SetValue("subTotal", subTotal.ToString());
            CrossSecureStorage.Current.SetValue("impuestoTotal", tax.ToString());
            CrossSecureStorage.Current.SetValue("impuestoTotalEspecial", taxEspecial.ToString());
            CrossSecureStorage.Current.SetValue("ivaDevuelto", ivaDevuelto.ToString());
            CrossSecureStorage.Current.SetValue("totalDocumento", total.ToString());
            if (lines.Count == 0)
            {
                CrossSecureStorage.Current.DeleteKey("listaProductosDocumento");
            }
            else
            {
                CrossSecureStorage.Current.SetValue("listaProductosDocumento", JsonConvert.SerializeObject(lines));
            }
            // Row height for the line list: 135 for the first line plus 45 for each further line,
            // so 3 lines give 225 and an empty list 135.
            CrossSecureStorage.Current.SetValue("SizeRowProduct", (135 + Math.Max(lines.Count - 1, 0) * 45).ToString());
        }

        static decimal Stored(string key)
        {
            string value = CrossSecureStorage.Current.GetValue(key);
            // An empty or missing key counts as 0.
            return string.IsNullOrEmpty(value) ? 0 : Convert.ToDecimal(value);
        }

        /// <summary>
        /// Goes back to the document: from a new line past the product list too.
        /// </summary>
        async void Back(int pages)
        {
            INavigation navigation = Application.Current.MainPage.Navigation;
            if (pages == 2)
            {
                // The page just below this one is the product list; removing it first means the
                // single pop lands on the document.
                navigation.RemovePage(navigation.NavigationStack[navigation.NavigationStack.Count - 2]);
            }
            await navigation.PopAsync();
        }

        /// <summary>
        /// Typed or stored number text read with either decimal mark: "12,5" and "12.5" are 12.5.
        /// </summary>
        static string Normal(string text) => (text ?? "").Trim().Replace(",", ".");

        /// <summary>
        /// Text that is null or does not parse counts as 0; "13,0" reads as 13.
        /// </summary>
        static decimal Number(string text) => decimal.TryParse(Normal(text), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value) ? value : 0;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
