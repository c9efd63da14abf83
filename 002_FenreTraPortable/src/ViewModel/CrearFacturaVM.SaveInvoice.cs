/*
 * Builds a sales document (an invoice, or another type set through tipoDocumento) from the
 * customer and product lines kept in CrossSecureStorage plus the view model's bound state, and
 * posts it to the server. saveInvoice reads and checks the stored customer and product lines. It
 * maps each line to a detail with its taxes and exoneration data, then assembles the header, one
 * payment line, the contingency data and other charges into a positional list for PostInvoce.
 * After a successful post it may update a proforma, calls ClearValues to wipe the stored keys and
 * reset the form, and may download and show the PDF. GetCalculateAmount applies a percentage to
 * the stored subtotal minus discount.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Interfaces;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Acr.UserDialogs;
using FenreTra.Portable.Views;

namespace FenreTra.Portable.ViewModel
{
    public partial class CrearFacturaVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The header's document type: FC invoice, TQ ticket (CrearTiqueteVM).
        /// </summary>
        protected string tipoDocumento = "FC";

        #region Methods
        /// <summary>
        /// Save the Values in the database
        /// </summary>
        private async void saveInvoice()
        {
            #region
            // The customer must come first: without a non-empty "datosCliente" entry the method
            // shows an error and returns before ValidateData runs, so nothing else is read or
            // posted. The stored JSON replaces this empty Cliente.
            FenreTra.Portable.Models.Cliente customerData = new FenreTra.Portable.Models.Cliente();
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosCliente", null)))
            {
                var json = CrossSecureStorage.Current.GetValue("datosCliente", null);
                customerData = JsonConvert.DeserializeObject<FenreTra.Portable.Models.Cliente>(json);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectCustomer, Languages.Accept);
                return;
            }
            // A false result ends the method here, before the product lines are read and before
            // the loading dialog opens.
            bool isValid = await ValidateData();
            if (!isValid)
            {
                return;
            }
            // listproducts is a field, so the deserialized lines stay on the view model until
            // ClearValues replaces them. Only a missing or empty key is rejected. A stored "[]"
            // deserializes to an empty list, the loops below do nothing, and the document goes on
            // with no detail lines.
            listproducts = new List<Producto>();
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("listaProductosDocumento", null)))
            {
                var jsonListaProductos = CrossSecureStorage.Current.GetValue("listaProductosDocumento", null);
                listproducts = JsonConvert.DeserializeObject<List<Producto>>(jsonListaProductos);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDetailLine, Languages.Accept);
                return;
            }
            // The loading dialog is disposed when control leaves this block, so every return
            // inside it, including those in the catch blocks, also closes the dialog.
            using (UserDialogs.Instance.Loading(Languages.Create))
            {                
                // Declared before the try so it is in scope while the header is built; it stays 0
                // unless the sum further down succeeds.
                var exentoValue = 0.0;
                try
                {

                    var listaDetalles = new List<ModeloDocumentoDetalleFyT>();

                    // All lines are checked before any detail is built, so one line without
                    // segundo_codigo stops the whole document. The message names the first such
                    // line and nothing is posted.
                    foreach (var products in listproducts)
                    {
                        if (string.IsNullOrEmpty(products.segundo_codigo))
                        {
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, "Debe incluir el código Cabys en la línea " + products.nombre, Languages.Accept);
                            return;
                        }
                    }

                    foreach (var products in listproducts)
                    {
                        // Each product gets its own tax list. It always holds the main tax and,
                        // when present, a second entry for the special tax.
                        List<ModeloDocumentoImpuesto> listTaxe = new List<ModeloDocumentoImpuesto>();
                        var taxe = new ModeloDocumentoImpuesto();
                        // Int64.Parse throws on a null or non-numeric impuesto_id. The outer catch
                        // then shows the generic document error, so one bad line aborts the save.
                        taxe.impuesto_id = Int64.Parse(products.impuesto_id);
                        taxe.monto = Convert.ToSingle(products.lineaimpuesto);
                        taxe.codigo = products.codigoImpuesto;
                        taxe.monto_exonerado = Convert.ToSingle(products.monto_exonerado);

                        listTaxe.Add(taxe);

                        // The special tax is sent with monto 0. Its line amount goes into
                        // montoImpuestoAsumidoEmisorFabrica instead, together with the unit,
                        // proportion, percentage and volume values that describe it.
                        if (products.impuestoEspecial_id != null)
                        {
                            var taxeEspecial = new ModeloDocumentoImpuesto();
                            taxeEspecial.impuesto_id = Int64.Parse(products.impuestoEspecial_id);
                            taxeEspecial.monto = 0;
                            taxeEspecial.montoImpuestoAsumidoEmisorFabrica = Convert.ToSingle(products.lineaimpuestoEspecial);
                            taxeEspecial.codigo = products.codigoImpuestoEspecial;
                            taxeEspecial.CantidadUnidadMedida = products.cantidadUnidadMedida;
                            taxeEspecial.ImpuestoUnidad = products.impuestoUnidad;
                            taxeEspecial.Porcentaje = products.porcentaje;
                            taxeEspecial.Proporcion = products.proporcion;
                            taxeEspecial.VolumenUnidadConsumo = products.volumenUnidadConsumo;

                            listTaxe.Add(taxeEspecial);
                        }
                        var product = new ModeloDocumentoDetalleFyT();

                        product.producto_id = Int64.Parse(products.producto_id);
                        product.unidad_id = products.unidad_id;
                        product.registroMedicamento = products.registroMedicamento;
                        product.formaFarmaceutica = products.formaFarmaceutica;

                        // A gift line (regalia) is sent with price 0, while regaliaPrecio below
                        // still carries the stored gift price, so the value is kept apart from the
                        // charged price.
                        if (products.regalia)
                        {
                            product.precio = 0;
                        }
                        else
                        {
                            product.precio = Convert.ToSingle(products.precio);
                        }

                        product.regaliaPrecio = Convert.ToSingle(products.regaliaPrecio);
                        product.cantidad = products.cantidad;
                        product.nombre = products.nombre;
                        product.gen_producto = new ModeloDocumentoDetalleProducto { segundo_codigo = products.segundo_codigo };

                        // Each exoneration field is copied only when the product has a non-empty
                        // value; otherwise the detail keeps whatever default
                        // ModeloDocumentoDetalleFyT gives it.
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

                        if (products.exoneracion_nombre_institucion_codigo != null && products.exoneracion_nombre_institucion_codigo != "")
                        {
                            product.exoneracion_nombre_institucion_codigo = products.exoneracion_nombre_institucion_codigo;
                        }

                        if (products.exoneracion_nombre_institucion != null && products.exoneracion_nombre_institucion != "")
                        {
                            product.exoneracion_nombre_institucion = products.exoneracion_nombre_institucion;
                        }

                        // The exonerated amount is sent as text, and only when it is positive. A
                        // zero or negative amount leaves the field unset.
                        if (products.monto_exonerado > 0)
                        {
                            product.exoneracion_monto_exoneracion = products.monto_exonerado.ToString();
                        }

                        if (products.exoneracion_articulo != null)
                        {
                            product.exoneracion_articulo = products.exoneracion_articulo.ToString();
                        }

                        if (products.exoneracion_inciso != null)
                        {
                            product.exoneracion_inciso = products.exoneracion_inciso.ToString();
                        }

                        // A null description is sent as an empty string rather than null.
                        if (products.descripcion == null)
                        {
                            product.descripcion = "";
                        }
                        else
                        {
                            product.descripcion = products.descripcion;
                        }

                        // Per-line exento is always 0 and descuentoDescripcion always empty. The
                        // exempt amount is totalled for the header only, after this loop.
                        product.descuento = Convert.ToSingle(products.descuento);
                        product.descuentoDescripcion = "";
                        product.exento = 0;

                        // A line percentage counts only when the exoneration was not chosen as
                        // "Cliente"; it is then divided by 13 and multiplied by 100. Example:
                        // "6.5" becomes "6,5" under es-CR, parses to 6.5, and 6.5 / 13 × 100 = 50.
                        // The dot is swapped for a comma under es-CR because Convert.ToDecimal
                        // parses with the current culture.
                        if (products.porcentajeExoneracion != null && products.porcentajeExoneracion != "" && products.exoneracion_selecionada != "Cliente")
                        {
                            if(CrossSecureStorage.Current.GetValue("Language", null) == "es-CR")
                            {
                                product.porcentajeExoneracion = ((System.Convert.ToDecimal(products.porcentajeExoneracion.Replace(".", ",")) / 13) * 100);
                            }
                            else
                            {
                                product.porcentajeExoneracion = ((System.Convert.ToDecimal(products.porcentajeExoneracion) / 13) * 100);
                            }
                        }
                        else
                        {
                            // Otherwise the product's exoneracion_porcentaje_compra is used
                            // unchanged, with the same dot-to-comma swap under es-CR: "25" gives
                            // 25. If both sources are empty, porcentajeExoneracion keeps its
                            // default.
                            if (products.exoneracion_porcentaje_compra != null && products.exoneracion_porcentaje_compra != "")
                            {

                                if (CrossSecureStorage.Current.GetValue("Language", null) == "es-CR")
                                {
                                    product.porcentajeExoneracion = (System.Convert.ToDecimal(products.exoneracion_porcentaje_compra.Replace(".", ",")));
                                }
                                else
                                {
                                    product.porcentajeExoneracion = (System.Convert.ToDecimal(products.exoneracion_porcentaje_compra));
                                }
                            }
                        }



                        // A line whose impuesto_id is "0" is sent with an empty tax list. This
                        // also drops any special tax built above for that line.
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
                    // The header's exempt total is the sum of lineaSubTotal over the lines whose
                    // codigo is "10". With no such lines the sum is 0.
                    exentoValue = System.Convert.ToDouble(listproducts.Where(l => l.codigo == "10").Sum(p => p.lineaSubTotal));


                    var contacts = new FenreTra.Portable.Models.Contactos();
                    contacts.Cia_id = long.Parse(Cia_id);
                    contacts.Token = CrossSecureStorage.Current.GetValue("tokenFCL", null);
                    // The customer's contacts are fetched from the server with the company id and
                    // stored token. A failure here throws into the outer catch, so the document is
                    // not posted.
                    ObservableCollection<Contactos> listContacts = new ObservableCollection<Contactos>(await contacts.GetContacts(customerData.Cliente_id.ToString()));

                    // The recipient string starts with the form's Email and appends each contact's
                    // email after a semicolon. With Email E and contacts C1 and C2 it becomes
                    // "E;C1;C2". The string is later passed to the PDF report call.
                    listEmails = Email;
                    foreach (Contactos item in listContacts)
                    {
                        listEmails = listEmails + ";" + item.email;
                    }

                    // With no contacts the string is set back to Email, which the loop above left
                    // unchanged anyway.
                    if (listContacts.Count == 0)
                    {
                        listEmails = Email;
                    }


                    var dateCustomer = "";

                    // A customer without an exoneration emission date is sent the fixed date
                    // string below rather than null or an empty string.
                    if (customerData.exoneracion_fecha_emision == null || customerData.exoneracion_fecha_emision == "")
                    {
                        dateCustomer = "1900 - 01 - 01";
                    }
                    else
                    {
                        dateCustomer = customerData.exoneracion_fecha_emision;
                    }

                    // Null exoneration text fields on the customer are set to empty strings before
                    // they are copied into the header.
                    if (customerData.exoneracion_numero_documento == null)
                    {
                        customerData.exoneracion_numero_documento = "";
                    }
                    if (customerData.exoneracion_nombre_institucion == null)
                    {
                        customerData.exoneracion_nombre_institucion = "";
                    }
                    if (customerData.exoneracion_tipo_documento == null)
                    {
                        customerData.exoneracion_tipo_documento = "";
                    }

                    // The customer's purchase exoneration percentage gets the same dot-to-comma
                    // swap under es-CR. If the customer has none, the value stays null, and
                    // Convert.ToDecimal of a null string gives 0 in the header.
                    var exonerationTemporal = "";

                    if (CrossSecureStorage.Current.GetValue("Language", null) == "es-CR")
                    {
                        exonerationTemporal = customerData.exoneracion_porcentaje_compra?.Replace(".", ",");
                    }
                    else
                    {
                        exonerationTemporal = customerData.exoneracion_porcentaje_compra;
                    }


                    // Header fields come partly from the stored customer and partly from bound
                    // properties. Int32.Parse(daysCredit) throws on non-numeric text, and a
                    // missing payment type is sent as "1". The additional reference list is built
                    // only when the selected payment type's value is 3; otherwise it is null.
                    var factura = new ModeloDocumentoEncabezadoFyT()
                    {
                        #region

                        moneda_id = SelectedCoin.moneda_id,
                        cliente_id = customerData.Cliente_id,
                        tipoCambio = Convert.ToSingle(typeChange),
                        documentoTipo = SelectedTypePay == null ? "1" : SelectedTypePay.value.ToString(),
                        diasCredito = Int32.Parse(daysCredit),
                        tipo = tipoDocumento,
                        clienteNombre = Name,
                        clienteIdentificacion = Id,
                        clienteIdentificacionTipo = SelectTypeId.id,
                        clienteTelefono = customerData.telefonos,
                        clienteMovilSms = null,
                        clienteDireccion = customerData.direccion,
                        clienteEmail = customerData.email,
                        observacion = observation,
                        subTotal = Convert.ToSingle(subTotal),
                        descuento = Convert.ToSingle(discountTotal),
                        exento = Convert.ToSingle(exentoValue),
                        impuesto = Convert.ToSingle(taxeTotal),

                        exoneracion_tipo_documento = customerData.exoneracion_tipo_documento,
                        exoneracion_numero_documento = customerData.exoneracion_numero_documento,
                        exoneracion_nombre_institucion = customerData.exoneracion_nombre_institucion,
                        exoneracion_fecha_emision = dateCustomer,

                        exoneracion_porcentaje_compra = Convert.ToDecimal(exonerationTemporal),

                        doc_FacturaDetalle = listaDetalles,
                        #endregion

                        informacionReferenciaAdicionales = (SelectedTypePay != null && SelectedTypePay.value == 3) ? new List<ModeloInformacionReferenciaAdicionales>()
                        {
                            #region
                            new ModeloInformacionReferenciaAdicionales()
                            {
                                // The single reference entry carries IvaInvoiceOnCredit and the
                                // device's current time. ClearValues resets IvaInvoiceOnCredit
                                // after a successful save.
                                numero = IvaInvoiceOnCredit,
                                fecha = DateTime.Now,
                                tipoContingencia = "01",
                                razon = "Recibo IVA Crédito",
                                codigo = "04" // tipo de código de referencia
                            }
                            #endregion
                        } : null,
                        usuario_id = Convert.ToInt32(CrossSecureStorage.Current.GetValue("userFCL", null)),
                        ivaDevuelto = ivaDevuelto,
                        codigoActividad = SelectedActivityEconomic.codigo
                    };

                    // The whole document total (totalDocumentShow) is paid with the one selected
                    // method, with an empty reference. No split payments are built here.
                    var listMethodPayment = new List<ModeloFormaDePago>
                    {
                        #region
                        new ModeloFormaDePago()
                        {
                            formaPago_id = SelectedMethodPayment.formaPago_id,
                            monto = Convert.ToSingle(totalDocumentShow),
                            nombre = SelectedMethodPayment.nombre,
                            referencia = ""
                        }
                        #endregion
                    };

                    // DateTime.Parse throws when DataContingency.date is missing or unparseable.
                    // The outer catch then shows the document error before anything is posted.
                    DateTime fechaContigencia = DateTime.Parse(DataContingency.date);

                    var contingency = new ModeloContigencia()
                    {
                        numero = DataContingency.number,
                        fecha = DataContingency.date,
                        tipoContingencia = DataContingency.typeContingency,
                        codigo = DataContingency.codeContingency,
                        razon = DataContingency.reason
                    };

                    // Other charges are rebuilt from the "datosOtrosCargos" JSON. Without that key
                    // the list is sent empty. facturaEncabezado_id is 0 because the header has no
                    // id before it is posted.
                    var listOtherCharges = new List<ModeloOtrosCargos>();
                    if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosOtrosCargos", null)))
                    {
                        DataOtherCharges = JsonConvert.DeserializeObject<List<OtherCharges>>(CrossSecureStorage.Current.GetValue("datosOtrosCargos", null));
                        foreach (OtherCharges item in DataOtherCharges)
                        {
                            ModeloOtrosCargos modeloOtrosCargos = new ModeloOtrosCargos();
                            modeloOtrosCargos.cia_id = long.Parse(Cia_id);
                            modeloOtrosCargos.facturaEncabezado_id = 0;
                            modeloOtrosCargos.detalle = item.detalle;
                            modeloOtrosCargos.tipoDocumento = item.tipoDocumento;
                            modeloOtrosCargos.porcentaje = item.porcentaje;


                            // For USD documents each charge is converted to dollars, rounded to 2
                            // decimals and converted back. Example: 1000 at a rate of 540.25 gives
                            // 1000 / 540.25 = 1.85099…, rounded to 1.85, times 540.25 = 999.4625.
                            // decimal.Round without a mode rounds half to even.
                            if (CrossSecureStorage.Current.GetValue("selectedCoin", null) == "USD")
                            {
                                decimal valueTemporal = Convert.ToDecimal(typeChangeCalculate);
                                modeloOtrosCargos.montoCargo = (decimal.Round((item.montoCargo / valueTemporal), 2)) * valueTemporal;
                            }
                            else
                            {
                                modeloOtrosCargos.montoCargo = item.montoCargo;
                            }

                            
                            // Third-party data is copied only when both the name and the identity
                            // number are present. Otherwise all three third-party fields are sent
                            // as empty strings, never null.
                            if (item.nombreTercero != null && item.numeroIdentidadTercero != null)
                            {
                                modeloOtrosCargos.nombreTercero = item.nombreTercero;
                                modeloOtrosCargos.numeroIdentidadTercero = item.numeroIdentidadTercero;
                                modeloOtrosCargos.tipoIdentificacionTercero = item.tipoIdentificacionTercero;
                            }
                            else
                            {
                                modeloOtrosCargos.nombreTercero = "";
                                modeloOtrosCargos.numeroIdentidadTercero = "";
                                modeloOtrosCargos.tipoIdentificacionTercero = "";
                            }

                            // A null tipoDocumentoOtros is sent as an empty string.
                            if (item.tipoDocumentoOtros != null && item.tipoDocumentoOtros != null)
                            {
                                modeloOtrosCargos.tipoDocumentoOtros = item.tipoDocumentoOtros;
                            }
                            else
                            {
                                modeloOtrosCargos.tipoDocumentoOtros = "";
                            }

                            listOtherCharges.Add(modeloOtrosCargos);
                        }
                    }

                    // A fresh GUID is generated on each save attempt and sent as one of the posted
                    // entries.
                    Guid guid = Guid.NewGuid();

                    // The post body is a list of entries identified only by their position.
                    // Reordering, inserting or removing an entry shifts every later slot. Some
                    // entries are objects, and others are raw stored strings or values already
                    // serialized to JSON text.
                    List<object> ListJsonNewPostInvoice = new List<object>();
                    ListJsonNewPostInvoice.Add(CrossSecureStorage.Current.GetValue("ciaFCL", null));
                    ListJsonNewPostInvoice.Add(factura);
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(CrossSecureStorage.Current.GetValue("ciaNombreFCL", null)));
                    ListJsonNewPostInvoice.Add(listMethodPayment);
                    ListJsonNewPostInvoice.Add(CrossSecureStorage.Current.GetValue("ciaIdentificacion", null));
                    ListJsonNewPostInvoice.Add(contingency);
                    ListJsonNewPostInvoice.Add(listOtherCharges);
                    // The warehouse id is sent only when AfectaInventarios is set; otherwise 0.
                    // BodegaSelect must be non-null in the first case.
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(AfectaInventarios?BodegaSelect.idBodega:0));
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(guid));
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(false));

                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject("013"));
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(false));
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(false));

                    ListJsonNewPostInvoice.Add("");
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(false));
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject("013"));
                    ListJsonNewPostInvoice.Add(JsonConvert.SerializeObject(true));
                    var json = JsonConvert.SerializeObject(ListJsonNewPostInvoice);

                    var invoice = new FenreTra.Portable.Models.Factura();
                    invoice.Cia_id = long.Parse(Cia_id);
                    invoice.Token = CrossSecureStorage.Current.GetValue("tokenFCL", null);

                    // A failed response with no object shows the error and returns before the
                    // proforma update, ClearValues or the PDF, so the form keeps its data for
                    // another attempt.
                    var response = await invoice.PostInvoce<List<object>>(ListJsonNewPostInvoice);

                    if (!response.Ok && response.Obj == null)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDocumentMessage, Languages.Accept);
                        return;
                    }

                    // When the document came from a proforma, its stored id is parsed and the
                    // server is asked to update that proforma's status. The response is not
                    // checked, and a failure here throws into the outer catch after the document
                    // was already posted.
                    if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("proformaEncabezado", null)))
                    {
                        var proformaEncabezado_id = Int64.Parse(CrossSecureStorage.Current.GetValue("proformaEncabezado", null));
                        var invoiceProformaRequest = new FenreTra.Portable.Models.Proforma();
                        invoiceProformaRequest.Cia_id = long.Parse(Cia_id);
                        invoiceProformaRequest.Token = CrossSecureStorage.Current.GetValue("tokenFCL", null);
                        var responseRequest = await invoiceProformaRequest.GetUpdateStatusProforma(proformaEncabezado_id);

                    }

                    // The stored keys and form are cleared before the success message and before
                    // the PDF step, so a later PDF failure does not bring the entered data back.
                    ClearValues();
                    // The message depends on tipoDocumento: "TQ" gets the ticket text, and every
                    // other value gets the invoice text.
                    await Application.Current.MainPage.DisplayAlert(Languages.Message, tipoDocumento == "TQ" ? Languages.MessageResponseNewTicket : Languages.MessageResponseNewInvoice, Languages.Accept);
                    // The PDF is requested only when the returned estado is 3 or more.
                    // response.Obj must be non-null here.
                    if (response.Obj.estado >= 3)
                    {
                        string name = "Factura_" + System.Guid.NewGuid().ToString() + ".pdf";
                        var format = String.Empty;

                        // The report format is "ReporteFactura2" when no "defaultFormart" value is
                        // stored, and "ReporteFacturaPos" for any stored value.
                        if (String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("defaultFormart", null)))
                        {
                            format = "ReporteFactura2";
                        }
                        else
                        {
                            format = "ReporteFacturaPos";
                        }

                        try
                        {
                            // The report request gets the semicolon-joined recipients plus the
                            // document, series, branch and terminal ids returned by the post.
                            byte[] PDF = await invoice.GetReportPDFFormat(listEmails, response.Obj.idDocSeleccionado, format, response.Obj.serie_id, response.Obj.sucursal_id, response.Obj.terminal_id, false);

                            // A null PDF is reported as a PDF error. The document itself is
                            // already saved and the form is already cleared at this point.
                            if (PDF == null)
                            {
                                IsRunning = false;
                                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessagePdf, Languages.Accept);
                                return;
                            }
                            else
                            {
                                // The platform IFiles service writes the bytes under the
                                // GUID-based name. The returned location is stored under
                                // "filePDF", shown to the user, and the viewer page is pushed with
                                // the same bytes.
                                var file = DependencyService.Get<IFiles>().DownloadPdfFile(PDF, name);
                                CrossSecureStorage.Current.SetValue("filePDF", file);
                                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseDownloadInvoicePDF + file, Languages.Accept);
                                await Application.Current.MainPage.Navigation.PushAsync(new PdfViewerPage(PDF));
                            }
                        }
                        catch (Exception ex)
                        {
                            // PDF errors are caught here, so the outer catch does not report a
                            // document that was already saved as a failed document.
                            IsRunning = false;
                            await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessagePdf, Languages.Accept);
                            return;
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any exception before or during the post, such as a parse failure or a
                    // network error, ends up here with the generic document error, after the
                    // loading dialog's using block has been left.
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDocumentMessage, Languages.Accept);
                    return;
                }
            }
            #endregion            
        }

        /// <summary>
        /// Clear all de values in the database
        /// </summary>
        private void ClearValues()
        {
            // Removes every storage key that the document form reads, including the customer,
            // product lines, other charges, contingency, proforma id and IVA invoice keys. The
            // next saveInvoice call therefore sees no customer and no lines until they are entered
            // again.
            CrossSecureStorage.Current.DeleteKey("clienteNombre");
            CrossSecureStorage.Current.DeleteKey("nombreProducto");
            CrossSecureStorage.Current.DeleteKey("codigoProducto");
            CrossSecureStorage.Current.DeleteKey("precioProducto");
            CrossSecureStorage.Current.DeleteKey("listaProductosDocumento");
            CrossSecureStorage.Current.DeleteKey("descuentoTotal");
            CrossSecureStorage.Current.DeleteKey("subTotal");
            CrossSecureStorage.Current.DeleteKey("totalDocumento");
            CrossSecureStorage.Current.DeleteKey("impuestoTotal");
            CrossSecureStorage.Current.DeleteKey("impuestoTotalEspecial");
            CrossSecureStorage.Current.DeleteKey("indexFormaPago");
            CrossSecureStorage.Current.DeleteKey("indexTipoMoneda");
            CrossSecureStorage.Current.DeleteKey("indexTipoPago");
            CrossSecureStorage.Current.DeleteKey("indexActividadEconomica");
            CrossSecureStorage.Current.DeleteKey("datosCliente");
            CrossSecureStorage.Current.DeleteKey("productoUnidad_id");
            CrossSecureStorage.Current.DeleteKey("producto_id");
            CrossSecureStorage.Current.DeleteKey("tipoCambio");
            CrossSecureStorage.Current.DeleteKey("observation");
            CrossSecureStorage.Current.DeleteKey("ivaDevuelto");
            // "SizeRowProduct" is rewritten rather than deleted, with the same 135 that the
            // SizeRowProduct property gets further down.
            CrossSecureStorage.Current.SetValue("SizeRowProduct", "135");
            CrossSecureStorage.Current.DeleteKey("proformaEncabezado");
            CrossSecureStorage.Current.DeleteKey("datosProducto");
            CrossSecureStorage.Current.DeleteKey("datosExoneracion");
            CrossSecureStorage.Current.DeleteKey("datosContingencia");
            CrossSecureStorage.Current.DeleteKey("datosOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("totalOtrosCargos");
            CrossSecureStorage.Current.DeleteKey("typeChangeConfirmation");
            CrossSecureStorage.Current.DeleteKey("clienteDescuento");
            CrossSecureStorage.Current.DeleteKey("clienteExoneracion");
            CrossSecureStorage.Current.DeleteKey("InvoiceIVANumber");
            CrossSecureStorage.Current.DeleteKey("InvoiceIVAConsecutive");
            // The IVA credit reference used by the header's additional reference entry is cleared
            // together with its id.
            IvaInvoiceOnCredit = "";
            ivaInvoiceId = 0;
            listproducts = new List<Producto>();
            // Indexing [0] throws if any of these option lists is empty, so they must be loaded
            // before a document is saved.
            SelectedActivityEconomic = ActivityEconomic[0];
            SelectedMethodPayment = MethodPayment[0];
            SelectedTypePay = TypePay[0];
            // Colones ("CRC") becomes the selected currency. Single throws unless exactly one
            // entry has that id, and the index of that entry is stored under "indexTipoMoneda" as
            // text.
            SelectedCoin = ListCoins.FirstOrDefault(a => a.moneda_id == "CRC");
            var indexTipoMoneda = ListCoins.IndexOf(ListCoins.Single(a => a.moneda_id == "CRC"));
            CrossSecureStorage.Current.SetValue("indexTipoMoneda", indexTipoMoneda.ToString());
            observation = string.Empty;
            IsCoinEnabled = true;
            IsTypeChange = false;
            ListInvoicesProducts = new ObservableCollection<Producto>();
            discountTotal = 0;
            subTotal = 0;
            daysCredit = "0";
            totalDocument = 0;
            otherCharges = 0;
            taxeTotal = 0;
            discountTotalShow = 0;
            subTotalShow = 0;
            totalDocumentShow = 0;
            otherChargesShow = 0;
            taxeTotalShow = 0;
            nameCustomer = string.Empty;
            Name = string.Empty;
            Email = string.Empty;
            ivaDevuelto = 0;
            ivaDevueltoShow = 0;
            IsCustomerSelected = false;
            // The exchange rate goes back to "1", matching the colones default selected above.
            typeChange = "1";
            SizeRowProduct = 135;
            SizeRowCustomer = 245;
            RegistroMedicamento = string.Empty;
            VIN = string.Empty;
            CantidadUnidadMedida = string.Empty;
            Proporcion = string.Empty;
            Porcentaje = string.Empty;
            ImpuestoUnidad = string.Empty;
            Volumen = string.Empty;
            // The null-conditional keeps this from throwing when the pharmaceutical form list was
            // never loaded; the selection then becomes null.
            SelectedFormaFarmaceutica = ListFormaFarmaceutica?.FirstOrDefault();
            DescountCustomer = "";
            ExonerationCustomer = "";
        }

        /// <summary>
        /// Calculate the amount
        /// </summary>
        /// <param name="dataPercent"></param>
        /// <returns></returns>
        private decimal GetCalculateAmount(decimal dataPercent)
        {
            // These locals hide the view model's discountTotal and subTotal members. The values
            // come only from storage, and a missing key counts as 0.
            decimal discountTotal = 0;
            decimal subTotal = 0;
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("descuentoTotal", null)))
            {
                // Convert.ToDecimal parses the stored text with the current culture and throws on
                // text it cannot read.
                discountTotal = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("descuentoTotal", null));
            }

            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("subTotal", null)))
            {
                subTotal = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("subTotal", null));
            }

            // The percentage is applied to the subtotal after the discount. Example: subtotal
            // 10000, discount 500 and dataPercent 13 give (10000 − 500) × 0.13 = 1235. With both
            // keys missing the result is 0.
            decimal porcentual = dataPercent / 100;
            decimal configuration = (subTotal - discountTotal) * porcentual;
            return configuration;
        }
    }
    #endregion
}
