/*
 * Loads the stored client's invoices for a date range from the invoice service. It keeps the full
 * result in Invoices and a slice of at most five items in PaginInvoices for display. The
 * constructor reads the client and company from secure storage and sets the range to the current
 * month so far. GetListInvoices and SearchtoList each fetch the list, replace Invoices and cache
 * it as JSON under "ListInvoicesIVA". SearchtoList also cuts a page, while GetPaginInvoices cuts
 * one from the list already loaded. Setters raise PropertyChanged for binding.
 */
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.SecureStorage;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public class SelectIVAInvoiceOnCreditVM : INotifyPropertyChanged
    {
		ObservableCollection<Factura> invoices;
		/// <summary>
		/// Public auto-property that MinDate reads and writes; assigning minDate directly raises no
		/// MinDate notification.
		/// </summary>
		public DateTime minDate { get; set; }
		ObservableCollection<Factura> paginInvoices = null;
		int pageCount = 0;
		/// <summary>
		/// Count of items in Invoices, set after every fetch or slice.
		/// </summary>
		decimal records = 0;
		bool bAvanzada = false;
		string clienteId;
		public DateTime MinDate
		{
			get => minDate;
			set
			{
				minDate = value;
				OnPropertyChanged("MinDate");
			}
		}
		public string Cia_id { get; set; }
		public DateTime FechaInicio { get; set; }
		public DateTime FechaFin { get; set; }
		public ObservableCollection<Factura> Invoices
		{
			get => invoices;
			set
			{
				invoices = value;
				OnPropertyChanged("Invoices");
			}
		}
		public ObservableCollection<Factura> PaginInvoices
		{
			get => paginInvoices;
			set
			{
				paginInvoices = value;
				OnPropertyChanged("PaginInvoices");
			}
		}
		public int PageCount
		{
			get => pageCount;
			set
			{
				pageCount = value;
				OnPropertyChanged("PageCount");
			}
		}
		public decimal Records
		{
			get => records;
			set
			{
				records = value;
				OnPropertyChanged("Records");
			}
		}
		public bool BAvanzada
		{
			get => bAvanzada;
			set
			{
				bAvanzada = value;
				OnPropertyChanged("BAvanzada");
			}
		}
		public string ClienteId
		{
			get => clienteId;
			set
			{
				clienteId = value;
				OnPropertyChanged("ClienteId");
			}
		}
		public Command BusquedaCommand { get; set; }
		public Command AdvancedCommand { get; set; }
		public SelectIVAInvoiceOnCreditVM()
        {
			minDate = Convert.ToDateTime("1900 - 01 - 01");			
			string datosCliente;
			Cliente datosClientes = new Cliente();
			// With no stored client, the pop is requested but not awaited and construction
			// continues, so ClienteId stays null.
			if (!String.IsNullOrEmpty(CrossSecureStorage.Current.GetValue("datosCliente")))
			{
				datosCliente = CrossSecureStorage.Current.GetValue("datosCliente");
				datosClientes = JsonConvert.DeserializeObject<Cliente>(datosCliente);
				ClienteId = datosClientes.Cliente_id.ToString();
			}
			else
			{
				Application.Current.MainPage.Navigation.PopAsync();
			}
			Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
			DateTime dateTime = DateTime.Now;
			Invoices = new ObservableCollection<Factura>();
			// The default range runs from the first of the current month to now; on the 17th it
			// covers the 1st through the current moment.
			FechaInicio = new DateTime(dateTime.Year, dateTime.Month, 1);
			FechaFin = DateTime.Now;
			// AdvancedCommand only toggles BAvanzada.
			AdvancedCommand = new Command(BusquedaAvanzada);
		}
		/// <summary>
		/// index is the start offset of the page. Zero yields the first min(5, Count) items;
		/// otherwise items index to index+4 are taken, with the end clamped to Count. With Count 12
		/// and index 10, this returns items 10 and 11; with index 15, the loop never runs and the
		/// page is empty.
		/// </summary>
		public ObservableCollection<Factura> GetPaginInvoices(int index)
		{
			try
			{
				List<Factura> T_invoices = new List<Factura>();
				var size = 0;
				if (index == 0)
				{
					if (5 > Invoices.Count)
					{
						index = Invoices.Count;
					}
					else
					{
						index = 5;
					}
				}
				else
				{
					size = index;
					index = index + 5;
					if (index > Invoices.Count)
					{
						index = Invoices.Count;
					}
				}
				for (int i = size; i < index; i++)
				{
					T_invoices.Add(Invoices[i]);
				}
				PaginInvoices = new ObservableCollection<Factura>(T_invoices);
				Records = Invoices.Count;
				return PaginInvoices;
			}
			catch (Exception)
			{
				// Any exception, such as a negative index reaching Invoices[-1], yields an empty
				// page instead of propagating.
				return PaginInvoices = new ObservableCollection<Factura>();
			}
		}
		public async Task<ObservableCollection<Factura>> GetListInvoices(string busqueda = "")
		{
			try
			{
				// The loading dialog stays visible until the using block ends, after the fetch and
				// cache write.
				using (UserDialogs.Instance.Loading(Languages.LoadingList, null, null, true))
				{
					Factura invoice_service = new Factura();
					// long.Parse throws on a null or non-numeric company id; the catch then shows
					// an alert and empties Invoices.
					invoice_service.Cia_id = long.Parse(Cia_id);
					invoice_service.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
					var x = await invoice_service.GetInvoices(FechaInicio, FechaFin, 5, busqueda, true, ClienteId, "0");
					var temporalList = x.Obj;
					Invoices = new ObservableCollection<Factura>(temporalList);
					Records = x.Obj.Count;
					var listInvoices = JsonConvert.SerializeObject(Invoices);
					// Overwrites any list cached by an earlier fetch or search.
					CrossSecureStorage.Current.SetValue("ListInvoicesIVA", listInvoices);
				}
				return Invoices;
			}
			catch (Exception)
			{
				await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessageGettingData, Languages.Accept);
				return Invoices = new ObservableCollection<Factura>();
			}
		}
		/// <summary>
		/// Fetches with word as the search text, then cuts the page at index with the same rules as
		/// GetPaginInvoices. On failure it shows no alert: Invoices keeps its previous value and an
		/// empty page is returned.
		/// </summary>
		public async Task<ObservableCollection<Factura>> SearchtoList(string word, int index)
		{
			try
			{
				using (UserDialogs.Instance.Loading(Languages.LoadingList, null, null, true))
				{
					Factura invoice_service = new Factura();
					invoice_service.Cia_id = long.Parse(Cia_id);
					invoice_service.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
					// Like GetListInvoices, this query passes ClienteId, or "0" when no client is stored.
					var x = await invoice_service.GetInvoices(FechaInicio, FechaFin, 5, word, true, ClienteId ?? "0", "0");
					var temporalList = x.Obj;
					Invoices = new ObservableCollection<Factura>(temporalList);
					Records = x.Obj.Count;
					var listInvoices = JsonConvert.SerializeObject(Invoices);
					CrossSecureStorage.Current.SetValue("ListInvoicesIVA", listInvoices);


					List<Factura> T_invoices = new List<Factura>();
					var size = 0;
					if (index == 0)
					{
						if (5 > Invoices.Count)
						{
							index = Invoices.Count;
						}
						else
						{
							index = 5;
						}
					}
					else
					{
						size = index;
						index = index + 5;
						if (index > Invoices.Count)
						{
							index = Invoices.Count;
						}
					}
					for (int i = size; i < index; i++)
					{
						T_invoices.Add(Invoices[i]);
					}
					PaginInvoices = new ObservableCollection<Factura>(T_invoices);
					Records = Invoices.Count;
					return PaginInvoices;
				}

			}
			catch (Exception)
			{
				return PaginInvoices = new ObservableCollection<Factura>();
			}
		}
		/// <summary>
		/// Stores the chosen invoice's id and Clave for later reads; a null invoice throws here.
		/// </summary>
		public void selectInvoice(Factura invoice)
		{
			CrossSecureStorage.Current.SetValue("InvoiceIVANumber", invoice.FacturaId.ToString());
			CrossSecureStorage.Current.SetValue("InvoiceIVAConsecutive", invoice.Clave);			
		}
		public void BusquedaAvanzada()
		{
			// Flips the flag through the property so the binding is notified.
			BAvanzada = !bAvanzada;
		}
		public event PropertyChangedEventHandler PropertyChanged;
		void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
