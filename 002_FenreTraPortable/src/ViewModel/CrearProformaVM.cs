/*
 * Builds a quote from the invoice editor's inherited form values plus the customer and product
 * lines held in secure storage, and posts it either as a new quote or as an edit of an existing
 * one. The constructor fixes the quote id once from the inherited Proforma. That id then picks the
 * title, the busy label, the server call and the success message. SaveProforma first checks the
 * stored customer and lines. It then maps each stored Producto to a ProformaDetalle with its tax
 * and exoneration data, sends the quote with the company and token, and on success returns to the
 * previous page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// The quote editor (CreateProformaPage): customer, currency, lines and other charges of the
    /// invoice editor, saved as a new quote or, when opened to edit one ("getProformaInvoice",
    /// which the loading step reads into Proforma), over that quote.
    /// </summary>
    public class CrearProformaVM : CrearFacturaVM
    {
        /// <summary>
        /// The quote being edited; 0 for a new one.
        /// </summary>
        readonly long proformaEncabezado_id;

        public string Title { get; }
        public Command saveProformaCommand { get; set; }

        public CrearProformaVM()
        {
            // The id is read once, at construction. When the inherited Proforma is null the id is
            // 0, and every later branch then treats the editor as creating a new quote.
            proformaEncabezado_id = Proforma?.proformaEncabezado_id ?? 0;
            Title = proformaEncabezado_id == 0 ? Languages.CreateProforma : Languages.EditProforma;
            saveProformaCommand = new Command(SaveProforma);
        }

        async void SaveProforma()
        {
            // The customer and lines are read as JSON at save time, so what gets saved is whatever
            // these keys hold at that moment.
            string jsonCustomer = CrossSecureStorage.Current.GetValue("datosCliente", null);
            string jsonProducts = CrossSecureStorage.Current.GetValue("listaProductosDocumento", null);
            // A missing or empty customer key stops the save before any dialog or server call.
            if (string.IsNullOrEmpty(jsonCustomer))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorSelectCustomer, Languages.Accept);
                return;
            }
            // A missing products key becomes an empty list, so the count check below reports it in
            // the same way as an empty JSON array.
            List<Producto> products = string.IsNullOrEmpty(jsonProducts) ? new List<Producto>() : JsonConvert.DeserializeObject<List<Producto>>(jsonProducts);
            if (products.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDetailLine, Languages.Accept);
                return;
            }
            Reply<long> res;
            // The loading dialog lasts only for the using block. The server's result is shown
            // after the dialog is dismissed.
            using (UserDialogs.Instance.Loading(proformaEncabezado_id == 0 ? Languages.Create : Languages.Edit))
            {
                try
                {
                    // Any exception up to and including the post lands in the catch and shows the
                    // generic document error. That includes malformed JSON and a producto_id or
                    // impuesto_id that long.Parse cannot read. For the exoneration percent, the
                    // customer's purchase percentage is used when exoneracion_selecionada is
                    // "Cliente", otherwise the line's own. Text that does not parse with the
                    // invariant culture gives 0, for example "13" gives 13 and "abc" gives 0. A
                    // line whose impuesto_id is empty or "0" gets no tax entry.
                    Cliente customer = JsonConvert.DeserializeObject<Cliente>(jsonCustomer);
                    // Amounts are kept in colones; Total is in the quote's currency, as the server sends it back.
                    Proforma proforma = new Proforma
                    {
                        proformaEncabezado_id = proformaEncabezado_id,
                        cliente_id = customer.Cliente_id,
                        clienteNombre = Name,
                        clienteIdentificacion = Id,
                        clienteIdentificacionTipo = SelectTypeId?.id,
                        clienteTelefono = customer.telefonos,
                        clienteEmail = Email,
                        clienteDireccion = customer.direccion,
                        moneda_id = SelectedCoin.moneda_id,
                        tipoCambio = typeChangeCalculate,
                        observacion = observation,
                        subTotal = subTotal,
                        descuento = discountTotal,
                        impuesto = taxeTotal,
                        monto_otrosCargos = otherCharges,
                        Total = totalDocumentShow,
                        doc_proformaOtrosCargos = DataOtherCharges,
                        doc_proformaDetalle = products.Select(p => new ProformaDetalle
                        {
                            producto_id = long.Parse(p.producto_id),
                            nombre = p.nombre,
                            descripcion = p.descripcion ?? "",
                            unidad_id = p.unidad_id,
                            tipo = p.tipo,
                            cabys = p.segundo_codigo,
                            cantidad = p.cantidad,
                            // A gift line has price 0 and keeps its reference price.
                            precio = p.regalia ? 0 : p.precio,
                            regaliaPrecio = p.regaliaPrecio,
                            descuento = p.descuento,
                            exoneracion_tipo_documento = p.exoneracion_tipo_documento,
                            exoneracion_numero_documento = p.exoneracion_numero_documento,
                            exoneracion_nombre_institucion = p.exoneracion_nombre_institucion,
                            exoneracion_nombre_institucion_codigo = p.exoneracion_nombre_institucion_codigo,
                            exoneracion_fecha_emision = DateTime.TryParse(p.exoneracion_fecha_emision, out DateTime date) ? date : (DateTime?)null,
                            porcentajeExoneracion = double.TryParse(p.exoneracion_selecionada == "Cliente" ? p.exoneracion_porcentaje_compra : p.porcentajeExoneracion,
                                NumberStyles.Any, CultureInfo.InvariantCulture, out double percent) ? percent : 0,
                            doc_proformaImpuesto = string.IsNullOrEmpty(p.impuesto_id) || p.impuesto_id == "0" ? new List<doc_documentoImpuesto>() : new List<doc_documentoImpuesto>
                            {
                                new doc_documentoImpuesto { impuesto_id = long.Parse(p.impuesto_id), monto = p.lineaimpuesto, monto_exonerado = p.monto_exonerado }
                            }
                        }).ToList()
                    };
                    // This second Proforma only carries the company (parsed from the inherited
                    // Cia_id) and the token for the call. The quote itself travels as the
                    // argument.
                    Proforma proformaSL = new Proforma
                    {
                        Cia_id = long.Parse(Cia_id),
                        Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                    };
                    // Id 0 posts a new quote; any other id posts an edit of that quote.
                    res = proformaEncabezado_id == 0 ? await proformaSL.PostNewProforma(proforma) : await proformaSL.PostEditProforma(proforma);
                }
                catch (Exception)
                {
                    await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorDocumentMessage, Languages.Accept);
                    return;
                }
            }
            // A refusal shows the server's own message and leaves the page open, so the user can
            // correct the quote and save again.
            if (!res.Ok)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, res.Msg, Languages.Accept);
                return;
            }
            // A new quote shows the fixed creation message, while an edit shows the text the
            // server returned. Both cases then pop back one page.
            await Application.Current.MainPage.DisplayAlert(Languages.Message, proformaEncabezado_id == 0 ? Languages.MessageResponseNewProforma : res.Msg, Languages.Accept);
            await Application.Current.MainPage.Navigation.PopAsync();
        }
    }
}
