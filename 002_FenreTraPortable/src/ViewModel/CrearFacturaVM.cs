/*
 * Rebuilds the invoice-creation screen from string values kept in secure storage and, when the
 * customer changes, rewrites the VAT exemption on each taxed line. ExecuteRefreshCommand reads the
 * exchange rate, customer, contingency, product lines, other charges and running totals, in that
 * order. Amounts are stored in colones and divided by the exchange rate for display when
 * "selectedCoin" is "USD". If a different customer was picked and the user agrees, it calls
 * GetNewValues for each eligible line. GetNewValues takes the line's old amounts out of the stored
 * totals, recomputes its tax with the customer's exemption percentage, adds the new amounts back
 * and saves the totals and the line list. It relies on listproducts and DataCustomer being loaded
 * by the refresh first, and the refresh's later reads then pick up those saved totals.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Crear Factura view model.
    /// </summary>
    public partial class CrearFacturaVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Executes the refresh command.
        /// </summary>
        async void ExecuteRefreshCommand()
        {
            // Any exception is caught below, and the catch only clears IsRefreshing. Fields
            // already assigned before the failure keep their new values, and the rest of the
            // refresh is skipped.
            try
            {
                // Holds the customer name from before this refresh. It is compared with the
                // reloaded name further down to tell whether a different customer was chosen since
                // the last refresh.
                string nameTemporal = nameCustomer;

                // Set below when stored lines still carry exemption data that a customer change
                // would affect. It decides whether the user is asked to rewrite those lines.
                bool exoneration = false;

                // The stored exchange rate is the divisor for every USD display value below. When
                // the key is missing, the previous typeChangeCalculate is kept.
                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("tipoCambio")))
                {                    
                    typeChangeCalculate = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("tipoCambio"));
                }

                // The whole customer block runs only when a serialized customer is stored. Without
                // one, the customer fields and row sizes keep their earlier values.
                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("datosCliente")))
                {
                    nameCustomer = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("clienteNombre");
                    DataCustomer = JsonConvert.DeserializeObject<Cliente>(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("datosCliente"));
                    DescountCustomer = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("clienteDescuento");
                    ExonerationCustomer = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("clienteExoneracion");

                    IsCustomerSelected = true;
                    // The customer row starts at 300 and grows by 40 for each extra row shown.
                    // With both a discount and an exemption it becomes 380.
                    SizeRowCustomer = 300;

                    if (!string.IsNullOrEmpty(DescountCustomer) )
                    {
                        // The discount row needs both a stored discount string and a positive
                        // descuento on the deserialized customer.
                        if (DataCustomer.descuento > 0)
                        {
                            HaveDescountCustomer = true;
                            SizeRowCustomer = SizeRowCustomer + 40;
                        }
                    }

                    if (!string.IsNullOrEmpty(ExonerationCustomer) )
                    {
                        // Only null, empty and the exact text "0.0" count as "no exemption". Any
                        // other spelling of zero still shows the exemption row.
                        if (DataCustomer.exoneracion_porcentaje_compra != null && DataCustomer.exoneracion_porcentaje_compra != "" && DataCustomer.exoneracion_porcentaje_compra != "0.0")
                        {
                            HaveExonerationCustomer = true;
                            SizeRowCustomer = SizeRowCustomer + 40;
                        }
                    }

                    // Name, Email, id type and Id are filled only while they are null, so the
                    // user's edits survive a refresh for the same customer.
                    if (Name == null)
                    {
                        Name = DataCustomer.nombre;
                    }

                    if (Email == null)
                    {
                        Email = DataCustomer.email;
                    }

                    if (SelectTypeId == null)
                    {
                        // One-character id types are padded with a leading zero to match
                        // ListTypeId, e.g. "1" becomes "01". FirstOrDefault leaves SelectTypeId
                        // null when nothing matches.
                        if (DataCustomer.identificacionTipo.Length == 1)
                        {
                            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == "0" + DataCustomer.identificacionTipo);
                        }
                        else
                        {
                            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == DataCustomer.identificacionTipo);
                        }
                    }

                    if (Id == null)
                    {
                        Id = DataCustomer.identificacion;
                    }

                    // A different customer overwrites all four fields, even ones the user had
                    // already edited.
                    if (nameTemporal != nameCustomer)
                    {
                        Name = DataCustomer.nombre;
                        Email = DataCustomer.email;
                        if(DataCustomer.identificacionTipo.Length == 1)
                        {
                            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == "0" + DataCustomer.identificacionTipo);
                        }
                        else
                        {
                            SelectTypeId = ListTypeId.FirstOrDefault(t => t.id == DataCustomer.identificacionTipo);
                        }
                        Id = DataCustomer.identificacion;
                    }
                }

                // When no contingency is stored, a placeholder with fixed values is assigned, so
                // DataContingency is never left from an earlier customer.
                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("datosContingencia")))
                {
                    DataContingency = JsonConvert.DeserializeObject<Contingency>(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("datosContingencia"));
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


                // The stored line list is the source for both listproducts, which GetNewValues
                // edits by index, and the observable collection bound to the screen.
                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("listaProductosDocumento")))
                {
                    string jsonListProducts = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("listaProductosDocumento");
                    listproducts = JsonConvert.DeserializeObject<List<Producto>>(jsonListProducts);
                    ListInvoicesProducts = new ObservableCollection<Producto>(listproducts);
                    // Once lines exist, currency and exchange-rate entry are locked. They are
                    // unlocked only further down, when the list is empty.
                    IsCoinEnabled = false;
                    IsTypeChange = false;

                    // Exemption lines are re-examined only when the customer changed since the
                    // last refresh.
                    if(nameTemporal != nameCustomer) // Se verifica que sea un cliente diferente del anterior
                    {
                        // True when some line with tax type 01, 07 or 08 has an exemption
                        // selection that is not null, "Producto" or "Personalizado". These are
                        // lines carrying an exemption that came from a customer.
                        exoneration = listproducts.Where(p => p.exoneracion_selecionada != "Producto" && p.exoneracion_selecionada != "Personalizado" && p.exoneracion_selecionada != null).Any(p => (p.impuestoTipo_id == "01" || p.impuestoTipo_id == "07") || p.impuestoTipo_id == "08");

                        // The new customer counts as having no exemption when the institution is
                        // null, when the document type is empty and the number null, or when the
                        // number is empty.
                        if (DataCustomer.exoneracion_nombre_institucion == null || (DataCustomer.exoneracion_tipo_documento == "" && dataCustomer.exoneracion_numero_documento == null) || dataCustomer.exoneracion_numero_documento == "") // Se verifica que nuevo cliente no tenga exoneración
                        {
                            if (exoneration) // Se verifica si ya hay productos con exoneración
                            {
                                // DisplayActionSheet returns the text of the tapped entry. Only a
                                // result equal to the literal "No" stops here. Any other text,
                                // including one of the message lines, goes on to clear the
                                // exemption.
                                var answer = await Application.Current.MainPage.DisplayActionSheet(Languages.MessageConfirmation, Languages.No, Languages.Yes,
                                 $"El cliente seleccionado NO posee exoneración pero actualmente posee líneas con exoneración de un cliente",
                                 $"¿Desea eliminar la información de exoneración de las líneas de detalle actualmente agregadas? \n", "*Este cambio aplica SOLO para las líneas de detalle que poseen el IVA asignado.\n", "*Este cambio NO aplica a las líneas de detalle que tienen su propio documento de exoneración.\n");

                                if (answer == "No")
                                {
                                    // IsRefreshing has to be cleared by hand before the early
                                    // return. Returning here also skips the other-charges, totals
                                    // and warehouse steps of this refresh.
                                    IsRefreshing = false;
                                    return;
                                }

                                // The loop goes by index because GetNewValues writes the line back
                                // into listproducts at that index and saves the whole list.
                                for (int i = 0; i < listproducts.Count; i++)
                                {
                                    if (listproducts[i].impuestoTipo_id == "01" || listproducts[i].impuestoTipo_id == "07" || listproducts[i].impuestoTipo_id == "08") // Se verifica que producto posea impuesto 
                                    {
                                        // Lines with their own exemption ("Producto") or a custom
                                        // one ("Personalizado") are left untouched. In this
                                        // branch, lines with a null selection are recomputed too.
                                        if (listproducts[i].exoneracion_selecionada != "Producto" && listproducts[i].exoneracion_selecionada != "Personalizado") // Se bloquea el producto con exoneración propia y personalizado
                                        {
                                            // The customer has no exemption here, so the
                                            // percentage GetNewValues reads from DataCustomer is
                                            // meant to yield no exempted amount, and the line
                                            // carries its full tax.
                                            GetNewValues(listproducts[i], i);
                                        }
                                    }
                                }
                            }
                        }
                        else // Se verifica que nuevo cliente posea exoneración
                        {
                            // Unlike the check above, lines with a null selection also count here.
                            // A taxed line with no exemption at all can therefore trigger the
                            // question.
                            exoneration = listproducts.Where(p => p.exoneracion_selecionada != "Producto" && p.exoneracion_selecionada != "Personalizado").Any(p => (p.impuestoTipo_id == "01" || p.impuestoTipo_id == "07") || p.impuestoTipo_id == "08");

                            // The customer's exemption is applied only when both its document type
                            // and its issue date are non-empty.
                            if (DataCustomer.exoneracion_tipo_documento != null && DataCustomer.exoneracion_tipo_documento != "" && dataCustomer.exoneracion_fecha_emision != null && dataCustomer.exoneracion_fecha_emision != "")
                            {
                                if (exoneration) // Se verifica si ya hay productos con exoneración
                                {
                                    var answer = await Application.Current.MainPage.DisplayActionSheet(Languages.MessageConfirmation, Languages.No, Languages.Yes,
                                     $"¿Desea asignar la información de exoneración del Cliente a todas las líneas de detalle actualmente agregadas? \n", "*Este cambio aplica SOLO para las líneas de detalle que poseen el IVA asignado.\n", "*Este cambio NO aplica a las líneas de detalle que tienen su propio documento de exoneración.\n");

                                    if (answer == "No")
                                    {
                                        IsRefreshing = false;
                                        return;
                                    }

                                    for (int i = 0; i < listproducts.Count; i++)
                                    {
                                        if (listproducts[i].impuestoTipo_id == "01" || listproducts[i].impuestoTipo_id == "07" || listproducts[i].impuestoTipo_id == "08") // Se verifica que producto posea impuesto 
                                        {
                                            if (listproducts[i].exoneracion_selecionada != "Producto" && listproducts[i].exoneracion_selecionada != "Personalizado") // Se bloquea el producto con exoneración propia y personalizado
                                            {
                                                // GetNewValues puts the customer's percentage and
                                                // document data on the line and marks it "Cliente".
                                                GetNewValues(listproducts[i], i);
                                            }
                                        }
                                    }

                                }
                            }

                        }
                            
                    }

                    
                }
                else
                {
                    // No line stored, none shown: also once the last one is deleted.
                    ListInvoicesProducts = new ObservableCollection<Producto>();
                }

                // With no lines, the currency can be changed again. Exchange-rate entry is enabled
                // only when the selected currency is not CRC.
                if (ListInvoicesProducts.Count == 0)
                {
                    if (SelectedCoin.moneda_id != "CRC")
                    {
                        IsCoinEnabled = true;
                        IsTypeChange = true;
                    }
                    else
                    {
                        IsCoinEnabled = true;
                        IsTypeChange = false;
                    }
                }

                // Other charges are kept as a serialized list. Their total is stored separately
                // under "totalOtrosCargos" and read back just below.
                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("datosOtrosCargos")))
                {
                    bool bolean = false;
                    DataOtherCharges = JsonConvert.DeserializeObject<List<OtherCharges>>(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("datosOtrosCargos"));

                    // Charges with a non-zero porcentaje depend on the line amounts. Fixed charges
                    // (porcentaje 0) are never recalculated.
                    bolean = DataOtherCharges.Any(d => d.porcentaje !=0 );

                    if (bolean)
                    {
                        if (ListInvoicesProducts.Count != 0)
                        {
                            // All is used only for its side effect. The lambda always returns
                            // true, so every percentage charge gets its amount from
                            // GetCalculateAmount.
                            DataOtherCharges.Where(d => d.porcentaje != 0).All(a =>
                            {
                                a.montoCargo = GetCalculateAmount(a.porcentaje);
                                return true;
                            });

                            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(DataOtherCharges));
                        }
                        else
                        {
                            // Without lines there is no base for a percentage, so those charges
                            // are dropped and only fixed ones remain.
                            DataOtherCharges.RemoveAll(r => r.porcentaje != 0);
                            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("datosOtrosCargos", JsonConvert.SerializeObject(DataOtherCharges));
                        }

                        // The sum is taken after the update or removal, so the stored total
                        // matches the list that was just saved.
                        string totalOtherCharges = DataOtherCharges.Sum(s => s.montoCargo).ToString();
                        Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("totalOtrosCargos", totalOtherCharges);
                    }
                    else
                    {
                        string totalOtherCharges = DataOtherCharges.Sum(s => s.montoCargo).ToString();
                        Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("totalOtrosCargos", totalOtherCharges);
                    }
                }

                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("totalOtrosCargos")))
                {
                    // otherCharges stays in colones, while otherChargesShow is what the screen
                    // shows. For example, 1130 colones at a rate of 565 shows as 2 in USD.
                    otherCharges = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("totalOtrosCargos"));

                    if (Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("selectedCoin") == "USD")
                    {
                        otherChargesShow = Convert.ToDecimal(otherCharges) / typeChangeCalculate;
                    }
                    else
                    {
                        otherChargesShow = Convert.ToDecimal(otherCharges);
                    }

                    // The document total is seeded with other charges only while it is zero. The
                    // stored document total read further down replaces this when present.
                    if (totalDocument == 0)
                    {
                        totalDocument = otherCharges;
                        totalDocumentShow = otherChargesShow;
                    }
                }
                else
                {
                    otherCharges = 0;
                    otherChargesShow = 0;

                    if (totalDocument == 0)
                    {
                        totalDocument = otherCharges;
                        totalDocumentShow = Convert.ToDecimal(otherCharges);
                    }
                }

                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("SizeRowProduct")))
                {
                    // An empty list resets the product row to 135 in storage before it is read
                    // back, so SizeRowProduct always comes from storage.
                    if (ListInvoicesProducts.Count < 1)
                    {
                        SizeRowProduct = 135;
                        Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("SizeRowProduct", SizeRowProduct.ToString());
                    }
                    SizeRowProduct = Convert.ToInt32(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("SizeRowProduct"));
                }

                // This and the following totals are read after any GetNewValues calls, so they
                // reflect lines that were just recomputed.
                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("descuentoTotal")))
                {
                    string discount = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("descuentoTotal");

                    discountTotal = Convert.ToDecimal(discount);
                    if (Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("selectedCoin") == "USD")
                    {
                        // Stored amounts are in colones. For USD display they are divided by the
                        // rate, e.g. 56500 / 565 = 100.
                        discountTotalShow = Convert.ToDecimal(discount) / typeChangeCalculate;
                    }
                    else
                    {
                        discountTotalShow = Convert.ToDecimal(discount);
                    }
                }

                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("subTotal")))
                {
                    string sub = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("subTotal");

                    subTotal = Convert.ToDecimal(sub);
                    if (Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("selectedCoin") == "USD")
                    {
                        subTotalShow = Convert.ToDecimal(sub) / typeChangeCalculate;
                    }
                    else
                    {                        
                        subTotalShow = Convert.ToDecimal(sub);
                    }
                }

                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("totalDocumento")))
                {
                    string total = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("totalDocumento");

                    // The stored document total leaves out other charges (GetNewValues builds it
                    // from subtotal, discount, tax and returned VAT), so they are added here.
                    totalDocument = Convert.ToDecimal(total) + otherCharges;
                    if (Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("selectedCoin") == "USD")
                    {
                        totalDocumentShow = ((Convert.ToDecimal(total) + Convert.ToDecimal(otherCharges)) / typeChangeCalculate);
                    }
                    else
                    {
                        totalDocumentShow = Convert.ToDecimal(total) + Convert.ToDecimal(otherCharges);
                    }

                    // A negative result, e.g. after discounts larger than the amounts, is shown
                    // and kept as zero.
                    if (totalDocument < 0)
                    {
                        totalDocument = 0;
                        totalDocumentShow = 0;
                    }
                }

                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotal")))
                {
                    string taxe = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotal");

                    taxeTotal = Convert.ToDecimal(taxe);
                    if (Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("selectedCoin") == "USD")
                    {
                        taxeTotalShow = Convert.ToDecimal(taxe) / typeChangeCalculate;
                    }
                    else
                    {
                        taxeTotalShow = Convert.ToDecimal(taxe);
                    }
                }

                // The special tax total is kept apart from the ordinary tax total and converted
                // for display the same way.
                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotalEspecial")))
                {
                    string taxe = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotalEspecial");

                    taxeEspecialTotal = Convert.ToDecimal(taxe);
                    if (Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("selectedCoin") == "USD")
                    {
                        taxeTotalShowEspecial = Convert.ToDecimal(taxe) / typeChangeCalculate;
                    }
                    else
                    {
                        taxeTotalShowEspecial = Convert.ToDecimal(taxe);
                    }
                }

                // Returned VAT is the amount GetNewValues adds for card payments. It is converted
                // for display like the other totals.
                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("ivaDevuelto")))
                {
                    string ivaDuelto = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("ivaDevuelto");
                    ivaDevuelto = Convert.ToDecimal(ivaDuelto);
                    if (Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("selectedCoin") == "USD")
                    {
                        ivaDevueltoShow = Convert.ToDecimal(ivaDuelto) / typeChangeCalculate;
                    }
                    else
                    {
                        ivaDevueltoShow = Convert.ToDecimal(ivaDuelto);
                    }
                }


                if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("InvoiceIVAConsecutive")))
                {
                    IvaInvoiceOnCredit = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("InvoiceIVAConsecutive");
                    // long.Parse throws when "InvoiceIVANumber" is missing or not numeric. The
                    // catch then ends the refresh and skips the warehouse step below.
                    ivaInvoiceId = long.Parse(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("InvoiceIVANumber"));
                }

                // The warehouse picker can change only while the document affects inventory and
                // has no lines yet.
                if (AfectaInventarios)
                {
                    if (ListInvoicesProducts.Count == 0)
                    {
                        BodegaEnabled = true;
                    }
                    else
                    {
                        BodegaEnabled = false;
                    }
                }
                // IsRefreshing is cleared here and in the catch, so the refresh indicator stops on
                // both success and failure.
                IsRefreshing = false;
            }
            catch (Exception)
            {
                // The exception is discarded without any message to the user.
                IsRefreshing = false;
            }
        }

        #region ExoneratedOnlyIva
        /// <summary>
        /// Updates the values.
        /// </summary>
        void GetNewValues(Producto productExoneration, int index)
        {
            //--------------------------------------------------------------
            //Inicializa variables para obtener el monto de la exoneracion
            //--------------------------------------------------------------

            decimal montoexoneracion = 0;
            // montoimpuestoZero holds the line's tax rate as a fraction, por the customer's
            // exemption fraction, and montoimpuesto the line's new tax after exemption.
            decimal montoimpuestoZero = 0;
            decimal montoimpuesto = 0;
            decimal por = 0;
            string jsonLsit;

            // The line's previously returned VAT is subtracted. Later the line's new one is added
            // back for card payments at the 4 rate.
            ivaDevuelto = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("ivaDevuelto"));

            // Stored values missing from storage parse as zero here. The old contribution of the
            // line is taken out first.
            ivaDevuelto = ivaDevuelto - productExoneration.lineaivadevuelto;

            // Each running total is re-read from storage before it is changed, so storage stays
            // the one shared record. The field is used only when the key is empty.
            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("descuentoTotal")))
            {
                string discount = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("descuentoTotal");
                discountTotal = Convert.ToDecimal(discount);
            }
           
            // The first pass removes the line's old discount, subtotal, tax, special tax and total
            // from the stored totals. The second pass adds the recomputed values back.
            discountTotal = discountTotal - productExoneration.lineadescuento;

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("descuentoTotal", discountTotal.ToString());

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("subTotal")))
            {
                subTotal = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("subTotal"));
            }
            // lineaSubTotal is what this line added to the subtotal last time. It is reset to the
            // new line total further down.
            subTotal = subTotal - productExoneration.lineaSubTotal;

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("subTotal", subTotal.ToString());

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotal")))
            {
                taxeTotal = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotal"));
            }

            taxeTotal = taxeTotal - productExoneration.lineaimpuesto;

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("impuestoTotal", taxeTotal.ToString());

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotalEspecial")))
            {
                taxeEspecialTotal = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotalEspecial"));
            }

            // The special tax is taken out here and added back unchanged below, so only the
            // ordinary tax actually changes.
            taxeEspecialTotal = taxeEspecialTotal - productExoneration.lineaimpuestoEspecial;

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("impuestoTotalEspecial", taxeEspecialTotal.ToString());

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("totalDocumento")))
            {
                totalDocument = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("totalDocumento"));
            }
            // This intermediate total is saved, then re-read and replaced at the end by a value
            // recomputed from the running totals.
            totalDocument = totalDocument - (productExoneration.total + productExoneration.lineaimpuesto);

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("totalDocumento", totalDocument.ToString());

            if (productExoneration.regalia)
            {
                // For a gift line, the price and discount are zero. Tax is instead based on the
                // line's original price, or the one kept under "precioProductoOriginal".
                productExoneration.descuento = 0;
                productExoneration.precio = 0;
                // A zero original price falls back to the value kept under
                // "precioProductoOriginal".
                if (productExoneration.precioOriginal == 0)
                {
                    productExoneration.precioOriginal = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("precioProductoOriginal"));
                }
            }

            // For a gift line the price was just set to zero, so its line total and subtotal
            // contribution are zero.
            productExoneration.total = productExoneration.cantidad * productExoneration.precio;

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("descuentoTotal")))
            {
                string discount = Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("descuentoTotal");
                discountTotal = Convert.ToDecimal(discount);
            }
            
            // The line's current discount is added back and also recorded in lineadescuento, so
            // the next recompute can take out exactly this amount.
            discountTotal = discountTotal + productExoneration.descuento;
            productExoneration.lineadescuento = productExoneration.descuento;

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("descuentoTotal", discountTotal.ToString());

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("subTotal")))
            {
                subTotal = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("subTotal"));
            }
            // lineaSubTotal is updated together with the running subtotal so that a later call can
            // undo it.
            subTotal = subTotal + productExoneration.total;
            productExoneration.lineaSubTotal = productExoneration.total;

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("subTotal", subTotal.ToString());

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotal")))
            {
                taxeTotal = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotal"));
            }

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotalEspecial")))
            {
                taxeEspecialTotal = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("impuestoTotalEspecial"));
            }

            // lineaimpuestoEspecial is not recomputed, so the special tax total ends up as it was
            // before this call.
            taxeEspecialTotal = taxeEspecialTotal + productExoneration.lineaimpuestoEspecial;

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("impuestoTotalEspecial", taxeEspecialTotal.ToString());

            // montoImpuesto is a rate string. Removing ".0" and dividing by 100 gives the
            // fraction, e.g. "13.0" becomes "13" and then 0.13, and "4.0" becomes 0.04.
            montoimpuestoZero = Convert.ToDecimal(productExoneration.montoImpuesto.Replace(".0", "")) / 100;

            // The exempted amount is cleared first, so a zero percentage leaves it at 0.
            productExoneration.monto_exonerado = 0;
            if (Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("Language") == "es-CR")
            {
                // Under es-CR the dot is swapped for a comma before parsing, to match a comma
                // decimal separator. For example, "50.0" becomes "50,0", which parses to 50 and
                // then 0.5.
                por = Convert.ToDecimal(DataCustomer.exoneracion_porcentaje_compra.Replace(".", ",")) / 100;
            }
            else
            {
                por = Convert.ToDecimal(DataCustomer.exoneracion_porcentaje_compra) / 100;
            }
            if (por > 0 && productExoneration.regalia)
            {
                // For a gift, the exempted amount is based on the original price. Example:
                // precioOriginal 1000, cantidad 2, descuento 0, rate 0.13 and por 0.5 give 2000 ×
                // 0.13 = 260, then 260 × 0.5 = 130.
                montoexoneracion = (productExoneration.precioOriginal * productExoneration.cantidad - productExoneration.descuento) * montoimpuestoZero;
                montoexoneracion = montoexoneracion * por;
                productExoneration.monto_exonerado = montoexoneracion;
            }
            else if (por > 0)
            {
                // Example: precio 1000, cantidad 2, descuento 0, rate 0.13 and por 0.5 give (2000
                // − 0) × 0.13 = 260, then 260 × 0.5 = 130 exempted.
                montoexoneracion = (productExoneration.precio * productExoneration.cantidad - productExoneration.descuento) * montoimpuestoZero;
                montoexoneracion = montoexoneracion * por;
                productExoneration.monto_exonerado = montoexoneracion;
            }

            if (productExoneration.regalia)
            {
                // A gift's taxable base uses the percentage discount on the original price. For
                // example, cantidad 2, precioOriginal 1000 and 10% give a discount of 200.
                decimal discountForImpuesto = productExoneration.cantidad * (productExoneration.precioOriginal * (Convert.ToDecimal(productExoneration.descuentoPorcentaje) / 100));

                // Continuing that example, (2000 − 200) × 0.13 = 234, and the exempted amount is
                // subtracted from it.
                montoimpuesto = (((productExoneration.precioOriginal * productExoneration.cantidad) - discountForImpuesto) * montoimpuestoZero) - montoexoneracion;

                taxeTotal = taxeTotal + montoimpuesto;

                productExoneration.lineaimpuesto = montoimpuesto;

                Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("impuestoTotal", taxeTotal.ToString());
            }
            else
            {
                // Continuing the earlier example, 2000 × 0.13 − 130 = 130 tax remains on the line.
                // The line's tax is also stored so a later call can remove it.
                montoimpuesto = ((productExoneration.precio * productExoneration.cantidad - productExoneration.descuento) * montoimpuestoZero) - montoexoneracion;

                taxeTotal = taxeTotal + montoimpuesto;

                productExoneration.lineaimpuesto = montoimpuesto;

                Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("impuestoTotal", taxeTotal.ToString());
            }

            // The line's returned VAT is reset, so it stays zero unless the card-payment check
            // below sets it again.
            productExoneration.lineaivadevuelto = 0;

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("tipoPago")))
            {
                var type = JsonConvert.DeserializeObject<FormaDePago>(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("tipoPago"));
                // Only for card payments on a line taxed at "4.0", this line's tax is added to the
                // running returned VAT.
                if (type.nombre == "Tarjeta" && productExoneration.montoImpuesto == "4.0")
                {
                    // The same amount goes into both the running total and the line, so a later
                    // call can subtract it at the start.
                    ivaDevuelto = ivaDevuelto + montoimpuesto;
                    productExoneration.lineaivadevuelto = montoimpuesto;
                }
            }

            // Saved even when no payment type is stored, so the subtraction from the start of this
            // call is kept.
            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("ivaDevuelto", ivaDevuelto.ToString());

            if (!string.IsNullOrEmpty(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("totalDocumento")))
            {
                totalDocument = Convert.ToDecimal(Plugin.SecureStorage.CrossSecureStorage.Current.GetValue("totalDocumento"));
            }
            
            // The document total is rebuilt from the running totals, e.g. 2000 − 0 + 130 − 0 =
            // 2130. Other charges are left out and added when the refresh reads it.
            totalDocument = (subTotal - discountTotal) + taxeTotal - ivaDevuelto;
            productExoneration.total = productExoneration.cantidad * productExoneration.precio;
            // The line total is the line's own amount less its discount, plus its tax.
            productExoneration.lineaTotal = productExoneration.total - productExoneration.descuento + montoimpuesto;

            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("totalDocumento", totalDocument.ToString());

            // The customer's exemption document data is copied onto the line. Marking the line
            // "Cliente" keeps it out of the "Producto" and "Personalizado" exclusions on later
            // customer changes.
            productExoneration.exoneracion_tipo_documento = DataCustomer.exoneracion_tipo_documento;
            productExoneration.exoneracion_numero_documento = DataCustomer.exoneracion_numero_documento;
            productExoneration.exoneracion_nombre_institucion = DataCustomer.exoneracion_nombre_institucion;
            productExoneration.exoneracion_fecha_emision = DataCustomer.exoneracion_fecha_emision;
            productExoneration.exoneracion_porcentaje_compra = DataCustomer.exoneracion_porcentaje_compra;
            productExoneration.exoneracion_selecionada = "Cliente";

            // The edited line is put back at its index and the whole list is saved after every
            // line, so storage stays current even if a later line fails.
            listproducts[index] = productExoneration;
            jsonLsit = JsonConvert.SerializeObject(listproducts);
            Plugin.SecureStorage.CrossSecureStorage.Current.SetValue("listaProductosDocumento", jsonLsit);

        }
        #endregion
    }
}
