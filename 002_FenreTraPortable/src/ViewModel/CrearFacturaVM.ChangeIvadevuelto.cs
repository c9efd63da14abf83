/*
 * Recalculates every product line of an invoice and the invoice totals, keeping the running totals
 * in secure storage under string keys such as "descuentoTotal", "subTotal", "impuestoTotal",
 * "ivaDevuelto" and "totalDocumento". For each line it first takes the line's previous discount,
 * subtotal and tax out of the stored totals, then recomputes the line (gift lines are priced at
 * zero, tax is reduced by any exoneration, and returned VAT depends on the payment method) and
 * adds the new values back. After the loop it saves the product list as JSON and refreshes the
 * on-screen fields, dividing by the exchange rate when "USD" is selected. The stored totals are
 * re-read before each update, so each line builds on the totals left by the line before it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;

namespace FenreTra.Portable.ViewModel
{
    public partial class CrearFacturaVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The subtract-then-add order matters: the old line fields (lineadescuento, lineaSubTotal,
        /// lineaimpuesto, lineaivadevuelto) must still hold their previous values when they are
        /// taken off the totals, and only then are they overwritten.
        /// </summary>
        private void ChangeIvadevuelto()
        {
            // Collects the updated lines. This list replaces listproducts once the loop ends.
            List<Producto> listproductsTempotal = new List<Producto>();
            // All is used only to visit each element. The lambda always returns true, so no
            // product is skipped.
            listproducts.All(product =>
            {
                decimal monto_exonerado = 0;
                decimal lineaimpuestoProducto = 0;
                decimal existingIva = 0;
                //Descuento
                ivaDevuelto = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("ivaDevuelto", null));
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("descuentoTotal", null)))
                {
                    string existingdescuentoTotal = CrossSecureStorage.Current.GetValue("descuentoTotal", null);
                    discountTotal = Convert.ToDecimal(existingdescuentoTotal);
                }
                // Removes this line's previous discount before the new one is added further down,
                // so a line never counts twice.
                discountTotal -= product.lineadescuento;
                CrossSecureStorage.Current.SetValue("descuentoTotal", discountTotal.ToString());
                //Subtotal
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("subTotal", null)))
                {
                    subTotal = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("subTotal", null));
                }
                subTotal -= product.lineaSubTotal;
                CrossSecureStorage.Current.SetValue("subTotal", subTotal.ToString());
                //Impuesto
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("impuestoTotal", null)))
                {
                    taxeTotal = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("impuestoTotal", null));
                }
                taxeTotal -= product.lineaimpuesto;
                CrossSecureStorage.Current.SetValue("impuestoTotal", taxeTotal.ToString());
                //Total Factura
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("totalDocumento", null)))
                {
                    totalDocument = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("totalDocumento", null));
                }
                // This running document total is replaced further down by a value computed from
                // the other totals.
                totalDocument -= product.total + product.lineaimpuesto;
                CrossSecureStorage.Current.SetValue("totalDocumento", totalDocument.ToString());
                //Si es regalia
                if (product.regalia)
                {
                    // A gift line is charged nothing, so its price and discount amount are zeroed
                    // before the line total is computed.
                    product.descuento = 0;
                    product.precio = 0;
                    // A free item keeps its own reference price for its tax base. Only a line
                    // without one takes the stored "precioProductoOriginal" value.
                    if (product.precioOriginal == 0)
                    {
                        product.precioOriginal = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("precioProductoOriginal", null));
                    }
                }
                //Actualiza el total del producto
                product.total = product.cantidad * product.precio;
                //Descuento
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("descuentoTotal", null)))
                {
                    string existingdescuentoTotal = CrossSecureStorage.Current.GetValue("descuentoTotal", null);
                    discountTotal = Convert.ToDecimal(existingdescuentoTotal);
                }
                // The discount is an absolute amount here, not a percentage, and it is stored back
                // on the line so the next recalculation can subtract it.
                discountTotal += product.descuento;
                product.lineadescuento = product.descuento;
                CrossSecureStorage.Current.SetValue("descuentoTotal", discountTotal.ToString());
                //Subtotal
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("subTotal", null)))
                {
                    subTotal = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("subTotal", null));
                }
                subTotal += product.total;
                product.lineaSubTotal = product.total;
                CrossSecureStorage.Current.SetValue("subTotal", subTotal.ToString());
                //Impuesto
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("impuestoTotal", null)))
                {
                    taxeTotal = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("impuestoTotal", null));
                }
                // Turns the tax text into a fraction: "13.0" becomes "13" and then 0.13, and "4.0"
                // becomes "4" and then 0.04.
                decimal existingTaxe = Convert.ToDecimal(product.montoImpuesto.Replace(".0", "")) / 100;
                // Cleared first so that a line without an exoneration ends with 0 and does not
                // keep an earlier amount.
                product.monto_exonerado = 0;
                if (product.porcentajeExoneracion != null)
                {
                    if (CrossSecureStorage.Current.GetValue("Language", null) == "es-CR")
                    {
                        // Swaps the point for a comma before parsing with the current culture when
                        // the stored language is "es-CR". Other languages parse the text
                        // unchanged.
                        existingIva = Convert.ToDecimal(product.porcentajeExoneracion.Replace(".", ",")) / 100;
                    }
                    else
                    {
                        existingIva = Convert.ToDecimal(product.porcentajeExoneracion) / 100;
                    }
                }
                // Because a gift line's price is 0, its tax base comes from precioOriginal less a
                // percentage discount. Example: price 1000, quantity 2, 10% discount, tax 0.13 and
                // exoneration 0.5 give a base of 2000 - 200 = 1800, a tax of 234 and an exempt
                // amount of 117.
                if (existingIva > 0 && product.regalia)
                {
                    decimal temporalAmount = ((product.precioOriginal * product.cantidad) - (product.cantidad * (product.precioOriginal * (product.descuentoPorcentaje / 100)))) * existingTaxe;
                    monto_exonerado = temporalAmount * existingIva;
                    product.monto_exonerado = monto_exonerado;
                }
                else
                {
                    if (existingIva > 0)
                    {
                        // A paid line's tax base is price times quantity less the absolute
                        // discount. For example, 500 × 3 - 100 = 1400, which at 0.13 tax gives
                        // 182.
                        decimal temporalAmount = ((product.precio * product.cantidad) - product.descuento) * existingTaxe;
                        monto_exonerado = temporalAmount * existingIva;
                        product.monto_exonerado = monto_exonerado;
                    }
                }
                if (product.regalia)
                {
                    decimal cantidadregalia = product.cantidad * (product.precioOriginal * (product.descuentoPorcentaje / 100));
                    // This is the tax remaining after the exoneration. With the gift example above
                    // it is 1800 × 0.13 - 117 = 117, and that amount is added to the stored tax
                    // total.
                    lineaimpuestoProducto = ((product.precioOriginal * product.cantidad) - cantidadregalia) * existingTaxe - monto_exonerado;
                    taxeTotal = taxeTotal + lineaimpuestoProducto;
                    product.lineaimpuesto = lineaimpuestoProducto;
                    CrossSecureStorage.Current.SetValue("impuestoTotal", taxeTotal.ToString());
                }
                else
                {
                    // With no exoneration, monto_exonerado is 0 and the whole computed tax goes to
                    // the line.
                    lineaimpuestoProducto = ((product.precio * product.cantidad) - product.descuento) * existingTaxe - monto_exonerado;
                    taxeTotal = taxeTotal + lineaimpuestoProducto;
                    product.lineaimpuesto = lineaimpuestoProducto;
                    CrossSecureStorage.Current.SetValue("impuestoTotal", taxeTotal.ToString());
                }

                // When no "tipoPago" is stored, this block is skipped and ivaDevuelto and
                // lineaivadevuelto keep their current values.
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("tipoPago", null)))
                {
                    var existingPaymentMethod = JsonConvert.DeserializeObject<FormaDePago>(CrossSecureStorage.Current.GetValue("tipoPago", null));
                    // Only lines taxed at "4.0" with a "Tarjeta" payment add their tax to
                    // ivaDevuelto. Other 4% lines take their previous returned VAT off and set
                    // their line value to 0.
                    if (existingPaymentMethod.nombre == "Tarjeta" && product.montoImpuesto == "4.0")
                    {
                        // Replaces the line's old share of the returned VAT with its new tax. For
                        // example, a total of 100 with an old share of 40 and a new tax of 48
                        // becomes 108.
                        ivaDevuelto = ivaDevuelto - product.lineaivadevuelto + lineaimpuestoProducto;
                        product.lineaivadevuelto = lineaimpuestoProducto;
                    }
                    else
                    {
                        if (product.montoImpuesto == "4.0")
                        {
                            ivaDevuelto = ivaDevuelto - product.lineaivadevuelto;
                            product.lineaivadevuelto = 0;
                        }
                    }
                }
                // Written back on every pass so that the next line's read at the top of the loop
                // sees this update.
                CrossSecureStorage.Current.SetValue("ivaDevuelto", ivaDevuelto.ToString());

                //Total Factura
                if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("totalDocumento", null)))
                {
                    totalDocument = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("totalDocumento", null));
                }
                // The document total is derived from the running totals rather than adjusted by
                // steps. For example, 1400 - 100 + 182 - 48 = 1434. Other charges are added only
                // when the totals are displayed.
                totalDocument = subTotal - discountTotal + taxeTotal - ivaDevuelto;
                // Recomputed here so the line total reflects the zeroed price of a gift line.
                product.total = product.cantidad * product.precio;
                // lineaTotal is the line's own amount less its discount, plus its tax.
                product.lineaTotal = product.total - product.descuento + lineaimpuestoProducto;
                CrossSecureStorage.Current.SetValue("totalDocumento", totalDocument.ToString());
                listproductsTempotal.Add(product);
                return true;
            });
            // The stored product list now holds the recalculated lines.
            listproducts = listproductsTempotal;
            string productoProductos = JsonConvert.SerializeObject(listproducts);
            // Saves the whole list as JSON under "listaProductosDocumento" so later reads see the
            // updated lines.
            CrossSecureStorage.Current.SetValue("listaProductosDocumento", productoProductos);
            // When "totalOtrosCargos" is empty, otherCharges keeps its current value, and that
            // value is still added to the total below.
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("totalOtrosCargos", null)))
            {
                otherCharges = Convert.ToDecimal(CrossSecureStorage.Current.GetValue("totalOtrosCargos", null));
                if (CrossSecureStorage.Current.GetValue("selectedCoin", null) == "USD")
                {
                    // The stored amounts stay in the base currency. Only the *Show fields are
                    // divided by typeChangeCalculate for USD display.
                    otherChargesShow = otherCharges / typeChangeCalculate;
                }
                else
                {
                    otherChargesShow = otherCharges;
                }
            }
            //Pone en pantalla Descuento
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("descuentoTotal", null)))
            {
                // Reloads the stored discount so the field and its display value match what was
                // persisted.
                string existingdescuentoTotal = CrossSecureStorage.Current.GetValue("descuentoTotal", null);
                discountTotal = Convert.ToDecimal(existingdescuentoTotal);
                if (CrossSecureStorage.Current.GetValue("selectedCoin", null) == "USD")
                {
                    discountTotalShow = Convert.ToDecimal(existingdescuentoTotal) / typeChangeCalculate;
                }
                else
                {
                    discountTotalShow = Convert.ToDecimal(existingdescuentoTotal);
                }
            }
            //Pone en pantalla Subtotal
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("subTotal", null)))
            {
                string existingSubtotal = CrossSecureStorage.Current.GetValue("subTotal", null);
                subTotal = Convert.ToDecimal(existingSubtotal);
                if (CrossSecureStorage.Current.GetValue("selectedCoin", null) == "USD")
                {
                    subTotalShow = Convert.ToDecimal(existingSubtotal) / typeChangeCalculate;
                }
                else
                {
                    subTotalShow = Convert.ToDecimal(existingSubtotal);
                }
            }
            //Pone en pantalla Total
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("totalDocumento", null)))
            {
                string existingTotal = CrossSecureStorage.Current.GetValue("totalDocumento", null);
                // Other charges are added on top of the stored document total. For example, a
                // stored total of 1434 with charges of 66 gives 1500, which with a rate of 500 is
                // shown as 3 in USD.
                totalDocument = Convert.ToDecimal(existingTotal) + otherCharges;
                if (CrossSecureStorage.Current.GetValue("selectedCoin", null) == "USD")
                {
                    totalDocumentShow = (Convert.ToDecimal(existingTotal) + otherCharges) / typeChangeCalculate;
                }
                else
                {
                    totalDocumentShow = Convert.ToDecimal(existingTotal) + otherCharges;
                }
            }
            //Pone en pantalla Impuestos
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("impuestoTotal", null)))
            {
                string existingTotal = CrossSecureStorage.Current.GetValue("impuestoTotal", null);
                // Reloads the tax total that the last line of the loop wrote.
                taxeTotal = Convert.ToDecimal(existingTotal);
                if (CrossSecureStorage.Current.GetValue("selectedCoin", null) == "USD")
                {
                    taxeTotalShow = Convert.ToDecimal(existingTotal) / typeChangeCalculate;
                }
                else
                {
                    taxeTotalShow = Convert.ToDecimal(existingTotal);
                }
            }
            //Pone en pantalla Iva
            if (!string.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("ivaDevuelto", null)))
            {
                string existingTotal = CrossSecureStorage.Current.GetValue("ivaDevuelto", null);
                // The returned VAT is shown as its own figure, separate from the tax total.
                ivaDevuelto = Convert.ToDecimal(existingTotal);
                if (CrossSecureStorage.Current.GetValue("selectedCoin", null) == "USD")
                {
                    ivaDevueltoShow = Convert.ToDecimal(existingTotal) / typeChangeCalculate;
                }
                else
                {
                    ivaDevueltoShow = Convert.ToDecimal(existingTotal);
                }
            }
        }
    }
}
