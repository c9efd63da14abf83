/*
 * Partial view model behind the credit-invoice creation screen, whose methods share state with
 * other pages through CrossSecureStorage keys rather than parameters. A customer page stores
 * "datosCliente", the product page fills "listaProductosDocumento", and getTypeChangeAsync fills
 * typeChange, so these must run before selectInvoice, GetPreviewFormart and selectProducts can
 * proceed. selectProducts writes the currency, payment method and warehouse into storage for
 * DocumentAddProductPage to read. GetPreviewFormart turns the stored customer and product lines
 * plus this view model's totals into a preview request, posts it, and opens the returned PDF.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace FenreTra.Portable.ViewModel
{
    public partial class CrearFacturaVM : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Replaces ListTypeId with a fixed set of four identification types whose ids run "01" to
        /// "04"; SelectTypeId.id from this list is sent as clienteIdentificacionTipo in the
        /// preview.
        /// </summary>
        void GetTypesId()
        {
            ListTypeId = new ObservableCollection<TipoId>
            {
                new TipoId{id="01", name="Cédula Física"  },
                new TipoId{id="02", name="Cédula Jurídica" },
                new TipoId{id="03", name="DIMEX" },
                new TipoId{id="04", name="NITE" }
            };
        }
        /// <summary>
        /// Only navigates; the customer page is expected to leave its choice under "datosCliente",
        /// which selectInvoice and GetPreviewFormart check.
        /// </summary>
        private async void selectCustomers()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new DocumentAddCustomerPage());
        }
        /// <summary>
        /// Guards USD documents on the exchange rate, then seeds storage for the product page and
        /// opens it; any exception is written to the console and no navigation happens.
        /// </summary>
        private async void selectProducts()
        {
            try
            {
                if (SelectedCoin.moneda_id == "USD")
                {
                    // An empty typeChange means getTypeChangeAsync has not produced a rate, so USD
                    // lines cannot be priced and the user is stopped here.
                    if (string.IsNullOrEmpty(typeChange))
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorTypeChange, Languages.Accept);
                        return;
                    }
                    // The rate-of-1 question is asked only when "typeChangeConfirmation" already
                    // holds some value; if the key is empty the check is skipped entirely.
                    if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("typeChangeConfirmation")))
                    {
                        if ((Convert.ToDouble(typeChange)) == 1)
                        {
                            var answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.TypeChangeConfirmation, Languages.Yes, Languages.No);
                            if (!answer)
                            {
                                return;
                            }
                            CrossSecureStorage.Current.SetValue("typeChangeConfirmation", "Yes");
                        }
                    }
                }
                // Clears per-line leftovers (description, quantity, exemption data) and resets the
                // gift and VAT flags so the product page starts a new line, then hands it the
                // payment method as JSON, the returned-VAT flag and the currency id.
                CrossSecureStorage.Current.DeleteKey("descripcion");
                CrossSecureStorage.Current.DeleteKey("cantidad");
                CrossSecureStorage.Current.SetValue("regalia", "false");
                CrossSecureStorage.Current.SetValue("ivai", "false");
                CrossSecureStorage.Current.SetValue("tipoPago", JsonConvert.SerializeObject(SelectedMethodPayment));
                CrossSecureStorage.Current.SetValue("ivaDevuelto", ivaDevuelto.ToString());
                CrossSecureStorage.Current.DeleteKey("datosExoneracion");
                CrossSecureStorage.Current.SetValue("selectedCoin", SelectedCoin.moneda_id);
                // The warehouse id is stored only for inventory-affecting documents, so
                // BodegaSelect is read only in that case.
                if(AfectaInventarios)
                {
                    CrossSecureStorage.Current.SetValue("bodegaIdSelected", BodegaSelect.idBodega.ToString() ?? "");
                }
                await Application.Current.MainPage.Navigation.PushAsync(new DocumentAddProductPage());                
            }
            catch(Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

        }
        /// <summary>
        /// Opens the VAT selection page for credit invoices only when a customer is stored;
        /// otherwise shows the select-customer error and stays put.
        /// </summary>
        private async void selectInvoice()
        {
            try
            {
                Cliente customerData = new Cliente();
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosCliente")))
                {
                    string json = CrossSecureStorage.Current.GetValue("datosCliente");
                    customerData = JsonConvert.DeserializeObject<Cliente>(json);
                    await Application.Current.MainPage.Navigation.PushAsync(new SelectIVAInvoiceOnCreditPage());
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectCustomer, Languages.Accept);
                    return;
                }
            }
            catch(Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }
        /// <summary>
        /// Fetches the USD selling rate for the company and stores it as text in typeChange,
        /// showing a loading dialog that is dismissed when the using block ends; long.Parse
        /// requires Cia_id to be numeric.
        /// </summary>
        public async void getTypeChangeAsync()
        {
            using (UserDialogs.Instance.Loading(Languages.GettingTypeChange))
            {
                Moneda moneda = new Moneda { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                var response = await moneda.GetExchangeRateByDate("USD");

                if (response.Obj != null)
                {
                    // For "es-CR" the dot is swapped for a comma before parsing, e.g. "530.25"
                    // becomes "530,25" and parses as 530.25 under a comma-decimal culture;
                    // ToString then writes it back in the current culture's format.
                    if (CrossSecureStorage.Current.GetValue("Language") == "es-CR")
                    {
                        var numero = Convert.ToDouble(response.Obj.venta.Replace(".", ","));
                        typeChange = numero.ToString();
                    }
                    else
                    {
                        var numero = Convert.ToDouble(response.Obj.venta);
                        typeChange = numero.ToString();
                    }
                    
                }
                else
                {
                    // When the date-based lookup returns no object, the rate falls back to
                    // GetExchangeRateBCCR. A null Obj or a failed call from the fallback is
                    // caught and logged, and typeChange keeps its previous value.
                    try
                    {
                        if (CrossSecureStorage.Current.GetValue("Language") == "es-CR")
                        {
                            var response2 = await moneda.GetExchangeRateBCCR();

                            // Same dot-to-comma conversion as the date-based branch, applied to
                            // the fallback string Obj.
                            var numero = Convert.ToDouble(response2.Obj.Replace(".", ","));
                            typeChange = numero.ToString();
                        }
                        else
                        {
                            var response2 = await moneda.GetExchangeRateBCCR();
                            var numero = Convert.ToDouble(response2.Obj);
                            typeChange = numero.ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        System.Console.WriteLine(e.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Validates that a customer, valid form data and at least one product line exist, each
        /// failure showing its own alert and returning, then builds and posts the preview request
        /// under a loading dialog.
        /// </summary>
        private async void GetPreviewFormart()
        {

            Cliente customerData = new Cliente();
            string json;
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosCliente")))
            {
                json = CrossSecureStorage.Current.GetValue("datosCliente");
                customerData = JsonConvert.DeserializeObject<Cliente>(json);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectCustomer, Languages.Accept);
                return;
            }
            // ValidateData runs after the customer check, so an unselected customer is reported
            // before any field errors.
            var isValid = await ValidateData();
            if (!isValid) return;
            // Resetting listproducts first means a missing "listaProductosDocumento" leaves an
            // empty list behind when the method returns.
            listproducts = new List<Producto>();
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("listaProductosDocumento")))
            {
                string jsonListaProductos = CrossSecureStorage.Current.GetValue("listaProductosDocumento");
                listproducts = JsonConvert.DeserializeObject<List<Producto>>(jsonListaProductos);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDetailLine, Languages.Accept);
                return;
            }



            // Every parse from here on is inside the try, so a non-numeric id, credit-day count or
            // amount ends with the generic preview error alert.
            using (UserDialogs.Instance.Loading(Languages.Generating))
            {
                try
                {
                    double exentoValue = 0.000;
                    List<ModeloDocumentoDetalleFyT> listaDetalles = new List<ModeloDocumentoDetalleFyT>();
                    // Each stored Producto becomes one detail line carrying a one-entry tax list
                    // built from its impuesto_id, tax amount, tax code and exempted amount.
                    foreach (var products in listproducts)
                    {
                        List<ModeloDocumentoImpuesto> listTaxe = new List<ModeloDocumentoImpuesto>();
                        ModeloDocumentoImpuesto taxe = new ModeloDocumentoImpuesto();
                        // long.Parse runs on every line, so impuesto_id must be numeric even when
                        // it is "0" and the tax list is later discarded.
                        taxe.impuesto_id = long.Parse(products.impuesto_id);
                        taxe.monto = Convert.ToSingle(products.lineaimpuesto);
                        taxe.codigo = products.codigoImpuesto;
                        taxe.monto_exonerado = Convert.ToSingle(products.monto_exonerado);
                        listTaxe.Add(taxe);


                        ModeloDocumentoDetalleFyT product = new ModeloDocumentoDetalleFyT();
                        product.producto_id = long.Parse(products.producto_id);
                        product.unidad_id = products.unidad_id;
                        // Lines flagged as regalia are sent with price 0 regardless of their
                        // stored precio.
                        if (products.regalia)
                        {
                            product.precio = (float)0.00;
                        }
                        else
                        {
                            product.precio = Convert.ToSingle(products.precio);
                        }
                        product.cantidad = products.cantidad;
                        product.nombre = products.nombre;
                        // Exemption document fields are copied only when non-empty, leaving the
                        // detail's own defaults otherwise.
                        if (products.exoneracion_tipo_documento != null && products.exoneracion_tipo_documento != "")
                        {
                            product.exoneracion_tipo_documento = products.exoneracion_tipo_documento;
                        }
                        if (products.exoneracion_numero_documento != null && products.exoneracion_numero_documento != "")
                        {
                            product.exoneracion_numero_documento = products.exoneracion_numero_documento;
                        }
                        if (products.exoneracion_nombre_institucion != null && products.exoneracion_nombre_institucion != "")
                        {
                            product.exoneracion_nombre_institucion = products.exoneracion_nombre_institucion;
                        }
                        if (products.exoneracion_fecha_emision != null && products.exoneracion_fecha_emision != "")
                        {
                            product.exoneracion_fecha_emision = products.exoneracion_fecha_emision;
                        }
                        // A null description is sent as an empty string.
                        if (products.descripcion == null)
                        {
                            product.descripcion = "";
                        }
                        else
                        {
                            product.descripcion = products.descripcion;
                        }

                        product.descuento = Convert.ToSingle(products.descuento);
                        product.descuentoDescripcion = "";
                        product.exento = (float)00.00;
                        // Line-level exemption percentage wins when it is set and the exemption
                        // was not chosen as "Cliente"; otherwise the purchase exemption percentage
                        // is used if present, else porcentajeExoneracion keeps its default. The
                        // es-CR dot-to-comma swap matches the exchange-rate parsing.
                        if (products.porcentajeExoneracion != null && products.porcentajeExoneracion != "" && products.exoneracion_selecionada != "Cliente")
                        {
                            if (CrossSecureStorage.Current.GetValue("Language") == "es-CR")
                            {
                                product.porcentajeExoneracion = Convert.ToDecimal(products.porcentajeExoneracion.Replace(".", ","));
                            }
                            else
                            {
                                product.porcentajeExoneracion = Convert.ToDecimal(products.porcentajeExoneracion);
                            }
                            
                        }
                        else
                        {
                            if (products.exoneracion_porcentaje_compra != null && products.exoneracion_porcentaje_compra != "")
                            {
                                if (CrossSecureStorage.Current.GetValue("Language") == "es-CR")
                                {
                                    product.porcentajeExoneracion = Convert.ToDecimal(products.exoneracion_porcentaje_compra.Replace(".", ","));
                                }
                                else
                                {
                                    product.porcentajeExoneracion = Convert.ToDecimal(products.exoneracion_porcentaje_compra);
                                }
                                
                            }
                        }

                        // A line with impuesto_id "0" gets an empty tax list instead of the one
                        // built above.
                        if (products.impuesto_id != "0")
                        {
                            product.doc_FacturaImpuesto = listTaxe;
                        }
                        else
                        {
                            List<ModeloDocumentoImpuesto> listTaxe2 = new List<ModeloDocumentoImpuesto>();
                            product.doc_FacturaImpuesto = listTaxe2;
                        }

                        listaDetalles.Add(product);
                    }
                    // exento on the header is the sum of lineaSubTotal over lines whose codigo is
                    // "10"; e.g. two such lines of 100 and 50 give 150, and no matching lines give
                    // 0.
                    exentoValue = Convert.ToDouble(listproducts.Where(l => l.codigo == "10").Sum(p => p.lineaSubTotal));

                    Contactos contacts = new Contactos();
                    contacts.Cia_id = long.Parse(Cia_id);
                    contacts.Token = CrossSecureStorage.Current.GetValue("tokenFCL");

                    // Header combines the stored customer's contact data with this view model's
                    // name, id, totals and observation; documentoTipo "1" and tipo "FC" are fixed,
                    // int.Parse needs daysCredit numeric, and Convert.ToSingle reads typeChange in
                    // the current culture.
                    var dataInvoice = new ModeloDocumentoEncabezadoPreviewFyT
                    {

                        cia_id = Cia_id,
                        moneda_id = SelectedCoin.moneda_id,
                        cliente_id = customerData.Cliente_id,
                        tipoCambio = Convert.ToSingle(typeChange),
                        documentoTipo = "1",
                        tipo = "FC",
                        diasCredito = int.Parse(daysCredit),
                        clienteNombre = Name,
                        clienteIdentificacion = Id,
                        clienteIdentificacionTipo = SelectTypeId.id,
                        clienteTelefono = customerData.telefonos,
                        clienteMovilSms = null,
                        clienteDireccion = customerData.direccion,
                        clienteEmail = customerData.email,
                        observacion = observation,
                        subTotal = (float)subTotal,
                        descuento = (float)discountTotal,
                        exento = (float)exentoValue,
                        impuesto = (float)taxeTotal,
                        doc_FacturaDetalle = listaDetalles
                    };

                    // A single payment entry using the selected method covers the whole
                    // totalDocumentShow amount, with an empty reference.
                    List<ModeloFormaDePago> listMethodPayment = new List<ModeloFormaDePago>();
                    ModeloFormaDePago MethodPayment = new ModeloFormaDePago
                    {
                        formaPago_id = SelectedMethodPayment.formaPago_id,
                        monto = (float)totalDocumentShow,
                        nombre = SelectedMethodPayment.nombre,
                        referencia = ""
                    };
                    listMethodPayment.Add(MethodPayment);

                    // Falls back to "ReporteFactura2" when no invoice format has been stored.
                    string format = CrossSecureStorage.Current.GetValue("SelectedFormatInvoice");
                    if (string.IsNullOrEmpty(format))
                    {
                        format = "ReporteFactura2";
                    }

                    // The request is a positional list of seven items in this order: company code,
                    // header, JSON-serialized company name, payments, company identification,
                    // JSON-serialized format and a JSON-serialized false; PostPreviewInvoice
                    // receives the list itself.
                    List<object> ListJsonNewPostInvoice = new List<object>();
                    ListJsonNewPostInvoice.Add(CrossSecureStorage.Current.GetValue("ciaFCL"));
                    ListJsonNewPostInvoice.Add(dataInvoice);
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(CrossSecureStorage.Current.GetValue("ciaNombreFCL"), Formatting.Indented));
                    ListJsonNewPostInvoice.Add(listMethodPayment);
                    ListJsonNewPostInvoice.Add(CrossSecureStorage.Current.GetValue("ciaIdentificacion"));
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(format));
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(false));
                    json = JsonConvert.SerializeObject(ListJsonNewPostInvoice);

                    Factura factura = new Factura { Cia_id = long.Parse(Cia_id), Token = CrossSecureStorage.Current.GetValue("tokenFCL") };
                    var PDF = await factura.PostPreviewInvoice(ListJsonNewPostInvoice);

                    // A null result from PostPreviewInvoice shows the preview error; otherwise the
                    // PDF opens in PdfViewerPage.
                    if (PDF == null)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPreviewMessage, Languages.Accept);
                        return;
                    }
                    await Application.Current.MainPage.Navigation.PushAsync(new PdfViewerPage(PDF));
                    
                }
                catch (Exception)
                {
                    // Any exception while building or posting shows the same preview error as a
                    // null PDF, so the two cases look identical to the user.
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorPreviewMessage, Languages.Accept);
                    return;
                }

            }
        }

    }

}
