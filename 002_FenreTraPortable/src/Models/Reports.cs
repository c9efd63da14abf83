/*
 * Each report request method bundles Cia_id with its own arguments into an anonymous object and
 * passes it to Run, which sends a GET to "Reports/<method>" on the report server and folds the
 * reply envelope into one boolean. The anonymous object's property names become the query keys, so
 * renaming a parameter changes what the server receives. GetNotifications and GetReportFile use
 * the same base URL but hand back the server's data instead of a boolean, so the flow is request,
 * then read the list, then download. Cia_id and Token must be set on the instance before any call,
 * since every method reads them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FenreTra.Portable.Models
{
    /// <summary>
    /// A report the app offers (name, file types and their MIME codes), a report category
    /// (caregoria_nombre) or a requested report (notificacion_id, fecha_solicitud, state...), and
    /// the client of the report routes under Configuracion.urlApiReportes. Each GetReport* asks the
    /// server to make the report as a file of type tipo ("xls", "doc", "pdf") and tells whether it
    /// was accepted; the file is then listed by GetNotifications and read with GetReportFile.
    /// Dates are "yyyy/MM/dd H:mm:ss" (whole days count); "0" or "" in a filter means any.
    /// </summary>
    public class Reports
    {
        /// <summary>
        /// Sent as cia_id on every call of this class; Token is added as a bearer header only when
        /// it is not null or empty.
        /// </summary>
        public long Cia_id { get; set; }
        public string Token { get; set; }
        public string reporte_nombre { get; set; }
        public string reporte_nombreshow { get; set; }
        public string reporte_extension_Xmls { get; set; }
        public string reporte_extension_Word { get; set; }
        public string reporte_extension_Pdf { get; set; }
        public string code_extension_Xmls { get; set; }
        public string code_extension_Word { get; set; }
        public string code_extension_Pdf { get; set; }
        public string tipoExtension { get; set; }
        public string nameCompleted { get; set; }
        public int Button_id { get; set; }
        public string caregoria_nombre { get; set; }
        /// <summary>
        /// Key of a requested report; the value from a GetNotifications row is what GetReportFile
        /// expects.
        /// </summary>
        public long notificacion_id { get; set; }
        /// <summary>
        /// 0 being made, 1 ready to download, 2 failed (mensaje says why).
        /// </summary>
        public int poseeReporte { get; set; }
        public string mensaje { get; set; }
        public DateTime fecha_solicitud { get; set; }
        public bool estado { get; set; }
        public bool estado2 { get; set; }
        public string estados { get; set; }
        public string imageName { get; set; }

        /// <summary>
        /// Awaits the GET, reads the body as Reply&lt;bool&gt;, and returns true only when both Ok
        /// and Obj are true; Msg is dropped, so callers cannot show the server's reason. A
        /// non-success HTTP status never reaches this method's return, because
        /// EnsureSuccessStatusCode in ServiceClient throws first.
        /// </summary>
        async Task<bool> Run(string method, object query)
        {
            // Configuracion.urlApiReportes is joined to the route with no separator, so it must
            // end with its own slash.
            var res = await ServiceClient.Get<Reply<bool>>("Reports/" + method, Token, query, Configuracion.urlApiReportes);
            // Example: {Ok:true, Obj:false} and {Ok:false, Obj:true} both return false.
            return res.Ok && res.Obj;
        }

        /// <summary>
        /// With Cia_id 5 and tipo "pdf", the query is built from the property names, e.g. cia_id=5,
        /// reporteNombre=..., tipo=pdf, code=..., signalRConn=..., each value escaped; a null
        /// argument is sent as an empty value.
        /// </summary>
        public Task<bool> GetReportListadoClientes(string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportListadoClientes", new { cia_id = Cia_id, reporteNombre, tipo, code, signalRConn });
        }

        public Task<bool> GetReportListadoProductos(string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportListadoProductos", new { cia_id = Cia_id, reporteNombre, tipo, code, signalRConn });
        }

        /// <summary>
        /// dateIn and dateFn are already strings, so ServiceClient.Format sends them unchanged
        /// apart from escaping the slashes, space and colons; documento_id and codigoActividad are
        /// forwarded under the same names.
        /// </summary>
        public Task<bool> GetReportListadoDocumentos(string dateIn, string dateFn, string moneda_id, string reporteNombre, string tipo, string code, string signalRConn, string documento_id, string codigoActividad)
        {
            return Run("GetReportListadoDocumentos", new { cia_id = Cia_id, dateIn, dateFn, moneda_id, reporteNombre, tipo, code, signalRConn, documento_id, codigoActividad });
        }

        /// <summary>
        /// Unlike the issued-document list it takes no documento_id or codigoActividad keys.
        /// </summary>
        public Task<bool> GetReportListadoDocumentosCompra(string dateIn, string dateFn, string moneda_id, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportListadoDocumentosCompra", new { cia_id = Cia_id, dateIn, dateFn, moneda_id, reporteNombre, tipo, code, signalRConn });
        }

        public Task<bool> GetReportListadoDocumentosImpuestos(string dateIn, string dateFn, string moneda_id, string reporteNombre, string tipo, string code, string signalRConn, string documento_id, string codigoActividad)
        {
            return Run("GetReportListadoDocumentosImpuestos", new { cia_id = Cia_id, dateIn, dateFn, moneda_id, reporteNombre, tipo, code, signalRConn, documento_id, codigoActividad });
        }

        public Task<bool> GetReportVentasProducto(string dateIn, string dateFn, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportVentasProducto", new { cia_id = Cia_id, dateIn, dateFn, reporteNombre, tipo, code, signalRConn });
        }

        /// <summary>
        /// The customer bounds and detallado travel as text exactly as given; this method neither
        /// orders nor checks them.
        /// </summary>
        public Task<bool> GetReportVentasProductoCliente(string dateIn, string dateFn, string clienteIdDesde, string clienteIdHasta, string detallado, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportVentasProductoCliente", new { cia_id = Cia_id, dateIn, dateFn, clienteIdDesde, clienteIdHasta, detallado, reporteNombre, tipo, code, signalRConn });
        }

        public Task<bool> GetReportDocumentosCliente(string dateIn, string dateFn, string clienteIdDesde, string clienteIdHasta, string moneda_id, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportDocumentosCliente", new { cia_id = Cia_id, dateIn, dateFn, clienteIdDesde, clienteIdHasta, moneda_id, reporteNombre, tipo, code, signalRConn });
        }

        public Task<bool> GetReportIngresoClientesResumido(string dateIn, string dateFn, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportIngresoClientesResumido", new { cia_id = Cia_id, dateIn, dateFn, reporteNombre, tipo, code, signalRConn });
        }

        /// <summary>
        /// usuario_id is an int, formatted with the invariant culture, so 12 goes out as
        /// usuario_id=12.
        /// </summary>
        public Task<bool> GetReportListadoDocumentosUsuario(string dateIn, string dateFn, string moneda_id, string reporteNombre, string tipo, string code, string signalRConn, int usuario_id)
        {
            return Run("GetReportListadoDocumentosUsuario", new { cia_id = Cia_id, dateIn, dateFn, moneda_id, reporteNombre, tipo, code, signalRConn, usuario_id });
        }

        /// <summary>
        /// isCredit is a bool, which Convert.ToString turns into "True" or "False", so the query
        /// carries isCredit=True rather than 1 or true.
        /// </summary>
        public Task<bool> GetReportListadoClientesSaldo(string date, bool isCredit, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportListadoClientesSaldo", new { cia_id = Cia_id, date, isCredit, reporteNombre, tipo, code, signalRConn });
        }

        /// <summary>
        /// Takes a single cut-off date instead of a dateIn/dateFn range, like the other reports
        /// here that carry isCredit.
        /// </summary>
        public Task<bool> GetReportEstadoCuenta(string date, string clienteIdDesde, string clienteIdHasta, string detallado, bool isCredit, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportEstadoCuenta", new { cia_id = Cia_id, date, clienteIdDesde, clienteIdHasta, detallado, isCredit, reporteNombre, tipo, code, signalRConn });
        }

        public Task<bool> GetReportAnalisisAntiguedadSaldos(string date, string detallado, bool isCredit, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportAnalisisAntiguedadSaldos", new { cia_id = Cia_id, date, detallado, isCredit, reporteNombre, tipo, code, signalRConn });
        }

        public Task<bool> GetReportListadoVencimientos(string date, bool isCredit, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportListadoVencimientos", new { cia_id = Cia_id, date, isCredit, reporteNombre, tipo, code, signalRConn });
        }

        public Task<bool> GetReportTiposPagoFecha(string dateIn, string dateFn, string reporteNombre, string tipo, string code, string signalRConn)
        {
            return Run("GetReportTiposPagoFecha", new { cia_id = Cia_id, dateIn, dateFn, reporteNombre, tipo, code, signalRConn });
        }

        /// <summary>
        /// Same keys as GetReportTiposPagoFecha plus usuario_id, sent to its own route.
        /// </summary>
        public Task<bool> GetReportTiposPagoUsuarioFecha(string dateIn, string dateFn, string reporteNombre, string tipo, string code, string signalRConn, int usuario_id)
        {
            return Run("GetReportTiposPagoUsuarioFecha", new { cia_id = Cia_id, dateIn, dateFn, reporteNombre, tipo, code, signalRConn, usuario_id });
        }

        /// <summary>
        /// The reception reports mirror the issued-document ones: the same date, currency, document
        /// and activity keys, sent to routes named for received documents.
        /// </summary>
        public Task<bool> GetReportListadoRecepcionDocumentos(string dateIn, string dateFn, string moneda_id, string reporteNombre, string tipo, string code, string signalRConn, string documento_id, string codigoActividad)
        {
            return Run("GetReportListadoRecepcionDocumentos", new { cia_id = Cia_id, dateIn, dateFn, moneda_id, reporteNombre, tipo, code, signalRConn, documento_id, codigoActividad });
        }

        /// <summary>
        /// Carries no moneda_id key, unlike the other reception lists.
        /// </summary>
        public Task<bool> GetReportListadoRecepcionDocumentosRespuestas(string dateIn, string dateFn, string reporteNombre, string tipo, string code, string signalRConn, string documento_id, string codigoActividad)
        {
            return Run("GetReportListadoRecepcionDocumentosRespuestas", new { cia_id = Cia_id, dateIn, dateFn, reporteNombre, tipo, code, signalRConn, documento_id, codigoActividad });
        }

        public Task<bool> GetReportListadoRecepcionesImpuestos(string dateIn, string dateFn, string moneda_id, string reporteNombre, string tipo, string code, string signalRConn, string documento_id, string codigoActividad)
        {
            return Run("GetReportListadoRecepcionesImpuestos", new { cia_id = Cia_id, dateIn, dateFn, moneda_id, reporteNombre, tipo, code, signalRConn, documento_id, codigoActividad });
        }

        public Task<bool> GetReportListadoRecepcionDocumentosUsuario(string dateIn, string dateFn, string reporteNombre, string tipo, string code, string signalRConn, int usuario_id)
        {
            return Run("GetReportListadoRecepcionDocumentosUsuario", new { cia_id = Cia_id, dateIn, dateFn, reporteNombre, tipo, code, signalRConn, usuario_id });
        }

        /// <summary>
        /// Filters by supplier through identificacionProveedor, sent as text under that exact key.
        /// </summary>
        public Task<bool> GetReportListadoRecepcionDocumentosProveedor(string dateIn, string dateFn, string moneda_id, string reporteNombre, string tipo, string code, string signalRConn, string identificacionProveedor)
        {
            return Run("GetReportListadoRecepcionDocumentosProveedor", new { cia_id = Cia_id, dateIn, dateFn, moneda_id, reporteNombre, tipo, code, signalRConn, identificacionProveedor });
        }

        /// <summary>
        /// The reports requested by the signed-in user, newest first.
        /// </summary>
        public Task<Reply<List<Reports>>> GetNotifications()
        {
            // Returns the whole envelope rather than going through Run, so the caller must check
            // Ok itself before reading Obj; the rows deserialize into this same class, filling
            // fields such as notificacion_id, poseeReporte and mensaje by name.
            return ServiceClient.Get<Reply<List<Reports>>>("Reports/GetNotifications", Token, new { cia_id = Cia_id }, Configuracion.urlApiReportes);
        }

        /// <summary>
        /// The file of a ready report (poseeReporte 1).
        /// </summary>
        public Task<byte[]> GetReportFile(long notificacion_id)
        {
            // Reads the raw bytes with no Reply envelope; a non-success status throws in
            // ServiceClient.GetBytes instead of returning an empty array.
            return ServiceClient.GetBytes("Reports/GetReportFile", Token, new { cia_id = Cia_id, notificacion_id }, Configuracion.urlApiReportes);
        }
    }
}
