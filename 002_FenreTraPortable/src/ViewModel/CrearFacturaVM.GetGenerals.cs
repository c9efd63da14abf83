/*
 * Fills the invoice-creation view model from one of three sources: a proforma stored under
 * getProformaInvoice, an invoice stored under getInvoice, or neither. Both document paths copy
 * customer, exchange rate, totals, product lines and other charges into bound properties and write
 * them back to secure storage under shared keys such as datosCliente, listaProductosDocumento,
 * totalOtrosCargos and totalDocument, then delete their source key so a later call takes the blank
 * path. Every path fetches coins, economic activities, payment methods and taxes from the service
 * with the token stored under tokenFCL, and restores selections from stored list positions. The
 * blank path loads only those catalogues and restores or defaults the saved selections. Any
 * exception closes the loading dialog and ends in one generic error alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenreTra.Portable.Resources;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.SecureStorage;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using System.Security;
using Rg.Plugins.Popup.Services;
using FenreTra.Portable.Views;
using FenreTra.Portable.ViewModel;
using System.Data.Common;
using static FenreTra.Portable.Models.TipoProductoGenerico;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Essentials;
using Xamarin.Forms.PlatformConfiguration;

namespace FenreTra.Portable.ViewModel
{
    public partial class CrearFacturaVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Declared async void, so callers cannot await it; it returns to the caller at the first
        /// await and the rest runs later. Every exception inside is caught below, so nothing
        /// reaches the caller. It reads members set elsewhere, such as isIvai, isRegalia, Cia_id
        /// and ListTypeId, which must already hold values: Cia_id goes through long.Parse, which
        /// throws on a null or non-numeric value and ends the load in the catch.
        /// </summary>
        private async void GetGenerals()
        {
            // The try wraps the loading dialog as well, so when something throws, the using block
            // disposes the dialog first and only then does the catch show its alert.
            try
            {
                // Shows a blocking loading indicator with a black mask. Disposing the returned
                // object at the end of the using block closes it, whether the load finishes or
                // throws.
                using (UserDialogs.Instance.Loading(Helpers.Languages.Loading, null, null, true, MaskType.Black))
                {

                // Both flags are stored as the text of bool.ToString, "True" or "False". This runs
                // before any branch, so it happens on every call, the blank path included.
                CrossSecureStorage.Current.SetValue("IsIvai", isIvai.ToString());
                CrossSecureStorage.Current.SetValue("IsRegalia", isRegalia.ToString());

                // Branch order picks the source. A stored proforma wins. An invoice is used only
                // when no proforma is stored. With neither, only the catalogues load. The source
                // key is deleted near the end of its branch, so a second call normally takes the
                // blank path. If an exception stops the branch first, the key stays and the next
                // call tries the same document again.
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("getProformaInvoice")))
                {
                    // The deserialized proforma is kept in the Proforma property, which the rest
                    // of this branch reads. Proforma.gen_cliente is read directly below, so the
                    // stored JSON has to carry the customer object.
                    Proforma = JsonConvert.DeserializeObject<Proforma>(CrossSecureStorage.Current.GetValue("getProformaInvoice"));
                    Cliente customer = new Cliente();

                    // A null or empty proforma name becomes "No Disponible". This fallback feeds
                    // both the display label and the customer record; the invoice path has no such
                    // fallback.
                    string name = (!String.IsNullOrEmpty(Proforma.clienteNombre)) ? Proforma.clienteNombre : "No Disponible";

                    // The exoneration percentage is appended only when it is not null, not empty
                    // and not exactly "0.0". Example: a name N with "13.0" gives "N (13%)",
                    // because Replace(".0", "") drops the suffix. A value of "0" passes the test
                    // and gives "N (0%)".
                    if (Proforma.gen_cliente.exoneracion_porcentaje_compra != null && Proforma.gen_cliente.exoneracion_porcentaje_compra != "" && Proforma.gen_cliente.exoneracion_porcentaje_compra != "0.0")
                    {
                        CrossSecureStorage.Current.SetValue("clienteNombre", name + " (" + Proforma.gen_cliente.exoneracion_porcentaje_compra.Replace(".0", "").Replace(".00", "") + "%)");
                    }
                    else
                    {
                        CrossSecureStorage.Current.SetValue("clienteNombre", name);
                    }

                    
                    // nameCustomer is read back from storage, so it shows exactly the label just
                    // stored, percentage suffix included. this.name keeps the bare name.
                    nameCustomer = CrossSecureStorage.Current.GetValue("clienteNombre");
                    this.name = name;
                    email = Proforma.clienteEmail;
                    // SizeRowCustomer is fixed at 300 whenever a document supplies the customer;
                    // the blank path leaves it as it was.
                    SizeRowCustomer = 300;

                    // ListTypeId ids are matched in two-digit form, so a one-character code is
                    // padded: "1" looks up "01". A longer code is used as it is when the list has
                    // it; otherwise it falls back to the "01" entry. SelectTypeId is null only if
                    // the list has no "01" either.
                    if (Proforma.clienteIdentificacionTipo.Length == 1)
                    {
                        SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == "0" + Proforma.clienteIdentificacionTipo); ;
                    }
                    else
                    {
                        if (ListTypeId.Any(t => t.id == Proforma.clienteIdentificacionTipo))
                        {
                            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == Proforma.clienteIdentificacionTipo); ;
                        }
                        else
                        {
                            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == "01");
                        }
                        
                    }
                        
                    
                    // Id is the identification shown for the customer; the same value goes into
                    // the customer record built next.
                    Id = Proforma.clienteIdentificacion;

                    // The Cliente built here copies the proforma's customer fields and is saved as
                    // JSON under datosCliente. Exoneration dates use the pattern yyyy/MM/dd
                    // H:mm:ss; in .NET the '/' in that pattern prints as the current culture's
                    // date separator.
                    customer.telefonos = Proforma.clienteTelefono;
                    customer.Cia_id = Proforma.Cia_id;
                    customer.Cliente_id = Proforma.cliente_id;
                    customer.identificacion = Proforma.clienteIdentificacion;
                    customer.identificacionTipo = Proforma.clienteIdentificacionTipo;
                    customer.nombre = name;
                    customer.email = Proforma.clienteEmail;
                    customer.direccion = Proforma.clienteDireccion;
                    customer.exoneracion_fecha_emision = string.Format("{0:yyyy/MM/dd H:mm:ss}", Proforma.gen_cliente.exoneracion_fecha_emision);
                    customer.exoneracion_nombre_institucion = Proforma.gen_cliente.exoneracion_nombre_institucion;
					customer.exoneracion_nombre_institucion_codigo = Proforma.gen_cliente.exoneracion_nombre_institucion_codigo;
					customer.exoneracion_numero_documento = Proforma.gen_cliente.exoneracion_numero_documento;
					customer.exoneracion_tipo_documento = Proforma.gen_cliente.exoneracion_tipo_documento;
                    // precio_id is copied and stored only when the customer has one. Otherwise any
                    // value already stored under precio_id is left unchanged from an earlier load.
                    if (Proforma.gen_cliente.precio_id.HasValue)
                    {
                        customer.precio_id = Proforma.gen_cliente.precio_id;
                        CrossSecureStorage.Current.SetValue("precio_id", customer.precio_id.ToString());
                    }
                    // A null percentage becomes "0" in the record. An empty string is kept as it
                    // is, although the label check above treats null and empty alike.
                    if (Proforma.gen_cliente.exoneracion_porcentaje_compra == null)
                    {
                        customer.exoneracion_porcentaje_compra = "0";
                    }
                    else
                    {
                        customer.exoneracion_porcentaje_compra = Proforma.gen_cliente.exoneracion_porcentaje_compra;
                    }

                    // The customer record is serialized and stored before IsCustomerSelected is
                    // set to true.
                    string jsonCustomer = JsonConvert.SerializeObject(customer);
                    CrossSecureStorage.Current.SetValue("datosCliente", jsonCustomer);
                    IsCustomerSelected = true;

                    // The exchange rate is kept as text in typeChange and as a decimal in
                    // typeChangeCalculate. The decimal is the divisor for every Show value below.
                    // A rate of 0 makes the first division throw DivideByZeroException, which ends
                    // the load in the catch.
                    CrossSecureStorage.Current.SetValue("tipoCambio", Proforma.tipoCambio.ToString());
                    typeChange = Proforma.tipoCambio.ToString();
                    typeChangeCalculate = Convert.ToDecimal(Proforma.tipoCambio);

                    // A null or empty observation is stored as String.Empty, so observation never
                    // ends up null from this path.
                    if (!String.IsNullOrEmpty(Proforma.observacion))
                    {
                        observation = Proforma.observacion;
                    }
                    else
                    {
                        observation = String.Empty;
                    }

                    // Each total is kept twice: the amount as the proforma gives it, and a Show
                    // copy divided by the exchange rate. Example: descuento 5000 at rate 500 gives
                    // discountTotal 5000 and discountTotalShow 10. Discount, subtotal and tax are
                    // written to storage; other charges are only kept in memory here.
                    discountTotal = Convert.ToDecimal(Proforma.descuento);
                    discountTotalShow = Convert.ToDecimal(Proforma.descuento) / typeChangeCalculate;
                    CrossSecureStorage.Current.SetValue("descuentoTotal", discountTotal.ToString());

                    subTotal = Convert.ToDecimal(Proforma.subTotal);
                    subTotalShow = Convert.ToDecimal(Proforma.subTotal) / typeChangeCalculate;
                    CrossSecureStorage.Current.SetValue("subTotal", subTotal.ToString());

                    // otherCharges starts from the proforma's monto_otrosCargos. It is used in the
                    // totalDocumento figure below before the stored charges replace it further
                    // down.
                    otherCharges = Proforma.monto_otrosCargos;
                    otherChargesShow = Convert.ToDecimal(Proforma.monto_otrosCargos) / typeChangeCalculate;

                    taxeTotal = Convert.ToDecimal(Proforma.impuesto);
                    taxeTotalShow = Convert.ToDecimal(Proforma.impuesto) / typeChangeCalculate;
                    CrossSecureStorage.Current.SetValue("impuestoTotal", taxeTotal.ToString());

                    // totalDocumentShow takes the total without dividing by the rate.
                    // totalDocumento is derived by multiplying back and removing other charges:
                    // total 100, rate 500 and other charges 2000 give 100 × 500 − 2000 = 48000.
                    totalDocument = Convert.ToDecimal(Proforma.Total);
                    totalDocumentShow = Convert.ToDecimal(Proforma.Total);
                    decimal totalTemporal = (totalDocument * Convert.ToDecimal(typeChangeCalculate)) - otherCharges;
                    CrossSecureStorage.Current.SetValue("totalDocumento", totalTemporal.ToString());

                    // The coin catalogue is fetched with the token stored under tokenFCL. The
                    // proforma's moneda_id then picks the selected coin.
                    Moneda moneda = new Moneda
                    {
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };

                    ListCoins = new ObservableCollection<Moneda>(await moneda.GetCoins());

                    // SelectedCoin is null when no coin matches, and reading its moneda_id then
                    // throws into the catch. Single on the following lines also throws unless
                    // exactly one coin has that id, so the stored indexTipoMoneda is always the
                    // position of that single match.
                    SelectedCoin = ListCoins.FirstOrDefault(a => a.moneda_id == Proforma.moneda_id);
                    CrossSecureStorage.Current.SetValue("selectedCoin", SelectedCoin.moneda_id);

                    // Both flags are cleared on each document path; the blank path leaves them as
                    // they were.
                    IsTypeChange = false;

                    IsCoinEnabled = false;
                    int indexmoneda = ListCoins.IndexOf(ListCoins.Single(a => a.moneda_id == Proforma.moneda_id));
                    CrossSecureStorage.Current.SetValue("indexTipoMoneda", indexmoneda.ToString());

                    // The tax catalogue for the company in Cia_id is loaded into listTaxes before
                    // the product lines are built, because taxed lines look their code up in
                    // ListTaxes.
                    Impuestos taxes = new Impuestos
                    {
                        Cia_id = long.Parse(Cia_id),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };

                    listTaxes = new ObservableCollection<Impuestos>(await taxes.GetTaxes());

                    // Payment types are a fixed list whose positions differ from their value
                    // fields. Position 0 holds value 1 (Contado), position 1 holds value 0
                    // (Crédito), and values 9, 11, 12 and 13 do not appear. The stored
                    // indexTipoPago is a position in this list, not a value.
                    TypePay = new ObservableCollection<TipoDePago>
                    {
                        new TipoDePago { value = 1, descripcion = "Contado" },
                        new TipoDePago { value = 0, descripcion = "Crédito" },
                        new TipoDePago { value = 2, descripcion = "IVA a crédito 90 días" },
                        new TipoDePago { value = 3, descripcion = "Consignación" },
                        new TipoDePago { value = 4, descripcion = "Apartado" },
                        new TipoDePago { value = 5, descripcion = "Arrendamiento con opción de compra" },
                        new TipoDePago { value = 6, descripcion = "Arrendamiento en función financiera" },
                        new TipoDePago { value = 7, descripcion = "Cobro a favor de un tercero" },
                        new TipoDePago { value = 8, descripcion = "Servicios prestados al estado" },
                        new TipoDePago { value = 10, descripcion = "Venta a crédito en IVA hasta 90 días (Artículo 27, LIVA)" },
                        new TipoDePago { value = 14, descripcion = "Arrendamiento Operativo" },
                        new TipoDePago { value = 15, descripcion = "Arrendamiento Financiero" }
                    };

                    // Economic activities are fetched for the company in Cia_id. Only the last
                    // entry is checked: if its descripcion is exactly "Actividad Principal" it is
                    // selected, otherwise the first entry is. Example: three entries ending in
                    // "Actividad Principal" select position 2. An empty list gives position −1,
                    // and the indexer throws into the catch.
                    ActividadEconomica activityEconomic = new ActividadEconomica
                    {
                        Cia_id = long.Parse(Cia_id),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };

                    ActivityEconomic = new ObservableCollection<gen_actividadesEconomicas>(await activityEconomic.GetActividadEconomica());
                    int position = ActivityEconomic.Count() - 1;
                    string description = ActivityEconomic[position].descripcion;

                    if (description == "Actividad Principal")
                    {
                        SelectedActivityEconomic = ActivityEconomic[position];
                    }
                    else
                    {
                        SelectedActivityEconomic = ActivityEconomic[0];
                    }


                    // Payment methods come from the service. The selection is restored by position
                    // from indexFormaPago, and that position must still fit the fetched list or
                    // the indexer throws. With nothing stored, position 0 is selected and saved,
                    // so later calls reuse it.
                    FormaDePago methodPayment = new FormaDePago
                    {
                        Cia_id = long.Parse(Cia_id),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };

                    MethodPayment = new ObservableCollection<FormaDePago>(await methodPayment.GetFormaDePago());

                    if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("indexFormaPago")))
                    {
                        string jsonMethodPayment = CrossSecureStorage.Current.GetValue("indexFormaPago");
                        SelectedMethodPayment = MethodPayment[Convert.ToInt32(jsonMethodPayment)];
                    }
                    else
                    {
                        string jsonMethodPayment = "0";
                        CrossSecureStorage.Current.SetValue("indexFormaPago", jsonMethodPayment);
                        SelectedMethodPayment = MethodPayment[Convert.ToInt32(jsonMethodPayment)];
                    }

                    // Same restore-or-default rule for the payment type: the position stored under
                    // indexTipoPago, or position 0 (Contado) saved as the default.
                    if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("indexTipoPago")))
                    {
                        string jsonMethodPayment = CrossSecureStorage.Current.GetValue("indexTipoPago");
                        SelectedTypePay = TypePay[Convert.ToInt32(jsonMethodPayment)];
                    }
                    else
                    {
                        string jsonMethodPayment = "0";
                        CrossSecureStorage.Current.SetValue("indexTipoPago", jsonMethodPayment);
                        SelectedTypePay = TypePay[Convert.ToInt32(jsonMethodPayment)];
                    }

                    // listproducts is reset on every document load. The lines are rebuilt from the
                    // proforma only when listaProductosDocumento is empty. If a product list is
                    // already stored, it is kept, and this branch fills neither listproducts nor
                    // ListInvoicesProducts.
                    listproducts = new List<Producto>();

                    if (String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("listaProductosDocumento")))
                    {
                        // Each proforma detail line becomes one Producto. Lines with no tax
                        // entries get "0" for the tax id, code and rate and a zero tax amount.
                        // Lines with taxes take their amounts from the first tax entry.
                        foreach (var item in Proforma.doc_proformaDetalle)
                        {

                            Producto productNew = new Producto();
                            doc_documentoImpuesto taxe = new doc_documentoImpuesto();

                            if (item.doc_proformaImpuesto.Count == 0)
                            {
                                // The company id comes from ciaFCL in storage, not from the
                                // proforma. It goes through long.Parse, which throws on a missing
                                // or non-numeric value.
                                productNew.Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                                productNew.codigo = "";
                                productNew.nombre = item.nombre;
                                productNew.unidad_id = item.unidad_id;
                                productNew.producto_id = item.producto_id.ToString();
                                productNew.monto_exonerado = 0;
                                // precio, precioOriginal and precioShow all start from the line
                                // price; only precioShow is divided by the rate. Convert.ToInt64
                                // rounds a fractional quantity to the nearest whole number, halves
                                // to even, so 2.5 becomes 2 and 3.5 becomes 4.
                                productNew.descuento = Convert.ToDecimal(item.descuento);
                                productNew.precio = Convert.ToDecimal(item.precio);
                                productNew.precioShow = Convert.ToDecimal(item.precio) / typeChangeCalculate;
                                productNew.precioOriginal = Convert.ToDecimal(item.precio);
                                productNew.regaliaPrecio = Convert.ToDecimal(item.regaliaPrecio);
                                productNew.cantidad = Convert.ToInt64(item.cantidad);
                                // segundo_codigo takes the line's cabys, trimmed, when it has one.
                                // Otherwise it takes the product's segundo_codigo when
                                // gen_producto exists and that code is not empty. Otherwise it
                                // stays unset.
                                if (!String.IsNullOrEmpty(item.cabys))
                                {
                                    productNew.segundo_codigo = item.cabys.Trim();
                                }
                                else
                                {
                                    if (item.gen_producto != null)
                                    {
                                        if (!String.IsNullOrEmpty(item.gen_producto.segundo_codigo))
                                        {
                                            productNew.segundo_codigo = item.gen_producto.segundo_codigo;
                                        }
                                    }
                                }
                                
                                // A price of exactly zero marks the line as regalia. Any other
                                // price, negative included, clears the flag.
                                if (item.precio == 0)
                                {
                                    productNew.regalia = true;
                                }
                                else
                                {
                                    productNew.regalia = false;
                                }

                                productNew.ivai = false;
                                productNew.descripcion = item.descripcion;
                                productNew.impuesto_id = "0";
                                productNew.codigoImpuesto = "0";
                                productNew.montoImpuesto = "0";
                                productNew.tipo = item.tipo;
                                // Worked line amounts: cantidad 3, precio 1500 and descuento 500
                                // give total and lineaSubTotal 4500, lineadescuento 500 and
                                // lineaTotal 4500 − 500 + 0 = 4000. At rate 500, totalShow is 4500
                                // / 500 = 9.
                                productNew.total = Convert.ToDecimal(item.cantidad * item.precio);
                                productNew.totalShow = Convert.ToDecimal(item.cantidad * item.precio) / typeChangeCalculate;
                                productNew.lineaSubTotal = productNew.total;
                                productNew.lineaimpuesto = 0;
                                productNew.lineadescuento = Convert.ToDecimal(item.descuento);
                                productNew.lineaTotal = Convert.ToDecimal((item.cantidad * item.precio) - item.descuento + 0);
                                // Exoneration details come from the detail line itself, not from
                                // the customer. The percentage is kept as the text that ToString
                                // gives for the line value.
                                productNew.exoneracion_tipo_documento = item.exoneracion_tipo_documento;
								productNew.exoneracion_numero_documento = item.exoneracion_numero_documento;
								productNew.exoneracion_nombre_institucion = item.exoneracion_nombre_institucion;
								productNew.exoneracion_nombre_institucion_codigo = item.exoneracion_nombre_institucion_codigo;
								productNew.exoneracion_fecha_emision = string.Format("{0:yyyy/MM/dd H:mm:ss}", item.exoneracion_fecha_emision);
								productNew.porcentajeExoneracion = item.porcentajeExoneracion.ToString();
								
                                listproducts.Add(productNew);
                            }
                            else
                            {

                                // Only the first tax entry supplies monto_exonerado, lineaimpuesto
                                // and the tax amount added into lineaTotal, even when a line has
                                // several entries.
                                taxe = item.doc_proformaImpuesto[0];
                                productNew.Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                                productNew.codigo = "";
                                productNew.nombre = item.nombre;
                                productNew.unidad_id = item.unidad_id;
                                productNew.producto_id = item.producto_id.ToString();
                                productNew.monto_exonerado = Convert.ToDecimal(taxe.monto_exonerado);
                                productNew.descuento = Convert.ToDecimal(item.descuento);
                                productNew.precio = Convert.ToDecimal(item.precio);
                                productNew.precioShow = Convert.ToDecimal(item.precio) / typeChangeCalculate;
                                productNew.precioOriginal = Convert.ToDecimal(item.precio);
                                productNew.regaliaPrecio = Convert.ToDecimal(item.regaliaPrecio);
                                productNew.cantidad = Convert.ToInt64(item.cantidad);
                                if (!String.IsNullOrEmpty(item.cabys))
                                {
                                    productNew.segundo_codigo = item.cabys.Trim();
                                }
                                else
                                {
                                    if (item.gen_producto != null)
                                    {
                                        if (!String.IsNullOrEmpty(item.gen_producto.segundo_codigo))
                                        {
                                            productNew.segundo_codigo = item.gen_producto.segundo_codigo;
                                        }
                                    }
                                }
                               
                                if (item.precio == 0)
                                {
                                    productNew.regalia = true;
                                }
                                else
                                {
                                    productNew.regalia = false;
                                }

                                productNew.ivai = false;
                                productNew.descripcion = item.descripcion;

                                productNew.impuesto_id = taxe.impuesto_id.ToString();
                                // Tax code and type are looked up in ListTaxes by impuesto_id
                                // compared as text. If no entry matches, FirstOrDefault returns
                                // null and reading Codigo throws into the catch.
                                productNew.codigoImpuesto = ListTaxes.FirstOrDefault(a => a.impuesto_id == taxe.impuesto_id.ToString()).Codigo;
                                productNew.impuestoTipo_id = ListTaxes.FirstOrDefault(a => a.impuesto_id == taxe.impuesto_id.ToString()).impuestoTipo_id;
                                productNew.montoImpuesto = taxe.gen_impuesto.monto;
                                productNew.tipo = item.tipo;
                                productNew.total = Convert.ToDecimal(item.cantidad * item.precio);
                                productNew.totalShow = Convert.ToDecimal(item.cantidad * item.precio) / typeChangeCalculate;
                                productNew.lineaSubTotal = productNew.total;
                                // With a tax, lineaTotal adds the first entry's amount. For the
                                // example above with tax 520: 4500 − 500 + 520 = 4520.
                                productNew.lineaimpuesto = Convert.ToDecimal(taxe.monto);
                                productNew.lineadescuento = Convert.ToDecimal(item.descuento);
                                productNew.lineaTotal = Convert.ToDecimal(((item.cantidad * item.precio) - item.descuento) + taxe.monto);

                                // The loop writes the same four fields on every pass. Afterwards
                                // they hold the last tax entry's gen_impuesto values, which
                                // replace the results of the ListTaxes lookup just above. With a
                                // single tax entry, they come from that entry.
                                foreach (var itemtaxe in item.doc_proformaImpuesto)
                                {
                                    productNew.impuesto_id = itemtaxe.gen_impuesto.impuesto_id;
                                    productNew.codigoImpuesto = itemtaxe.gen_impuesto.Codigo;
                                    productNew.impuestoTipo_id = itemtaxe.gen_impuesto.impuestoTipo_id;
                                    productNew.montoImpuesto = itemtaxe.gen_impuesto.monto;
                                }
								productNew.exoneracion_tipo_documento = item.exoneracion_tipo_documento;
								productNew.exoneracion_numero_documento = item.exoneracion_numero_documento;
								productNew.exoneracion_nombre_institucion = item.exoneracion_nombre_institucion;
								productNew.exoneracion_fecha_emision = string.Format("{0:yyyy/MM/dd H:mm:ss}", item.exoneracion_fecha_emision);
								productNew.porcentajeExoneracion = item.porcentajeExoneracion.ToString();

                                // Line and product percentages are compared as trimmed text.
                                // Example: a product text "13.0" becomes "13" and matches a line
                                // value printed as "13". When the stored Language is es-CR, commas
                                // turn into dots, so a line value printed as "13,5" reads "13.5".
                                string porcetTemporalitem = item.porcentajeExoneracion.ToString().Replace(".0", "").Replace(".00", "");
                                if (CrossSecureStorage.Current.GetValue("Language") == "es-CR")
                                {
                                    porcetTemporalitem = porcetTemporalitem.Replace(",",".");
                                }
                                
                                // When the product has no percentage, porcetTemporalproduct stays
                                // null. Null never equals the line text, so the Producto case is
                                // skipped.
                                string porcetTemporalproduct = item.gen_producto.porcentajeExoneracion;

                                if (item.gen_producto.porcentajeExoneracion != null)
                                {
                                    porcetTemporalproduct = item.gen_producto.porcentajeExoneracion.Replace(".0", "").Replace(".00", "");
                                }

                                // The exoneration source is chosen in this order. An equal,
                                // non-zero product percentage gives Producto. Otherwise an equal
                                // customer percentage gives Cliente and copies the line
                                // percentage. Otherwise any non-zero line percentage gives
                                // Personalizado. A line text of "0" leaves exoneracion_selecionada
                                // unset.
                                if (porcetTemporalitem == porcetTemporalproduct && porcetTemporalitem != "0")
                                {
                                    productNew.exoneracion_selecionada = "Producto";
                                }
                                else
                                {
                                    double porcentTemporalCustomer = 0;

                                    if (CrossSecureStorage.Current.GetValue("Language") == "es-CR")
                                    {
                                        porcentTemporalCustomer = Convert.ToDouble(String.IsNullOrEmpty(Proforma.gen_cliente.exoneracion_porcentaje_compra) ? null : Proforma.gen_cliente.exoneracion_porcentaje_compra.Replace(".", ","));
                                    }
                                    else
                                    {
                                        porcentTemporalCustomer = Convert.ToDouble(String.IsNullOrEmpty(Proforma.gen_cliente.exoneracion_porcentaje_compra) ? null : Proforma.gen_cliente.exoneracion_porcentaje_compra);
                                    }

                                    
                                    // This test compares numbers, the line percentage against the
                                    // parsed customer value. The zero check still uses the trimmed
                                    // text.
                                    if (item.porcentajeExoneracion == porcentTemporalCustomer && porcetTemporalitem != "0")
                                    {
                                        productNew.exoneracion_selecionada = "Cliente";
                                        productNew.exoneracion_porcentaje_compra = item.porcentajeExoneracion.ToString();
                                    }
                                    else
                                    {
                                       if(porcetTemporalitem != "0")
                                        {
                                            productNew.exoneracion_selecionada = "Personalizado";
                                        }                                                                               
                                    }
                                }

                                listproducts.Add(productNew);
                            }
                        }

                        // The built list is serialized with indentation, stored under
                        // listaProductosDocumento and read straight back. ListInvoicesProducts
                        // therefore holds objects deserialized from storage, not the ones built in
                        // the loop.
                        string json = JsonConvert.SerializeObject(listproducts, Formatting.Indented);

                        CrossSecureStorage.Current.SetValue("listaProductosDocumento", json);

                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("listaProductosDocumento")))
                        {
                            string jsonListProducts = CrossSecureStorage.Current.GetValue("listaProductosDocumento");
                            listproducts = JsonConvert.DeserializeObject<List<Producto>>(jsonListProducts);
                            ListInvoicesProducts = new ObservableCollection<Producto>(listproducts);
                        }

                        // SizeRowProduct is recomputed only when a value is already stored under
                        // that key. The height is 135 for the first line plus 45 for each further
                        // line: three lines give 135 + 2 × 45 = 225, and no lines give 135. The
                        // value is then read back from storage, which yields the same number.
                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("SizeRowProduct")))
                        {

                            if (listproducts.Count < 1)
                            {
                                SizeRowProduct = 135;
                                CrossSecureStorage.Current.SetValue("SizeRowProduct", SizeRowProduct.ToString());
                            }
                            else
                            {
                                SizeRowProduct = 135 + ((listproducts.Count - 1) * 45);
                                CrossSecureStorage.Current.SetValue("SizeRowProduct", SizeRowProduct.ToString());
                            }

                            SizeRowProduct = Convert.ToInt32(CrossSecureStorage.Current.GetValue("SizeRowProduct"));
                        }
                    }
                    
                    // Stored other charges are reconciled with the products. Percentage charges,
                    // those whose porcentaje is not 0, are recalculated when there are product
                    // lines and removed when there are none. Fixed charges are kept. The list is
                    // saved back, and in every case the sum of montoCargo is stored under
                    // totalOtrosCargos.
                    if (!String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosOtrosCargos")))
                    {
                        bool bolean = false;

                        DataOtherCharges = JsonConvert.DeserializeObject<List<OtherCharges>>(CrossSecureStorage.Current.GetValue("datosOtrosCargos"));

                        bolean = DataOtherCharges.Any(d => d.porcentaje != 0);

                        if (bolean == true)
                        {
                            // ListInvoicesProducts is refilled in this branch only when the
                            // products were rebuilt above. With an already stored product list, it
                            // holds whatever an earlier step set.
                            if(ListInvoicesProducts.Count != 0)
                            {
                                // All serves as a loop here: the lambda sets montoCargo through
                                // GetCalculateAmount with the charge's percentage and always
                                // returns true, so every percentage charge is visited. Where
                                // yields the objects inside DataOtherCharges, so the new amounts
                                // are serialized just after.
                                DataOtherCharges.Where(d => d.porcentaje != 0).All(a =>
                                {
                                    a.montoCargo = GetCalculateAmount(a.porcentaje);
                                    return true;
                                });

                                CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(DataOtherCharges));
                            }
                            else
                            {
                                // Without product lines, every percentage charge is removed.
                                // Example: a fixed charge of 1000 and a 10 % charge leave only the
                                // 1000, and totalOtrosCargos becomes 1000.
                                DataOtherCharges.RemoveAll(r => r.porcentaje != 0);

                                CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(DataOtherCharges));
                            }
                            
                            string totalOtherCharges = DataOtherCharges.Sum(s => s.montoCargo).ToString();
                            CrossSecureStorage.Current.SetValue("totalOtrosCargos", totalOtherCharges);
                        }
                        else
                        {
                            string totalOtherCharges = DataOtherCharges.Sum(s => s.montoCargo).ToString();
                            CrossSecureStorage.Current.SetValue("totalOtrosCargos", totalOtherCharges);
                        }
                    }

                    // otherCharges becomes the stored total of other charges, or 0 when none is
                    // stored. In both cases a totalDocument of zero takes the value of
                    // otherCharges.
                    if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("totalOtrosCargos")))
                    {

                        otherCharges = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("totalOtrosCargos"));

                        if (totalDocument == 0)
                        {
                            totalDocument = otherCharges;
                        }

                    }
                    else
                    {
                        otherCharges = 0;

                        if (totalDocument == 0)
                        {
                            totalDocument = otherCharges;
                        }
                    }

                    // A stored contingency is restored as it is. Otherwise a new Contingency with
                    // the fixed values below, and empty number and reason, is assigned.
                    if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosContingencia")))
                    {
                        DataContingency = JsonConvert.DeserializeObject<Contingency>(CrossSecureStorage.Current.GetValue("datosContingencia"));
                    }
                    else
                    {
                        Contingency contingency = new Contingency
                        {
                            number = "",
                            date = "1900 - 01 - 01",
                            typeContingency = "08",
                            time = new TimeSpan(04, 15, 26),
                            codeContingency = "99",
                            reason = ""
                        };

                        DataContingency = contingency;
                    }

                    // The proforma key is deleted before the final total is written. totalDocument
                    // is then set from Proforma.Total again, replacing any value from the
                    // other-charges step, and this is the value stored under totalDocument.
                    CrossSecureStorage.Current.DeleteKey("getProformaInvoice");
                    totalDocument = Convert.ToDecimal(Proforma.Total);
                    CrossSecureStorage.Current.SetValue("totalDocument", totalDocument.ToString());
                }
                else
                {
                    // The invoice path runs only when no proforma is stored and getInvoice holds
                    // invoice JSON. It mirrors the proforma path; the notes here cover where it
                    // differs.
                    if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("getInvoice")))
                    {

                        // Factura.gen_cliente is read directly below, so the stored invoice JSON
                        // has to include the customer object.
                        Factura = JsonConvert.DeserializeObject<Factura>(CrossSecureStorage.Current.GetValue("getInvoice"));
                        Cliente customer = new Cliente();

                        // The label is built as in the proforma path, but from ClienteNombre with
                        // no fallback name. A null name with a percentage of "13.0" stores just "
                        // (13%)".
                        if (Factura.gen_cliente.exoneracion_porcentaje_compra != null && Factura.gen_cliente.exoneracion_porcentaje_compra != "" && Factura.gen_cliente.exoneracion_porcentaje_compra != "0.0")
                        {
                            CrossSecureStorage.Current.SetValue("clienteNombre", Factura.ClienteNombre + " (" + Factura.gen_cliente.exoneracion_porcentaje_compra.Replace(".0", "").Replace(".00", "") + "%)");
                        }
                        else
                        {
                            CrossSecureStorage.Current.SetValue("clienteNombre", Factura.ClienteNombre);
                        }
                        
                        nameCustomer = CrossSecureStorage.Current.GetValue("clienteNombre");
                        this.name = Factura.ClienteNombre;
                        email = Factura.ClienteEmail;
                        SizeRowCustomer = 300;

                        // The same two-digit padding applies, but a longer code has no fallback
                        // here. When ListTypeId lacks the code, SelectTypeId becomes null.
                        if (Factura.ClienteIdentificacionTipo.Length == 1)
                        {
                            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == "0" + Factura.ClienteIdentificacionTipo);
                        }
                        else 
                        {
                            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == Factura.ClienteIdentificacionTipo);
                        }
                        
                        Id = Factura.ClienteIdentificacion;

                        // The customer record is built as in the proforma path from the invoice's
                        // fields. exoneracion_nombre_institucion_codigo is not copied on this
                        // path.
                        customer.telefonos = Factura.ClienteTelefono;
                        customer.Cia_id = Factura.Cia_id;
                        customer.Cliente_id = Factura.Cliente_id;
                        customer.identificacion = Factura.ClienteIdentificacion;
                        customer.identificacionTipo = Factura.ClienteIdentificacionTipo;
                        customer.nombre = Factura.ClienteNombre;
                        customer.email = Factura.ClienteEmail;
                        customer.direccion = Factura.ClienteDireccion;
                        customer.exoneracion_fecha_emision = string.Format("{0:yyyy/MM/dd H:mm:ss}", Factura.gen_cliente.exoneracion_fecha_emision);
                        customer.exoneracion_nombre_institucion = Factura.gen_cliente.exoneracion_nombre_institucion;
						customer.exoneracion_numero_documento = Factura.gen_cliente.exoneracion_numero_documento;
						customer.exoneracion_tipo_documento = Factura.gen_cliente.exoneracion_tipo_documento;

                        if (Factura.gen_cliente.precio_id.HasValue)
                        {
                            customer.precio_id = Factura.gen_cliente.precio_id;
                            CrossSecureStorage.Current.SetValue("precio_id", customer.precio_id.ToString());
                        }

                        if (Factura.gen_cliente.exoneracion_porcentaje_compra == null)
                        {
                            customer.exoneracion_porcentaje_compra = "0";
                        }
                        else
                        {
                            customer.exoneracion_porcentaje_compra = Factura.gen_cliente.exoneracion_porcentaje_compra;
                        }

                        string jsonCustomer = JsonConvert.SerializeObject(customer);
                        CrossSecureStorage.Current.SetValue("datosCliente", jsonCustomer);
                        IsCustomerSelected = true;

                        // The invoice amounts are already decimals, so they are used without
                        // Convert. Show values are divided by TipoCambio, and a zero rate throws
                        // at the first division.
                        CrossSecureStorage.Current.SetValue("tipoCambio", Factura.TipoCambio.ToString());
                        typeChange = Factura.TipoCambio.ToString();
                        typeChangeCalculate = Convert.ToDecimal(Factura.TipoCambio);

                        if (!String.IsNullOrEmpty(Factura.Observacion))
                        {
                            observation = Factura.Observacion;
                        }
                        else
                        {
                            observation = String.Empty;
                        }

                        discountTotal = Factura.Descuento;
                        discountTotalShow = Factura.Descuento / typeChangeCalculate;
                        CrossSecureStorage.Current.SetValue("descuentoTotal", discountTotal.ToString());

                        subTotal = Factura.SubTotal;
                        subTotalShow = Factura.SubTotal / typeChangeCalculate;
                        CrossSecureStorage.Current.SetValue("subTotal", subTotal.ToString());

                        otherCharges = Factura.monto_otrosCargos;
                        otherChargesShow = Factura.monto_otrosCargos / typeChangeCalculate;

                        taxeTotal = Factura.Impuesto;
                        taxeTotalShow = Factura.Impuesto / typeChangeCalculate;
                        CrossSecureStorage.Current.SetValue("impuestoTotal", taxeTotal.ToString());

                        // totalDocumentShow again takes the total undivided. totalDocumento is the
                        // total times the rate, minus the invoice's monto_otrosCargos.
                        totalDocument = Factura.Total;
                        totalDocumentShow = Factura.Total;
                        decimal totalTemporal = (totalDocument * typeChangeCalculate)  - otherCharges;
                        CrossSecureStorage.Current.SetValue("totalDocumento", totalTemporal.ToString());

                        Moneda moneda = new Moneda
                        {
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };

                        // The coin selection and the stored indexTipoMoneda follow the invoice's
                        // Moneda_id. Single throws unless exactly one coin has that id.
                        ListCoins = new ObservableCollection<Moneda>(await moneda.GetCoins());

                        SelectedCoin = ListCoins.FirstOrDefault(a => a.moneda_id == Factura.Moneda_id);
                        CrossSecureStorage.Current.SetValue("selectedCoin", SelectedCoin.moneda_id);

                        IsTypeChange = false;

                        IsCoinEnabled = false;
                        int indexmoneda = ListCoins.IndexOf(ListCoins.Single(a => a.moneda_id == Factura.Moneda_id));
                        CrossSecureStorage.Current.SetValue("indexTipoMoneda", indexmoneda.ToString());

                        Impuestos taxes = new Impuestos
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };

                        // The tax catalogue goes into listTaxes before the lines are built,
                        // because taxed lines look their code up in ListTaxes.
                        listTaxes = new ObservableCollection<Impuestos>(await taxes.GetTaxes());

                        // This is the same fixed payment-type list as the proforma path. Its
                        // positions are what indexTipoPago and DocumentoTipo index into below.
                        TypePay = new ObservableCollection<TipoDePago>
                        {
                            new TipoDePago { value = 1, descripcion = "Contado" },
                            new TipoDePago { value = 0, descripcion = "Crédito" },
                            new TipoDePago { value = 2, descripcion = "IVA a crédito 90 días" },
                            new TipoDePago { value = 3, descripcion = "Consignación" },
                            new TipoDePago { value = 4, descripcion = "Apartado" },
                            new TipoDePago { value = 5, descripcion = "Arrendamiento con opción de compra" },
                            new TipoDePago { value = 6, descripcion = "Arrendamiento en función financiera" },
                            new TipoDePago { value = 7, descripcion = "Cobro a favor de un tercero" },
                            new TipoDePago { value = 8, descripcion = "Servicios prestados al estado" },
                            new TipoDePago { value = 10, descripcion = "Venta a crédito en IVA hasta 90 días (Artículo 27, LIVA)" },
                            new TipoDePago { value = 14, descripcion = "Arrendamiento Operativo" },
                            new TipoDePago { value = 15, descripcion = "Arrendamiento Financiero" }
                        };

                        ActividadEconomica activityEconomic = new ActividadEconomica
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };

                        // Same activity rule: the last entry if it is named exactly "Actividad
                        // Principal", otherwise the first. An empty list throws into the catch.
                        ActivityEconomic = new ObservableCollection<gen_actividadesEconomicas>(await activityEconomic.GetActividadEconomica());
                        int position = ActivityEconomic.Count() - 1;
                        string description = ActivityEconomic[position].descripcion;

                        if (description == "Actividad Principal")
                        {
                            SelectedActivityEconomic = ActivityEconomic[position];
                        }
                        else
                        {
                            SelectedActivityEconomic = ActivityEconomic[0];
                        }

                        FormaDePago methodPayment = new FormaDePago
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };

                        MethodPayment = new ObservableCollection<FormaDePago>(await methodPayment.GetFormaDePago());

                        // Unlike the proforma path, the payment method comes from the invoice. The
                        // first doc_facturaFormaPago entry's formaPago_id selects it, and its
                        // position is saved under indexFormaPago, replacing any stored index. With
                        // no payment entries, FirstOrDefault returns null and the read throws.
                        // Single throws unless exactly one method has that id.
                        string formaPago_id = Factura.doc_facturaFormaPago.FirstOrDefault().formaPago_id;

                        SelectedMethodPayment = MethodPayment.FirstOrDefault(a => a.formaPago_id == formaPago_id);

                        string jsonMethodPayment = MethodPayment.IndexOf(MethodPayment.Single(a => a.formaPago_id == formaPago_id)).ToString();
                        CrossSecureStorage.Current.SetValue("indexFormaPago", jsonMethodPayment);

                        // The payment type is restored from indexTipoPago, or defaults to position
                        // 0, before the check below can override it.
                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("indexTipoPago")))
                        {
                            string jsonTypePayment = CrossSecureStorage.Current.GetValue("indexTipoPago");
                            SelectedTypePay = TypePay[Convert.ToInt32(jsonTypePayment)];
                        }
                        else
                        {
                            string jsonTypePayment = "0";
                            CrossSecureStorage.Current.SetValue("indexTipoPago", jsonTypePayment);
                            SelectedTypePay = TypePay[Convert.ToInt32(jsonTypePayment)];
                        }

                        // For DocumentoTipo "3", the payment type is set to TypePay position 3
                        // (value 3, Consignación). The invoice's Clave and facturaEncabezado_id
                        // are kept in properties and stored under InvoiceIVAConsecutive and
                        // InvoiceIVANumber, MessageAlert names the header id, and
                        // isPagoDeIVAACredito is set. No other DocumentoTipo value touches these
                        // fields here.
                        if (Factura.DocumentoTipo == "3")
                        {
                            SelectedTypePay = TypePay[Convert.ToInt32(Factura.DocumentoTipo)];
                            IvaInvoiceOnCredit = Factura.Clave;
                            ivaInvoiceId = Factura.facturaEncabezado_id;
                            CrossSecureStorage.Current.SetValue("InvoiceIVANumber", Factura.facturaEncabezado_id.ToString());
                            CrossSecureStorage.Current.SetValue("InvoiceIVAConsecutive", Factura.Clave);
                            MessageAlert = "Se realizará la factura como PAGO DEL IVA A CRÉDITO del documeto: " + ivaInvoiceId.ToString();
                            isPagoDeIVAACredito = true;
                        }

                        // Same rebuild rule as the proforma path: the invoice lines become
                        // products only when listaProductosDocumento is empty.
                        listproducts = new List<Producto>();

                        if (String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("listaProductosDocumento")))
                        {
                            // Each invoice detail line maps to a Producto field for field as the
                            // proforma lines do, with tax entries read from doc_facturaImpuesto.
                            foreach (var item in Factura.doc_facturaDetalle)
                            {

                                Producto productNew = new Producto();
                                doc_documentoImpuesto taxe = new doc_documentoImpuesto();

                                if (item.doc_facturaImpuesto.Count == 0)
                                {
                                    productNew.Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                                    productNew.codigo = "";
                                    productNew.nombre = item.nombre;
                                    productNew.unidad_id = item.unidad_id;
                                    productNew.producto_id = item.producto_id.ToString();
                                    productNew.monto_exonerado = 0;
                                    productNew.descuento = Convert.ToDecimal(item.descuento);
                                    // The same amounts apply as in the proforma example: cantidad
                                    // 2 and precio 1000 with descuento 0 give total 2000 and
                                    // lineaTotal 2000, and at rate 1 every Show value equals its
                                    // base.
                                    productNew.precio = Convert.ToDecimal(item.precio);
                                    productNew.precioShow = Convert.ToDecimal(item.precio) / typeChangeCalculate;
                                    productNew.precioOriginal = Convert.ToDecimal(item.precio);
                                    productNew.regaliaPrecio = Convert.ToDecimal(item.regaliaPrecio);
                                    productNew.cantidad = Convert.ToInt64(item.cantidad);
                                    if (!String.IsNullOrEmpty(item.cabys))
                                    {
                                        productNew.segundo_codigo = item.cabys.Trim();
                                    }
                                    else
                                    {
                                        if (item.gen_producto != null)
                                        {
                                            if (!String.IsNullOrEmpty(item.gen_producto.segundo_codigo))
                                            {
                                                productNew.segundo_codigo = item.gen_producto.segundo_codigo;
                                            }
                                        }
                                    }
                                    
                                    if (item.precio == 0)
                                    {
                                        productNew.regalia = true;
                                    }
                                    else
                                    {
                                        productNew.regalia = false;
                                    }
                                    productNew.ivai = false;
                                    productNew.descripcion = item.descripcion;
                                    productNew.impuesto_id = "0";
                                    productNew.codigoImpuesto = "0";
                                    productNew.montoImpuesto = "0";
                                    productNew.tipo = item.tipo;
                                    productNew.total = Convert.ToDecimal(item.cantidad * item.precio);
                                    productNew.totalShow = Convert.ToDecimal(item.cantidad * item.precio) / typeChangeCalculate;
                                    productNew.lineaSubTotal = productNew.total;
                                    productNew.lineaimpuesto = 0;
                                    productNew.lineadescuento = Convert.ToDecimal(item.descuento);
                                    productNew.lineaTotal = Convert.ToDecimal((item.cantidad * item.precio) - item.descuento + 0);
                                    productNew.exoneracion_tipo_documento = item.exoneracion_tipo_documento;
									productNew.exoneracion_numero_documento = item.exoneracion_numero_documento;
									productNew.exoneracion_nombre_institucion = item.exoneracion_nombre_institucion;
									productNew.exoneracion_fecha_emision = string.Format("{0:yyyy/MM/dd H:mm:ss}", item.exoneracion_fecha_emision);
									productNew.porcentajeExoneracion = item.porcentajeExoneracion.ToString();
									
                                    listproducts.Add(productNew);
                                }
                                else
                                {

                                    // The first tax entry supplies the amounts. The loop below
                                    // then overwrites the id, code, type and rate with the last
                                    // entry's gen_impuesto values.
                                    taxe = item.doc_facturaImpuesto[0];
                                    productNew.Cia_id = long.Parse(CrossSecureStorage.Current.GetValue("ciaFCL"));
                                    productNew.codigo = "";
                                    productNew.nombre = item.nombre;
                                    productNew.unidad_id = item.unidad_id;
                                    productNew.producto_id = item.producto_id.ToString();
                                    productNew.monto_exonerado = Convert.ToDecimal(taxe.monto_exonerado);
                                    productNew.descuento = Convert.ToDecimal(item.descuento);
                                    productNew.precio = Convert.ToDecimal(item.precio);
                                    productNew.precioShow = Convert.ToDecimal(item.precio) / typeChangeCalculate;
                                    productNew.precioOriginal = Convert.ToDecimal(item.precio);
                                    productNew.regaliaPrecio = Convert.ToDecimal(item.regaliaPrecio);
                                    productNew.cantidad = Convert.ToInt64(item.cantidad);
                                    if (!String.IsNullOrEmpty(item.cabys))
                                    {
                                        productNew.segundo_codigo = item.cabys.Trim();
                                    }
                                    else
                                    {
                                        if(item.gen_producto != null)
                                        {
                                            if (!String.IsNullOrEmpty(item.gen_producto.segundo_codigo))
                                            {
                                                productNew.segundo_codigo = item.gen_producto.segundo_codigo;
                                            }
                                        }                                        
                                    }
                                    
                                    if (item.precio == 0)
                                    {
                                        productNew.regalia = true;
                                    }
                                    else
                                    {
                                        productNew.regalia = false;
                                    }

                                    productNew.ivai = false;
                                    productNew.descripcion = item.descripcion;
                                    
                                    productNew.impuesto_id = taxe.impuesto_id.ToString();
                                    // The ListTaxes lookup by impuesto_id as text returns null
                                    // when nothing matches, and reading Codigo then throws into
                                    // the catch.
                                    productNew.codigoImpuesto = ListTaxes.FirstOrDefault(a => a.impuesto_id == taxe.impuesto_id.ToString()).Codigo;
                                    productNew.impuestoTipo_id = ListTaxes.FirstOrDefault(a => a.impuesto_id == taxe.impuesto_id.ToString()).impuestoTipo_id;
                                    productNew.montoImpuesto = taxe.gen_impuesto.monto;
                                    productNew.tipo = item.tipo;
                                    productNew.total = Convert.ToDecimal(item.cantidad * item.precio);
                                    productNew.totalShow = Convert.ToDecimal(item.cantidad * item.precio) / typeChangeCalculate;
                                    productNew.lineaSubTotal = productNew.total;
                                    productNew.lineaimpuesto = Convert.ToDecimal(taxe.monto);
                                    productNew.lineadescuento = Convert.ToDecimal(item.descuento);
                                    productNew.lineaTotal = Convert.ToDecimal( ( (item.cantidad * item.precio) - item.descuento) + taxe.monto );

                                    foreach (var itemtaxe in item.doc_facturaImpuesto)
                                    {
                                        productNew.impuesto_id = itemtaxe.gen_impuesto.impuesto_id;
                                        productNew.codigoImpuesto = itemtaxe.gen_impuesto.Codigo;
                                        productNew.impuestoTipo_id = itemtaxe.gen_impuesto.impuestoTipo_id;
                                        productNew.montoImpuesto = itemtaxe.gen_impuesto.monto;
                                    }
                                    productNew.exoneracion_tipo_documento = item.exoneracion_tipo_documento;
									productNew.exoneracion_numero_documento = item.exoneracion_numero_documento;
									productNew.exoneracion_nombre_institucion = item.exoneracion_nombre_institucion;
									productNew.exoneracion_fecha_emision = string.Format("{0:yyyy/MM/dd H:mm:ss}", item.exoneracion_fecha_emision);
									productNew.porcentajeExoneracion = item.porcentajeExoneracion.ToString();

                                    // Percentage matching uses the same text trimming and es-CR
                                    // handling. Under es-CR, a line value printed as "12,5"
                                    // becomes "12.5" before it is compared with the product text.
                                    string porcetTemporalitem = item.porcentajeExoneracion.ToString().Replace(".0", "").Replace(".00", "");
                                    if (CrossSecureStorage.Current.GetValue("Language") == "es-CR")
                                    {
                                        porcetTemporalitem = porcetTemporalitem.Replace(",", ".");
                                    }
                                    string porcetTemporalproduct = item.gen_producto.porcentajeExoneracion;
                                    if (item.gen_producto.porcentajeExoneracion != null)
                                    {
                                        porcetTemporalproduct = item.gen_producto.porcentajeExoneracion.Replace(".0", "").Replace(".00", "");
                                    }

                                    if (porcetTemporalitem == porcetTemporalproduct && porcetTemporalitem != "0")
                                    {
                                        productNew.exoneracion_selecionada = "Producto";
                                    }
                                    else
                                    {
                                        double porcentTemporalCustomer = 0;

                                        if (CrossSecureStorage.Current.GetValue("Language") == "es-CR")
                                        {
                                            // The customer percentage comes from the invoice's
                                            // gen_cliente, and a null or empty value parses to 0.
                                            // A non-zero line then cannot match the customer, so
                                            // unless the product matched, it ends as
                                            // Personalizado.
                                            porcentTemporalCustomer = Convert.ToDouble(String.IsNullOrEmpty(Factura.gen_cliente.exoneracion_porcentaje_compra) ? null : Factura.gen_cliente.exoneracion_porcentaje_compra.Replace(".", ","));
                                        }
                                        else
                                        {
                                            porcentTemporalCustomer = Convert.ToDouble(String.IsNullOrEmpty(Factura.gen_cliente.exoneracion_porcentaje_compra) ? null : Factura.gen_cliente.exoneracion_porcentaje_compra);
                                        }


                                        if (item.porcentajeExoneracion == porcentTemporalCustomer && porcetTemporalitem != "0")
                                        {
                                            productNew.exoneracion_selecionada = "Cliente";
                                            productNew.exoneracion_porcentaje_compra = item.porcentajeExoneracion.ToString();
                                        }
                                        else
                                        {
                                            if (porcetTemporalitem != "0")
                                            {
                                                productNew.exoneracion_selecionada = "Personalizado";
                                            }
                                        }
                                    }

                                    listproducts.Add(productNew);
                                }
                            }

                            // Same round trip through storage: ListInvoicesProducts receives the
                            // objects deserialized from listaProductosDocumento.
                            string json = JsonConvert.SerializeObject(listproducts, Formatting.Indented);

                            CrossSecureStorage.Current.SetValue("listaProductosDocumento", json);

                            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("listaProductosDocumento")))
                            {
                                string jsonListProducts = CrossSecureStorage.Current.GetValue("listaProductosDocumento");
                                listproducts = JsonConvert.DeserializeObject<List<Producto>>(jsonListProducts);
                                ListInvoicesProducts = new ObservableCollection<Producto>(listproducts);
                            }

                            // Same row-height rule, applied only when SizeRowProduct is already
                            // stored: one line gives 135, and four lines give 135 + 3 × 45 = 270.
                            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("SizeRowProduct")))
                            {

                                if (listproducts.Count < 1)
                                {
                                    SizeRowProduct = 135;
                                    CrossSecureStorage.Current.SetValue("SizeRowProduct", SizeRowProduct.ToString());
                                }
                                else
                                {
                                    SizeRowProduct = 135 + ((listproducts.Count - 1) * 45);
                                    CrossSecureStorage.Current.SetValue("SizeRowProduct", SizeRowProduct.ToString());
                                }

                                SizeRowProduct = Convert.ToInt32(CrossSecureStorage.Current.GetValue("SizeRowProduct"));
                            }
                        }
                        

                        // Other charges are reconciled as in the proforma path. Percentage charges
                        // are recalculated when product lines exist and removed when none do, and
                        // the sum of montoCargo goes under totalOtrosCargos.
                        if (!String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosOtrosCargos")))
                        {
                            bool bolean = false;

                            DataOtherCharges = JsonConvert.DeserializeObject<List<OtherCharges>>(CrossSecureStorage.Current.GetValue("datosOtrosCargos"));

                            bolean = DataOtherCharges.Any(d => d.porcentaje != 0);

                            if (bolean == true)
                            {
                                if (ListInvoicesProducts.Count != 0)
                                {
                                    // All runs the lambda on every percentage charge because it
                                    // always returns true. The new montoCargo values are set on
                                    // the list's own items before it is saved.
                                    DataOtherCharges.Where(d => d.porcentaje != 0).All(a =>
                                    {
                                        a.montoCargo = GetCalculateAmount(a.porcentaje);
                                        return true;
                                    });

                                    CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(DataOtherCharges));
                                }
                                else
                                {
                                    DataOtherCharges.RemoveAll(r => r.porcentaje != 0);

                                    CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(DataOtherCharges));
                                }

                                string totalOtherCharges = DataOtherCharges.Sum(s => s.montoCargo).ToString();
                                CrossSecureStorage.Current.SetValue("totalOtrosCargos", totalOtherCharges);
                            }
                            else
                            {
                                string totalOtherCharges = DataOtherCharges.Sum(s => s.montoCargo).ToString();
                                CrossSecureStorage.Current.SetValue("totalOtrosCargos", totalOtherCharges);
                            }
                        }

                        // otherCharges becomes the stored total, or 0 when none is stored. A zero
                        // totalDocument takes otherCharges before the reset below.
                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("totalOtrosCargos")))
                        {

                            otherCharges = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("totalOtrosCargos"));

                            if(totalDocument == 0)
                            {
                                totalDocument = otherCharges;
                            }
                            
                        }
                        else
                        {
                            otherCharges = 0;

                            if (totalDocument == 0)
                            {
                                totalDocument = otherCharges;
                            }
                        }

                        // A stored contingency is restored. Otherwise a new one with the same
                        // fixed values as the proforma path is assigned.
                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosContingencia")))
                        {
                            DataContingency = JsonConvert.DeserializeObject<Contingency>(CrossSecureStorage.Current.GetValue("datosContingencia"));
                        }
                        else
                        {
                            Contingency contingency = new Contingency
                            {
                                number = "",
                                date = "1900 - 01 - 01",
                                typeContingency = "08",
                                time = new TimeSpan(04, 15, 26),
                                codeContingency = "99",
                                reason = ""
                            };

                            DataContingency = contingency;
                        }

                        // Unlike the proforma path, totalDocument is set and stored before
                        // getInvoice is deleted. Both paths end with the document's Total stored
                        // under totalDocument.
                        totalDocument = Convert.ToDecimal(Factura.Total);
                        CrossSecureStorage.Current.SetValue("totalDocument", totalDocument.ToString());
                        CrossSecureStorage.Current.DeleteKey("getInvoice");
                    }
                    else
                    {
                        // In the blank path there is no document to load. Only the catalogues are
                        // fetched and the saved selections restored; customer, totals, products
                        // and other charges are not touched.
                        TypePay = new ObservableCollection<TipoDePago>
                    {
                        new TipoDePago { value = 1, descripcion = "Contado" },
                        new TipoDePago { value = 0, descripcion = "Crédito" },
                        new TipoDePago { value = 2, descripcion = "IVA a crédito 90 días" },
                        new TipoDePago { value = 3, descripcion = "Consignación" },
                        new TipoDePago { value = 4, descripcion = "Apartado" },
                        new TipoDePago { value = 5, descripcion = "Arrendamiento con opción de compra" },
                        new TipoDePago { value = 6, descripcion = "Arrendamiento en función financiera" },
                        new TipoDePago { value = 7, descripcion = "Cobro a favor de un tercero" },
                        new TipoDePago { value = 8, descripcion = "Servicios prestados al estado" },
                        new TipoDePago { value = 10, descripcion = "Venta a crédito en IVA hasta 90 días (Artículo 27, LIVA)" },
                        new TipoDePago { value = 14, descripcion = "Arrendamiento Operativo" },
                        new TipoDePago { value = 15, descripcion = "Arrendamiento Financiero" }
                        };

                        Moneda moneda = new Moneda
                        {
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };

                        // The coin catalogue is loaded so the stored indexTipoMoneda can be
                        // applied to it below.
                        ListCoins = new ObservableCollection<Moneda>(await moneda.GetCoins());

                        ActividadEconomica activityEconomic = new ActividadEconomica
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };

                        // Same activity rule: the last entry if it is named exactly "Actividad
                        // Principal", otherwise the first. An empty list throws into the catch.
                        ActivityEconomic = new ObservableCollection<gen_actividadesEconomicas>(await activityEconomic.GetActividadEconomica());
                        int position = ActivityEconomic.Count() - 1;
                        string description = ActivityEconomic[position].descripcion;

                        if (description == "Actividad Principal")
                        {
                            SelectedActivityEconomic = ActivityEconomic[position];
                        }
                        else
                        {
                            SelectedActivityEconomic = ActivityEconomic[0];
                        }

                        FormaDePago methodPayment = new FormaDePago
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };

                        // The payment methods must be loaded before the indexFormaPago position is
                        // applied to them below.
                        MethodPayment = new ObservableCollection<FormaDePago>(await methodPayment.GetFormaDePago());

                        /****IMPUESTOS*****/

                        Impuestos taxes = new Impuestos
                        {
                            Cia_id = long.Parse(Cia_id),
                            Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                        };
                        // In this path the taxes are not assigned to the listTaxes member. They
                        // are serialized and stored under the listTaxes storage key. The local
                        // string named listTaxes hides the member of the same name inside this
                        // block.
                        var Taxes = await taxes.GetTaxes();

                        string listTaxes = JsonConvert.SerializeObject(Taxes);
                        CrossSecureStorage.Current.SetValue("listTaxes", listTaxes);

                        // typeChange is refreshed only when a rate is stored. typeChangeCalculate
                        // is not set on this path.
                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("tipoCambio")))
                        {
                            string jsonTypeChange = CrossSecureStorage.Current.GetValue("tipoCambio");
                            typeChange = jsonTypeChange;
                        }

                        // The stored coin position must fit the fetched list or the indexer
                        // throws. With no stored position, the coin whose moneda_id is "CRC" is
                        // chosen and its position saved. If no coin has that id, FirstOrDefault
                        // gives null, IndexOf stores "-1" and SelectedCoin is null.
                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("indexTipoMoneda")))
                        {
                            string jsonTypeCoin = CrossSecureStorage.Current.GetValue("indexTipoMoneda");
                            SelectedCoin = ListCoins[Convert.ToInt32(jsonTypeCoin)];
                        }
                        else
                        {
                            string jsonTipoMoneda = "CRC";

                            Moneda monedaColones = ListCoins.Where(x => x.moneda_id.Equals(jsonTipoMoneda)).FirstOrDefault();

                            CrossSecureStorage.Current.SetValue("indexTipoMoneda", ListCoins.IndexOf(monedaColones).ToString());
                            SelectedCoin = monedaColones;
                        }

                        // The payment method is restored by stored position, or position 0 is
                        // selected and saved as the default.
                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("indexFormaPago")))
                        {
                            string jsonMethodPayment = CrossSecureStorage.Current.GetValue("indexFormaPago");
                            SelectedMethodPayment = MethodPayment[Convert.ToInt32(jsonMethodPayment)];
                        }
                        else
                        {
                            string jsonMethodPayment = "0";
                            CrossSecureStorage.Current.SetValue("indexFormaPago", jsonMethodPayment);
                            SelectedMethodPayment = MethodPayment[Convert.ToInt32(jsonMethodPayment)];
                        }

                        // The payment type is restored by stored position, or position 0 (Contado)
                        // is selected and saved as the default.
                        if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("indexTipoPago")))
                        {
                            string jsonMethodPayment = CrossSecureStorage.Current.GetValue("indexTipoPago");
                            SelectedTypePay = TypePay[Convert.ToInt32(jsonMethodPayment)];
                        }
                        else
                        {
                            string jsonMethodPayment = "0";
                            CrossSecureStorage.Current.SetValue("indexTipoPago", jsonMethodPayment);
                            SelectedTypePay = TypePay[Convert.ToInt32(jsonMethodPayment)];
                        }
                    }
                    
                }
                }
            }
            catch (Exception)
            {
                // Every exception from any path lands here after the loading dialog has closed,
                // and the same localized error is shown. Properties assigned and keys written
                // before the failure keep their values.
                await Application.Current.MainPage.DisplayAlert(Helpers.Languages.Error, Helpers.Languages.ErrorLoadingData, Helpers.Languages.Accept);
            }
        }
    }
}
