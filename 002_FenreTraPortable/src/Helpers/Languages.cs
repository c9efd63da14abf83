/*
 * Supplies shared code with one static source for localized UI text. On first use it asks the
 * platform's ILocalize implementation for the current culture, saves that culture's name in secure
 * storage under the key "Language", points the Resource class at that culture and hands the same
 * culture back to ILocalize.SetLocale. Every property after that forwards to the same-named or
 * similarly named member of Resource. Because the static constructor finishes before any property
 * body runs, the culture is already in place when the first string is read.
 */
using FenreTra.Portable.Interfaces;
using FenreTra.Portable.Resources;
using Plugin.SecureStorage;
using System.Globalization;
using Xamarin.Forms;

namespace FenreTra.Portable.Helpers
{
    /// <summary>
    /// Being static, the class has no instances or per-caller state. The only shared state it
    /// touches is Resource.Culture and the "Language" entry in secure storage, both written once by
    /// the static constructor.
    /// </summary>
    public static class Languages
    {
        /// <summary>
        /// The runtime runs this constructor once per application domain, before the first access
        /// to any member of the class, and runs it only once even if several threads make that
        /// first access together. If any step here throws, the type stays unusable: that first
        /// access and every later one fail with TypeInitializationException, and no property in the
        /// class can return text.
        /// </summary>
        static Languages()
        {
            // DependencyService.Get resolves the ILocalize implementation registered by the
            // platform project. If none is registered it yields null, the call throws
            // NullReferenceException, and initialization fails as described on the constructor.
            // The CultureInfo read here is the one value used by all three steps that follow, so
            // storage, Resource and the platform all receive the same culture.
            CultureInfo culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            // CultureInfo.Name is in language-region form, so a device reporting "en-US" stores
            // the string "en-US". This runs unconditionally on every start of the process and
            // replaces whatever was stored under "Language" before. Because it comes before the
            // next line, a failure in secure storage leaves Resource.Culture unset.
            CrossSecureStorage.Current.SetValue("Language", culture.Name);
            // Setting Resource.Culture here, inside the static constructor, means it is assigned
            // before any property of this class can read from Resource.
            Resource.Culture = culture;
            // The same CultureInfo instance obtained on the first line is passed back to the
            // platform implementation. This is a second, separate DependencyService.Get call, so
            // it depends on the same registration being present.
            DependencyService.Get<ILocalize>().SetLocale(culture);
        }

        /// <summary>
        /// This property and every one after it is expression-bodied, so Resource is read at each
        /// access rather than once when the class loads. Callers therefore get whatever Resource
        /// returns at the moment of the call. Adding a property here only compiles if Resource has
        /// a string member with the name used on the right-hand side.
        /// </summary>
        public static string About => Resource.About;

        public static string Accept => Resource.Accept;

        public static string Acount => Resource.Acount;

        public static string AccountsReceivable => Resource.AccountsReceivable;

        public static string Activate => Resource.Activate;

        public static string ActivateCustomer => Resource.ActivateCustomer;

        public static string ActivateProduct => Resource.ActivateProduct;

        public static string Activities => Resource.Activities;

        public static string ActivityEconomic => Resource.ActivityEconomic;

        public static string ActivityEconomicPrincipal => Resource.ActivityEconomicPrincipal;

        public static string AddActivityEconomic => Resource.AddActivityEconomic;

        public static string AddCharge => Resource.AddCharge;

        public static string AddCompany => Resource.AddCompany;

        public static string AddCustomer => Resource.AddCustomer;

        public static string Adding => Resource.Adding;

        public static string AddPrice => Resource.AddPrice;

        public static string AddProduct => Resource.AddProduct;

        public static string Address => Resource.Address;

        public static string AddressPlaceholder => Resource.AddressPlaceholder;

        public static string Amount => Resource.Amount;

        public static string Advanced => Resource.Advanced;

        public static string AmountCharge => Resource.AmountCharge;

        public static string Balance => Resource.Balance;

        public static string Bills => Resource.Bills;

        public static string CabysCodeSearch => Resource.CabysCodeSearch;

        public static string CalculateAmount => Resource.CalculateAmount;

        public static string Cancel => Resource.Cancel;

        public static string CancelButton => Resource.CancelButton;

        public static string Canton => Resource.Canton;

        public static string Category1 => Resource.Category1;

        public static string Category2 => Resource.Category2;

        public static string ClearExoneration => Resource.ClearExoneration;

        public static string ClearList => Resource.ClearList;

        public static string Clone => Resource.Clone;

        public static string Close => Resource.Close;

        public static string Code => Resource.Code;

        public static string CodeActivity => Resource.CodeActivity;

        public static string CodeActivityPlaceholder => Resource.CodeActivityPlaceholder;

        public static string CodeCabys => Resource.CodeCabys;

        public static string CodeCabysPlaceholder => Resource.CodeCabysPlaceholder;

        public static string CodePlaceholder => Resource.CodePlaceholder;

        public static string Coin => Resource.Coin;

        public static string Companies => Resource.Companies;

        public static string ContactsCustomer => Resource.ContactsCustomer;

        public static string Contingency => Resource.Contingency;

        public static string ContingencyMode => Resource.ContingencyMode;

        public static string Convert => Resource.Convert;

        public static string Country => Resource.Country;

        public static string Create => Resource.Create;

        public static string CreateInvoice => Resource.CreateInvoice;

        public static string CreateProforma => Resource.CreateProforma;

        public static string CreateBills => Resource.CreateBills;

        public static string CreateDocument => Resource.CreateDocument;

        public static string CreateTicket => Resource.CreateTicket;

        public static string CreditNote => Resource.CreditNote;

        public static string CreditNoteButton => Resource.CreditNoteButton;

        public static string CreditNoteTemplate => Resource.CreditNoteTemplate;

        public static string Customers => Resource.Customers;

        public static string Customer => Resource.Customer;

        public static string DataExoneration => Resource.DataExoneration;

        public static string DataGeneral => Resource.DataGeneral;

        public static string Date => Resource.Date;

        public static string DateEnd => Resource.DateEnd;

        public static string DateExoneration => Resource.DateExoneration;

        public static string DateStart => Resource.DateStart;

        public static string DaysCredit => Resource.DaysCredit;

        public static string DebitNoteTemplate => Resource.DebitNoteTemplate;

        public static string DebitNote => Resource.DebitNote;

        public static string Decimals => Resource.Decimals;

        public static string DeleteProduct => Resource.DeleteProduct;

        public static string DesactivateReceipt => Resource.DesactivateReceipt;

        public static string DecimalsPlaceholder => Resource.DecimalsPlaceholder;

        public static string Default => Resource.Default;

        public static string DefaultPrincipalPage => Resource.DefaultPrincipalPage;

        public static string Description => Resource.Description;

        public static string DescriptionPlaceholder => Resource.DescriptionPlaceholder;

        public static string Detail => Resource.Detail;

        public static string Detailed => Resource.Detailed;

        public static string DetailPlaceholder => Resource.DetailPlaceholder;

        public static string Disable => Resource.Disable;

        public static string DisableCompany => Resource.DisableCompany;

        public static string DisableData => Resource.DisableData;

        public static string Discount => Resource.Discount;

        public static string District => Resource.District;

        public static string DocumentDetail => Resource.DocumentDetail;

        public static string DocumentNumber => Resource.DocumentNumber;

        public static string DocumentNumberPlaceholder => Resource.DocumentNumberPlaceholder;

        public static string DocumentPlaceholder => Resource.DocumentPlaceholder;

        public static string Documents => Resource.Documents;

        public static string DocumentsAvailable => Resource.DocumentsAvailable;

        public static string DocumentsPlaceholder => Resource.DocumentsPlaceholder;

        public static string Downloading => Resource.Downloading;

        public static string DownloadPDFButton => Resource.DownloadPDFButton;

        public static string DownloadReports => Resource.DownloadReports;

        public static string DownloadXMLResponseHacienda => Resource.DownloadXMLResponseHacienda;

        public static string Edit => Resource.Edit;

        public static string EditButton => Resource.EditButton;

        public static string EditCustomer => Resource.EditCustomer;

        public static string EditPrice => Resource.EditPrice;

        public static string EditProduct => Resource.EditProduct;

        public static string EditProforma => Resource.EditProforma;

        public static string Ejecuting => Resource.Ejecuting;

        public static string Eliminate => Resource.Eliminate;

        public static string EliminateCodeActivity => Resource.EliminateCodeActivity;

        public static string EliminateContact => Resource.EliminateContact;

        public static string EliminateCustomer => Resource.EliminateCustomer;

        public static string EliminatePrice => Resource.EliminatePrice;

        public static string EliminatePriceProduct => Resource.EliminatePriceProduct;

        public static string EliminateProduct => Resource.EliminateProduct;

        public static string EliminateTaxeProduct => Resource.EliminateTaxeProduct;

        public static string Email => Resource.Email;

        public static string EmailForwardedDocuments => Resource.EmailForwardedDocuments;

        public static string EmailForwardedDocumentsPlaceholder => Resource.EmailForwardedDocumentsPlaceholder;

        public static string EmailPlaceholder => Resource.EmailPlaceholder;

        public static string EnableCompany => Resource.EnableCompany;

        public static string EnableData => Resource.EnableData;

        public static string Error => Resource.Error;

        public static string ErrorAccount => Resource.ErrorAccount;

        public static string ErrorSelectAccount => Resource.ErrorSelectAccount;

        public static string ErrorAddress => Resource.ErrorAddress;

        public static string ErrorBalance => Resource.ErrorBalance;

        public static string ErrorBalanceReceipt => Resource.ErrorBalanceReceipt;

        public static string ErrorCode => Resource.ErrorCode;

        public static string ErrorCodeActivity => Resource.ErrorCodeActivity;

        public static string ErrorCodeActivityNegative => Resource.ErrorCodeActivityNegative;

        public static string ErrorCodeCabys => Resource.ErrorCodeCabys;

        public static string ErrorCodeNegative => Resource.ErrorCodeNegative;

        public static string ErrorConnection => Resource.ErrorConnection;

        public static string ErrorCount => Resource.ErrorCount;

        public static string ErrorCountNegative => Resource.ErrorCountNegative;

        public static string ErrorCreditNote => Resource.ErrorCreditNote;

        public static string ErrorDaysCredit => Resource.ErrorDaysCredit;

        public static string ErrorDebitNote => Resource.ErrorDebitNote;

        public static string ErrorDecimals => Resource.ErrorDecimals;

        public static string ErrorDecimalsNegative => Resource.ErrorDecimalsNegative;

        public static string ErrorDescription => Resource.ErrorDescription;

        public static string ErrorDetailLine => Resource.ErrorDetailLine;

        public static string ErrorDetailLineDocument => Resource.ErrorDetailLineDocument;

        public static string ErrorDiscount => Resource.ErrorDiscount;

        public static string ErrorDiscountNegative => Resource.ErrorDiscountNegative;

        public static string ErrorDiscountRoyalty => Resource.ErrorDiscountRoyalty;

        public static string ErrorDocumentMessage => Resource.ErrorDocumentMessage;

        public static string ErrorDocumentNumber => Resource.ErrorDocumentNumber;

        public static string ErrorDocumentNumberExoneration => Resource.ErrorDocumentNumberExoneration;

        public static string ErrorDocumentNumberExonerationNegative => Resource.ErrorDocumentNumberExonerationNegative;

        public static string ErrorDocumentReverseMessage => Resource.ErrorDocumentReverseMessage;

        public static string ErrorEmail => Resource.ErrorEmail;

        public static string ErrorExonerationInstitution => Resource.ErrorExonerationInstitution;

        public static string ErrorExonerationPercent => Resource.ErrorExonerationPercent;

        public static string ErrorExonerationPercentNegative => Resource.ErrorExonerationPercentNegative;

        public static string ErrorExportInvoice => Resource.ErrorExportInvoice;

        public static string ErrorFax => Resource.ErrorFax;

        public static string ErrorFaxNegative => Resource.ErrorFaxNegative;

        public static string ErrorGenerated => Resource.ErrorGenerated;

        public static string ErrorID => Resource.ErrorID;

        public static string ErrorInvoice => Resource.ErrorInvoice;

        public static string ErrorInvoiceNumber => Resource.ErrorInvoiceNumber;

        public static string ErrorLengthID01 => Resource.ErrorLengthID01;

        public static string ErrorLengthID02 => Resource.ErrorLengthID02;

        public static string ErrorLoadingData => Resource.ErrorLoadingData;

        public static string ErrorLogin => Resource.ErrorLogin;

        public static string ErrorMaxlenghtOtherCharges => Resource.ErrorMaxlenghtOtherCharges;

        public static string ErrorMessage => Resource.ErrorMessage;

        public static string ErrorMessageGettingData => Resource.ErrorMessageGettingData;

        public static string ErrorMessagePdf => Resource.ErrorMessagePdf;

        public static string ErrorMessageRegister => Resource.ErrorMessageRegister;

        public static string ErrorMessageRemenberPassword => Resource.ErrorMessageRemenberPassword;

        public static string ErrorMessageXMLApproved => Resource.ErrorMessageXMLApproved;

        public static string ErrorMessageXMLHacienda => Resource.ErrorMessageXMLHacienda;

        public static string ErrorName => Resource.ErrorName;

        public static string ErrorNameFantasy => Resource.ErrorNameFantasy;

        public static string ErrorNameProduct => Resource.ErrorNameProduct;

        public static string ErrorNumberPercent => Resource.ErrorNumberPercent;

        public static string ErrorOservation => Resource.ErrorOservation;

        public static string ErrorOtherCharges => Resource.ErrorOtherCharges;

        public static string ErrorPassword => Resource.ErrorPassword;

        public static string ErrorPasswordLength => Resource.ErrorPasswordLength;

        public static string ErrorPercentOtherCharges => Resource.ErrorPercentOtherCharges;

        public static string ErrorPhone => Resource.ErrorPhone;

        public static string ErrorPhoneNegative => Resource.ErrorPhoneNegative;

        public static string ErrorPreviewMessage => Resource.ErrorPreviewMessage;

        public static string ErrorPrice => Resource.ErrorPrice;

        public static string ErrorPriceNegative => Resource.ErrorPriceNegative;

        public static string ErrorProductPriceEqual => Resource.ErrorProductPriceEqual;

        public static string ErrorProforma => Resource.ErrorProforma;

        public static string ErrorReceipt => Resource.ErrorReceipt;

        public static string ErrorResendMessage => Resource.ErrorResendMessage;

        public static string ErrorSelectCanton => Resource.ErrorSelectCanton;

        public static string ErrorSelectCountry => Resource.ErrorSelectCountry;

        public static string ErrorSelectCustomer => Resource.ErrorSelectCustomer;

        public static string ErrorSelectDistrict => Resource.ErrorSelectDistrict;

        public static string ErrorSelectID => Resource.ErrorSelectID;

        public static string ErrorSelectImpuesto => Resource.ErrorSelectImpuesto;

        public static string ErrorSelectNeighborhood => Resource.ErrorSelectNeighborhood;

        public static string ErrorSelectProvince => Resource.ErrorSelectProvince;

        public static string ErrorSelectUnidad => Resource.ErrorSelectUnidad;

        public static string ErrorTaxeEqual => Resource.ErrorTaxeEqual;

        public static string ErrorTicket => Resource.ErrorTicket;

        public static string ErrorTypeChange => Resource.ErrorTypeChange;

        public static string ErrorUnitComertial => Resource.ErrorUnitComertial;

        public static string ErrorWebSite => Resource.ErrorWebSite;

        public static string ExonerationInstitution => Resource.ExonerationInstitution;

        public static string ExonerationInstitutionPlaceholder => Resource.ExonerationInstitutionPlaceholder;

        public static string ExonerationSelected => Resource.ExonerationSelected;

        public static string Expenses => Resource.Expenses;

        public static string Expiration => Resource.Expiration;

        public static string ExportInvoice => Resource.ExportInvoice;

        public static string ExportInvoiceTemplate => Resource.ExportInvoiceTemplate;

        public static string Fax => Resource.Fax;

        public static string FaxPlaceholder => Resource.FaxPlaceholder;

        public static string FilterPlaceholder => Resource.FilterPlaceholder;

        public static string ForgotPassword => Resource.ForgotPassword;

        public static string Format => Resource.Format;

        public static string FormatPredetermined => Resource.FormatPredetermined;

        public static string General => Resource.General;

        public static string Generals => Resource.Generals;

        public static string Generating => Resource.Generating;

        public static string GeneratingDocument => Resource.GeneratingDocument;

        public static string Generated => Resource.Generated;

        public static string GetTypeChange => Resource.GetTypeChange;

        public static string GettingTypeChange => Resource.GettingTypeChange;

        public static string Help => Resource.Help;

        public static string Id => Resource.Id;

        public static string IdNumberThird => Resource.IdNumberThird;

        public static string IdPlaceholder => Resource.IdPlaceholder;

        public static string Include => Resource.Include;

        public static string Incomes => Resource.Incomes;

        public static string Indication => Resource.Indication;

        public static string Invoice => Resource.Invoice;

        public static string InvoiceNumber => Resource.InvoiceNumber;

        public static string InvoicePlaceholder => Resource.InvoicePlaceholder;

        public static string InvoiceTemplate => Resource.InvoiceTemplate;

        public static string IVA => Resource.IVA;

        public static string IVAReturned => Resource.IVAReturned;

        public static string ListCompanies => Resource.ListCompanies;

        public static string ListCreditNote => Resource.ListCreditNote;

        public static string ListCustomer => Resource.ListCustomer;

        public static string ListDebitNote => Resource.ListDebitNote;

        public static string ListInvoices => Resource.ListInvoices;

        public static string ListProducts => Resource.ListProducts;

        public static string ListProductsPrice => Resource.ListProductsPrice;

        public static string ListProforma => Resource.ListProforma;

        public static string ListReceipt => Resource.ListReceipt;

        public static string ListReports => Resource.ListReports;

        public static string ListTickets => Resource.ListTickets;

        public static string Loading => Resource.Loading;

        public static string LoadingList => Resource.LoadingList;

        public static string Login => Resource.Login;

        public static string Logging => Resource.Logging;

        public static string LoginNow => Resource.LoginNow;

        public static string Logo => Resource.Logo;

        public static string Logout => Resource.Logout;

        public static string Message => Resource.Message;

        public static string MessageActivateCustomer => Resource.MessageActivateCustomer;

        public static string MessageActivateProduct => Resource.MessageActivateProduct;

        public static string MessageConfirmation => Resource.MessageConfirmation;

        public static string MessageInactivatedCustomer => Resource.MessageInactivatedCustomer;

        public static string MessageInactivatedProduct => Resource.MessageInactivatedProduct;

        public static string MessageResponseActivateCustomer => Resource.MessageResponseActivateCustomer;

        public static string MessageResponseActivateProduct => Resource.MessageResponseActivateProduct;

        public static string MessageResponseAddActivityEconomic => Resource.MessageResponseAddActivityEconomic;

        public static string MessageResponseCancelReceipt => Resource.MessageResponseCancelReceipt;

        public static string MessageResponseContact => Resource.MessageResponseContact;

        public static string MessageResponseDisableCompany => Resource.MessageResponseDisableCompany;

        public static string MessageResponseDiscount => Resource.MessageResponseDiscount;

        public static string MessageResponseDownloadDocument => Resource.MessageResponseDownloadDocument;

        public static string MessageResponseDownloadDocumentPDF => Resource.MessageResponseDownloadDocumentPDF;

        public static string MessageResponseDownloadInvoicePDF => Resource.MessageResponseDownloadInvoicePDF;

        public static string MessageResponseDownloadXMLApproved => Resource.MessageResponseDownloadXMLApproved;

        public static string MessageResponseDownloadXMLHacienda => Resource.MessageResponseDownloadXMLHacienda;

        public static string MessageResponseEditCodeActivity => Resource.MessageResponseEditCodeActivity;

        public static string MessageResponseEditCompany => Resource.MessageResponseEditCompany;

        public static string MessageResponseEditCompanyFormat => Resource.MessageResponseEditCompanyFormat;

        public static string MessageResponseEditCustomer => Resource.MessageResponseEditCustomer;

        public static string MessageResponseEditPrice => Resource.MessageResponseEditPrice;

        public static string MessageResponseEditProduct => Resource.MessageResponseEditProduct;

        public static string MessageResponseEliminateCustomer => Resource.MessageResponseEliminateCustomer;

        public static string MessageResponseEliminatePrice => Resource.MessageResponseEliminatePrice;

        public static string MessageResponseEliminatePriceProduct => Resource.MessageResponseEliminatePriceProduct;

        public static string MessageResponseEliminateProduct => Resource.MessageResponseEliminateProduct;

        public static string MessageResponseEnableCompany => Resource.MessageResponseEnableCompany;

        public static string MessageResponseEliminateActivityEconomic => Resource.MessageResponseEliminateActivityEconomic;

        public static string MessageResponseErrorActivityEconomic => Resource.MessageResponseErrorActivityEconomic;

        public static string MessageResponseExoneration => Resource.MessageResponseExoneration;

        public static string MessageResponseExonerationCabys => Resource.MessageResponseExonerationCabys;

        public static string MessageResponseId => Resource.MessageResponseId;

        public static string MessageResponseImpuestoProducto => Resource.MessageResponseImpuestoProducto;

        public static string MessageResponseInactivatedCustomer => Resource.MessageResponseInactivatedCustomer;

        public static string MessageResponseInactivatedProduct => Resource.MessageResponseInactivatedProduct;

        public static string MessageResponseNewCompany => Resource.MessageResponseNewCompany;

        public static string MessageResponseNewCreditNote => Resource.MessageResponseNewCreditNote;

        public static string MessageResponseNewCustomer => Resource.MessageResponseNewCustomer;

        public static string MessageResponseNewDebeitNote => Resource.MessageResponseNewDebeitNote;

        public static string MessageResponseNewInvoice => Resource.MessageResponseNewInvoice;

        public static string MessageResponseNewPrice => Resource.MessageResponseNewPrice;

        public static string MessageResponseNewProduct => Resource.MessageResponseNewProduct;

        public static string MessageResponseNewProforma => Resource.MessageResponseNewProforma;

        public static string MessageResponseNewReceipt => Resource.MessageResponseNewReceipt;

        public static string MessageResponseNewTicket => Resource.MessageResponseNewTicket;

        public static string MessageResponseRegister => Resource.MessageResponseRegister;

        public static string MessageResponseRemenberPassword => Resource.MessageResponseRemenberPassword;

        public static string MessageResponseReverseDocument => Resource.MessageResponseReverseDocument;

        public static string MethodPayment => Resource.MethodPayment;

        public static string Name => Resource.Name;

        public static string NameFantasy => Resource.NameFantasy;

        public static string NameFantasyPlaceholder => Resource.NameFantasyPlaceholder;

        public static string NamePlaceholder => Resource.NamePlaceholder;

        public static string NameThird => Resource.NameThird;

        public static string Neighborhood => Resource.Neighborhood;

        public static string No => Resource.No;

        public static string None => Resource.None;

        public static string Number => Resource.Number;

        public static string NumberPercent => Resource.NumberPercent;

        public static string NumberPercentPlaceholder => Resource.NumberPercentPlaceholder;

        public static string Observation => Resource.Observation;

        public static string OnlyCredit => Resource.OnlyCredit;

        public static string OtherCharges => Resource.OtherCharges;

        public static string Password => Resource.Password;

        public static string PasswordPlaceholder => Resource.PasswordPlaceholder;

        public static string PdfViewer => Resource.PdfViewer;

        public static string Percent => Resource.Percent;

        public static string Personalized => Resource.Personalized;

        public static string Phone => Resource.Phone;

        public static string PhonePlaceholder => Resource.PhonePlaceholder;

        public static string PlanName => Resource.PlanName;

        public static string PointSale => Resource.PointSale;

        public static string PreviewFormat => Resource.PreviewFormat;

        public static string Price => Resource.Price;

        public static string PricePlaceholder => Resource.PricePlaceholder;

        public static string PrincipalPage => Resource.PrincipalPage;

        public static string Product => Resource.Product;

        public static string Products => Resource.Products;

        public static string Prices => Resource.Prices;

        public static string ProductTaxes => Resource.ProductTaxes;

        public static string Profile => Resource.Profile;

        public static string Proforma => Resource.Proforma;

        public static string ProformaTemplate => Resource.ProformaTemplate;

        public static string Print => Resource.Print;

        public static string PrintDocument => Resource.PrintDocument;

        public static string Province => Resource.Province;

        public static string Provitional => Resource.Provitional;

        public static string Quantity => Resource.Quantity;

        public static string Receipt => Resource.Receipt;

        public static string ReceiptButton => Resource.ReceiptButton;

        public static string ReceiptDetail => Resource.ReceiptDetail;

        public static string ReceiptTemplate => Resource.ReceiptTemplate;

        public static string RecoverPassword => Resource.RecoverPassword;

        public static string Register => Resource.Register;

        public static string Registering => Resource.Registering;

        public static string RegisterNow => Resource.RegisterNow;

        public static string RegisterTicket => Resource.RegisterTicket;

        public static string RememberCredentials => Resource.RememberCredentials;

        public static string ReportMessage => Resource.ReportMessage;

        public static string Reports => Resource.Reports;

        public static string Resend => Resource.Resend;

        public static string ResendDocument => Resource.ResendDocument;

        public static string ResendDocuments => Resource.ResendDocuments;

        public static string ResendReceipt => Resource.ResendReceipt;

        public static string Reverse => Resource.Reverse;

        public static string Reversing => Resource.Reversing;

        public static string Royalty => Resource.Royalty;

        public static string Save => Resource.Save;

        public static string SaveActivity => Resource.SaveActivity;

        public static string SaveButton => Resource.SaveButton;

        public static string SaveChanges => Resource.SaveChanges;

        public static string SaveData => Resource.SaveData;

        public static string SaveOtherCharges => Resource.SaveOtherCharges;

        public static string Searching => Resource.Searching;

        public static string SelectCanton => Resource.SelectCanton;

        public static string SelectCode => Resource.SelectCode;

        public static string SelectCoin => Resource.SelectCoin;

        public static string SelectCountry => Resource.SelectCountry;

        public static string SelectCreditNoteTemplate => Resource.SelectCreditNoteTemplate;

        public static string SelectDebitNoteTemplate => Resource.SelectDebitNoteTemplate;

        public static string SelectDevice => Resource.SelectDevice;

        public static string SelectDistrict => Resource.SelectDistrict;

        public static string SelectExportInvoiceTemplate => Resource.SelectExportInvoiceTemplate;

        public static string SelectID => Resource.SelectID;

        public static string SelectInvoiceTemplate => Resource.SelectInvoiceTemplate;

        public static string SelectNeighborhood => Resource.SelectNeighborhood;

        public static string SelectProformaTemplate => Resource.SelectProformaTemplate;

        public static string SelectProvince => Resource.SelectProvince;

        public static string SelectReceiptTemplate => Resource.SelectReceiptTemplate;

        public static string SelectTaxe => Resource.SelectTaxe;

        public static string SelectTicketTemplate => Resource.SelectTicketTemplate;

        /// <summary>
        /// The left-hand name differs from the Resource member it reads: SelectUnidad returns
        /// Resource.SelectUnit. A search for one name will not find the other, so renaming or
        /// removing either side needs both names checked.
        /// </summary>
        public static string SelectUnidad => Resource.SelectUnit;

        public static string SendButton => Resource.SendButton;

        public static string Sending => Resource.Sending;

        public static string Service => Resource.Service;

        public static string Settings => Resource.Settings;

        public static string SpeakNow => Resource.SpeakNow;

        public static string State => Resource.State;

        public static string SubTotal => Resource.SubTotal;

        public static string Suggestion => Resource.Suggestion;

        public static string Taxe => Resource.Taxe;

        public static string Ticket => Resource.Ticket;

        public static string Tickets => Resource.Tickets;

        public static string TicketTemplate => Resource.TicketTemplate;

        public static string Time => Resource.Time;

        public static string TitleDocument => Resource.TitleDocument;

        public static string TitleSearch => Resource.TitleSearch;

        public static string TitleTicket => Resource.TitleTicket;

        public static string To => Resource.To;

        public static string Total => Resource.Total;

        public static string TypeChange => Resource.TypeChange;

        public static string TypeChangeConfirmation => Resource.TypeChangeConfirmation;

        public static string Type => Resource.Type;

        public static string TypeCode => Resource.TypeCode;

        public static string TypeDocument => Resource.TypeDocument;

        public static string TypeExoneration => Resource.TypeExoneration;

        public static string TypeID => Resource.TypeID;

        public static string TypeInvoice => Resource.TypeInvoice;

        public static string TypePay => Resource.TypePay;

        public static string Unit => Resource.Unit;

        /// <summary>
        /// The public name UnidadComercial reads Resource.UnitComercial, not a Resource member of
        /// the same name. Code binding to UnidadComercial is unaffected if the Resource key is
        /// renamed, as long as this line is updated with it.
        /// </summary>
        public static string UnidadComercial => Resource.UnitComercial;

        /// <summary>
        /// Like the line above, this maps the name UnidadComercialPlaceholder to the differently
        /// named Resource.UnitComercialPlaceholder.
        /// </summary>
        public static string UnidadComercialPlaceholder => Resource.UnitComercialPlaceholder;

        public static string User => Resource.User;

        public static string Web => Resource.Web;

        public static string WebPlaceholder => Resource.WebPlaceholder;

        public static string XMLApprovedDownload => Resource.XMLApprovedDownload;

        public static string Yes => Resource.Yes;

        public static string Ok => Resource.Ok;

        public static string Information => Resource.Information;

        public static string MessageChoosePrinter => Resource.MessageChoosePrinter;

        public static string MessageNotFound => Resource.MessageNotFound;

        public static string Printing => Resource.Printing;

        public static string Recharges => Resource.Recharges;

        public static string AddRecharges => Resource.AddRecharges;

        public static string ActivateButton => Resource.ActivateButton;

        public static string ErrorMessageInvalidCode => Resource.ErrorMessageInvalidCode;

        public static string AlertPlanAboutToExpire1 => Resource.AlertPlanAboutToExpire1;

        public static string AlertDaysOn => Resource.AlertDaysOn;

        public static string AlertPlanAboutToExpire2 => Resource.AlertPlanAboutToExpire2;

        public static string AlertExpiredPlan => Resource.AlertExpiredPlan;

        public static string AlertPlanBelsalia => Resource.AlertPlanBelsalia;

        public static string AlertPlanCyvilor => Resource.AlertPlanCyvilor;

        public static string AlertPlanInfoClient => Resource.AlertPlanInfoClient;

        public static string AlertWithoutDocumentsP1 => Resource.AlertWithoutDocumentsP1;

        public static string AlertWithoutDocumentsP2 => Resource.AlertWithoutDocumentsP2;

        public static string DearCustomer => Resource.DearCustomer;

        public static string Thanks => Resource.Thanks;

        public static string ImportantAnnouncement => Resource.ImportantAnnouncement;

        public static string Customized => Resource.Customized;

        public static string Delete => Resource.Delete;

        public static string ActivateInventories => Resource.ActivateInventories;

        public static string SelectStorage => Resource.SelectStorage;

        public static string SelectProvider => Resource.SelectProvider;

        public static string InStock => Resource.InStock;

        public static string DontHaveStock => Resource.DontHaveStock;

        public static string InitialCost => Resource.InitialCost;

        public static string Cost => Resource.Cost;

        public static string Subfamily => Resource.Subfamily;

        public static string Family => Resource.Family;

        public static string AddProductInventories => Resource.AddProductInventories;

        public static string ErrorCodeProductInventories => Resource.ErrorCodeProductInventories;

        public static string MessageResponseNewConfigInventories => Resource.MessageResponseNewConfigInventories;

        public static string ConfirmationMessage => Resource.ConfirmationMessage;

        public static string ErrorMessageDuplicateProductCodes => Resource.ErrorMessageDuplicateProductCodes;

        public static string ErrorMessageProductStock => Resource.ErrorMessageProductStock;

        public static string ConfirmationMessageInsufficientStock => Resource.ConfirmationMessageInsufficientStock;

        public static string Confirmation => Resource.Confirmation;

        public static string FaQCreateCount => Resource.FaQCreateCount;

        public static string FaQWhereBuy => Resource.FaQWhereBuy;

        public static string FaQWhereBuyRecargues => Resource.FaQWhereBuyRecargues;

        public static string FaQDeleteCount => Resource.FaQDeleteCount;

        /// <summary>
        /// The identifier contains the non-ASCII letter ì. C# accepts Unicode letters in
        /// identifiers, but callers must use the identical character. A plain "i" names a
        /// different, nonexistent member and fails to compile.
        /// </summary>
        public static string FaQOthersServìces => Resource.FaQOthersServìces;

        public static string FaQMoreInfo => Resource.FaQMoreInfo;

        public static string FaQCreateCountAnswer => Resource.FaQCreateCountAnswer;

        public static string FaQWhereBuyAnswer => Resource.FaQWhereBuyAnswer;

        public static string FaQWhereBuyRecarguesAnswer => Resource.FaQWhereBuyRecarguesAnswer;

        public static string FaQDeleteCountAnswer => Resource.FaQDeleteCountAnswer;

        /// <summary>
        /// The same ì character appears in this name and in the Resource member it reads. Both
        /// spellings must match exactly for the line to compile.
        /// </summary>
        public static string FaQOthersServìcesAnswer => Resource.FaQOthersServìcesAnswer;

        public static string FaQMoreInfoAnswer => Resource.FaQMoreInfoAnswer;

        public static string Guides => Resource.Guides;

        public static string Contact => Resource.Contact;

        public static string Company => Resource.Company;

        public static string ErrorMessageInventariesConfigInactive => Resource.ErrorMessageInventariesConfigInactive;

        public static string Synchronize => Resource.Synchronize;

        public static string SyncProductoFromIntentories => Resource.SyncProductoFromIntentories;

        public static string ErrorMessageTypeChangeZero => Resource.ErrorMessageTypeChangeZero;

        /// <summary>
        /// This is the last forwarding property. A new string is added by creating the Resource
        /// entry and then a line here in the same form. Until the property exists, code using the
        /// Languages class cannot reach the new entry through it.
        /// </summary>
        public static string IvaInvoiceOnCredit => Resource.IvaInvoiceOnCredit;
    }
}
