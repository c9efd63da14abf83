/*
 * Loads one page of economic activity records for the company id held in secure storage, and saves
 * a chosen activity back to storage before leaving the page. The constructor reads the company id
 * once. GetCodeActivityPaging parses that id, sends it with the stored token to
 * ActividadEconomica, numbers the returned items, and publishes them and the record total through
 * change notifications. SaveActivity writes the selected code and description as JSON under a
 * storage key, then pops the current navigation page.
 */
using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public class CodeActivityVM: INotifyPropertyChanged
    {
        private ObservableCollection<gen_actividadesEconomicas> codeActivity = null;
        public ObservableCollection<gen_actividadesEconomicas> CodeActivity
        {
            get => codeActivity;
            set
            {
                codeActivity = value;
                OnPropertyChanged("CodeActivity");
            }
        }
        public string Cia_id { get; set; }
        private decimal records = 0;
        public decimal Records
        {
            get => records;
            set
            {
                records = value;
                OnPropertyChanged(nameof(Records));
            }
        }
        public CodeActivityVM()
        {
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
        }

        /// <summary>
        /// Any exception is swallowed and yields an empty collection, leaving CodeActivity and
        /// Records unchanged. This includes a missing or non-numeric company id rejected by
        /// Int64.Parse.
        /// </summary>
        public async Task<ObservableCollection<gen_actividadesEconomicas>> GetCodeActivityPaging(string busqueda="", int cantidad = 5, int indice = 0)
        {
            try
            {
                var codeActivity = new ActividadEconomica
                {
                    Cia_id = Int64.Parse(Cia_id),
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                var res = await codeActivity.GetListActivityEconomic(busqueda, cantidad, indice);
                var temporalList = res.Obj;
                int countButtonId = 0;
                // All is used only for its side effect: the lambda always returns true, so every
                // item is visited. buttonID restarts at 0 on each page, so five items get 0 to 4.
                temporalList.All(a => { a.buttonID = countButtonId++; return true; });
                CodeActivity = new ObservableCollection<gen_actividadesEconomicas>(temporalList);
                Records = res.Total;
                return CodeActivity;
            }
            catch (Exception)
            {
                return new ObservableCollection<gen_actividadesEconomicas>();
            }
        }
        /// <summary>
        /// Because this is async void, callers cannot await it. The storage write finishes before
        /// the page is popped.
        /// </summary>
        public async void SaveActivity(CodeActivity codeActivity)
        {
            CodeActivity typeCodeActivity = new CodeActivity()
            {
                codigo = codeActivity.codigo,
                descripcion = codeActivity.gen_actividadesEconomicas.nombre
            };
            CrossSecureStorage.Current.SetValue("Codeactivity", JsonConvert.SerializeObject(typeCodeActivity));
            await Application.Current.MainPage.Navigation.PopAsync();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
