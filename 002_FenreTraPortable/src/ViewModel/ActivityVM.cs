/*
 * Backs the economic-activity screens: the company's registered list, a paged search, and add,
 * edit and delete actions. Each server call builds a throwaway CodeActivity that carries the
 * company id from "ciaFCL" and the token from "tokenFCL", awaits one of its methods, and copies
 * the reply into bindable properties or shows an alert. AddActivity loads a chosen search result
 * into Name, Description and CodeActivity, and SaveActivity then posts that code. The write
 * operations clear IsEnabled while a request runs and set it back on each failure, success and
 * exception path. List heights are 123 per item.
 */
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using FenreTra.Portable.Helpers;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Plugin.SecureStorage;
using System.Collections.ObjectModel;
using Acr.UserDialogs;

namespace FenreTra.Portable.ViewModel
{
    public class ActivityVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the activities already registered for the company and is filled by GetActivities.
        /// </summary>
        private ObservableCollection<CodeActivity> activities = null;
        /// <summary>
        /// Holds the current page of search results and is filled by GetActivitiesPaging.
        /// </summary>
        private ObservableCollection<CodeActivity> activitiesadd = null;
        private int height;
        private bool isVisible;
        private bool isEnabled;
        /// <summary>
        /// Stored as a string and passed through long.Parse on every call, so a missing or
        /// non-numeric value throws at that point.
        /// </summary>
        public string Cia_id { get; set; }
        /// <summary>
        /// This auto-property is the storage behind Name, so writing name directly changes Name
        /// without raising PropertyChanged.
        /// </summary>
        public string name { get; set; }
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string description { get; set; }
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }
        public int Height
        {
            get { return height; }
            set
            {
                height = value;
                OnPropertyChanged("Height");
            }
        }

        /// <summary>
        /// Starts at one item's height, so an empty result list still gets a 123-unit area.
        /// </summary>
        private int heightAdd = 123;
        public int HeightAdd
        {
            get { return heightAdd; }
            set
            {
                heightAdd = value;
                OnPropertyChanged("HeightAdd");
            }
        }

        public ObservableCollection<CodeActivity> Activities
        {
            get { return activities; }
            set
            {
                activities = value;
                OnPropertyChanged("Activities");
            }
        }

        public ObservableCollection<CodeActivity> ActivitiesAdd
        {
            get { return activitiesadd; }
            set
            {
                activitiesadd = value;
                OnPropertyChanged("ActivitiesAdd");
            }
        }
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private bool isVisibleAdd = false;
        public bool IsVisibleAdd
        {
            get { return isVisibleAdd; }
            set
            {
                isVisibleAdd = value;
                OnPropertyChanged("IsVisibleAdd");
            }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        private decimal records;
        /// <summary>
        /// Total match count reported by the server for the last paged search, not the number of
        /// items on the page.
        /// </summary>
        public decimal Records
        {
            get { return records; }
            set
            {
                records = value;
                OnPropertyChanged("Records");
            }
        }
        private int row;
        public int Row
        {
            get { return row; }
            set
            {
                row = value;
                OnPropertyChanged("Row");
            }
        }
        /// <summary>
        /// Private storage behind CodeActivity; writes to it skip the setter's stripping.
        /// </summary>
        private string codeActivity { get; set; }
        public string CodeActivity
        {
            get { return codeActivity; }
            set
            {
                codeActivity = value;
                OnPropertyChanged("CodeActivity");
                // The setter strips commas and hyphens by assigning CodeActivity again, which
                // re-enters itself. Tracing "01-23,4": the comma is removed to give "01-234", the
                // nested call removes the hyphen to give "01234", and a third call finds nothing.
                // Back in the outer call, CodeActivity is already "01234", so its hyphen check is
                // false. PropertyChanged fires three times.
                if (!string.IsNullOrEmpty(CodeActivity))
                {
                    if (CodeActivity.Contains(","))
                    {
                        CodeActivity = CodeActivity.Replace(",", "");
                    }
                    if (CodeActivity.Contains("-"))
                    {
                        CodeActivity = CodeActivity.Replace("-", "");
                    }
                }
            }
        }

        public Command addActivityCommand { get; set; }

        public Command editCodeActivityCommand { get; set; }

        public Command saveActivityCommand { get; set; }

        public ActivityVM()
        {
            isEnabled = true;
            isVisible = false;
            row = 0;
            Cia_id = CrossSecureStorage.Current.GetValue("ciaFCL");
            // This writes the backing field, so the stored code is neither stripped nor announced.
            codeActivity = CrossSecureStorage.Current.GetValue("cdActivity");
            addActivityCommand = new Command(GotoAddActivity);
            editCodeActivityCommand = new Command(SaveEditActivity);
            saveActivityCommand = new Command(SaveActivity);
        }

        /// <summary>
        /// The search text, page size (default 5) and index (default 0) go to the server unchanged.
        /// The method replaces ActivitiesAdd and sizes the area at 123 per result with a floor of
        /// 123, so 3 results give 369. It returns the same collection it assigned. There is no
        /// try/catch, so parse and network errors reach the awaiting caller.
        /// </summary>
        public async Task<ObservableCollection<CodeActivity>> GetActivitiesPaging(string busqueda, int cantidad = 5, int indice = 0)
        {
            CodeActivity activity = new CodeActivity();
            activity.Cia_id = long.Parse(Cia_id);
            activity.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
            var res = await activity.GetActivitiesPaging(busqueda, cantidad, indice);
            var temporalList = res.Obj;
            ActivitiesAdd = new ObservableCollection<CodeActivity>(temporalList);
            if (ActivitiesAdd.Count == 0)
            {

                HeightAdd = 123;
            }
            else
            {
                HeightAdd = ActivitiesAdd.Count * 123;
            }

            Records = res.Total;
            return ActivitiesAdd;
        }

        /// <summary>
        /// This is async void, so callers cannot await it. DeleteActivity fires it and then shows
        /// its success alert while the reload may still be running.
        /// </summary>
        public async void GetActivities()
        {
            try
            {
                CodeActivity activity = new CodeActivity();
                activity.Cia_id = long.Parse(Cia_id);
                activity.Token = CrossSecureStorage.Current.GetValue("tokenFCL");

                var res = await activity.GetActivitiesEconomics();
                var temporalList = res.Obj;

                int countButtonId = 0;
                // All is used only for its side effect. The lambda always returns true, so every
                // item is visited and numbered in order: three items get buttonID 0, 1 and 2.
                temporalList.All(a => { a.buttonID = countButtonId++; return true; });
                Activities = new ObservableCollection<CodeActivity>(temporalList);
                if (Activities.Count == 0)
                {
                    // An empty result only hides the list, and Height keeps its previous value.
                    IsVisible = false;
                }
                else
                {
                    IsVisible = true;
                    Height = Activities.Count * 123;
                }
            }
            catch (Exception)
            {
                // Any failure, whether a null reply list, a bad company id or a network error,
                // hides the list without an alert.
                IsVisible = false;
                return;
            }
        }
        private async void GotoAddActivity()
        {
            AddActivityPage addactivityPage = new AddActivityPage();
            await Application.Current.MainPage.Navigation.PushAsync(addactivityPage);
        }

        /// <summary>
        /// This checks that CodeActivity is non-empty, then sends it to EditCodeActivity. The
        /// success alert appears only after the using block ends, so the loading indicator is gone
        /// by then.
        /// </summary>
        private async void SaveEditActivity()
        {
            try
            {
                var isValid = await ValidateDatatoEdit();
                if (!isValid)
                    return;

                IsEnabled = false;
                // Disposing the loading handle closes the indicator on every way out of the block,
                // including the early return and an exception.
                using (UserDialogs.Instance.Loading(Languages.Adding))
                {
                    CodeActivity activity = new CodeActivity();
                    activity.Cia_id = long.Parse(Cia_id);
                    activity.Token = CrossSecureStorage.Current.GetValue("tokenFCL");

                    var response = await activity.EditCodeActivity(CodeActivity);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;

                    }
                    IsEnabled = true;
                }
                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEditCodeActivity, Languages.Accept);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                IsEnabled = true;
                return;
            }

        }
        /// <summary>
        /// The parameter shadows the private codeActivity property, so inside this method the name
        /// refers to the item passed in. After confirmation, that item is deleted by its codigo and
        /// the registered list is reloaded.
        /// </summary>
        public async void DeleteActivity(CodeActivity codeActivity)
        {
            try
            {
                var answer = await Application.Current.MainPage.DisplayAlert(Languages.MessageConfirmation, Languages.EliminateCodeActivity + " " + codeActivity.gen_actividadesEconomicas.nombre + "?", Languages.Yes, Languages.No);
                if (!answer)
                    return;

                using (UserDialogs.Instance.Loading(Languages.Eliminate))
                {
                    IsEnabled = false;
                    CodeActivity activity = new CodeActivity();
                    activity.Cia_id = long.Parse(Cia_id);
                    activity.Token = CrossSecureStorage.Current.GetValue("tokenFCL");

                    var response = await activity.DeleteActivityEconomic(codeActivity.codigo);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    GetActivities();
                    IsEnabled = true;
                }
                await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseEliminateActivityEconomic, Languages.Accept);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                IsEnabled = true;
                return;
            }
        }
        /// <summary>
        /// Copies a search result into the form and shows the add section. Assigning CodeActivity
        /// goes through its setter, so commas and hyphens are stripped before SaveActivity posts
        /// it.
        /// </summary>
        public void AddActivity(CodeActivity codeActivity)
        {
            IsVisibleAdd = true;
            Name = codeActivity.nombre;
            Description = codeActivity.descripcion;
            CodeActivity = codeActivity.codigo;
            Row = 1;
        }
        /// <summary>
        /// This posts a two-element list, the company id as a string followed by the model holding
        /// the current CodeActivity. On an Ok response, response.Msg is itself parsed as a JSON
        /// Reply&lt;string&gt;.
        /// </summary>
        private async void SaveActivity()
        {
            try
            {

                using (UserDialogs.Instance.Loading(Languages.Save))
                {
                    IsEnabled = false;
                    CodeActivity activity = new CodeActivity();
                    activity.Cia_id = long.Parse(Cia_id);
                    activity.Token = CrossSecureStorage.Current.GetValue("tokenFCL");
                    ModelAddActivityEconomic aCodeActivity = new ModelAddActivityEconomic
                    {
                        codigoActividad = CodeActivity
                    };
                    // The order matters: the company id comes first and the activity payload
                    // second.
                    List<Object> ListJsonaddActivity = new List<Object>();
                    ListJsonaddActivity.Add(Cia_id);
                    ListJsonaddActivity.Add(aCodeActivity);
                    var response = await activity.PostAddActivityEconomic(ListJsonaddActivity);
                    if (!response.Ok)
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                        IsEnabled = true;
                        return;
                    }
                    IsEnabled = true;
                    var Respuesta = JsonConvert.DeserializeObject<Reply<string>>(response.Msg);
                    // Only an exact match with this server message is treated as a rejected
                    // addition; the page stays open so the user can choose again.
                    if (Respuesta.Msg.Equals("Error al intentar agregar la nueva referencia"))
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseErrorActivityEconomic, Languages.Accept);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert(Languages.Message, Languages.MessageResponseAddActivityEconomic, Languages.Accept);
                        // The page is popped only after the success alert is dismissed.
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorMessage, Languages.Accept);
                IsEnabled = true;
                return;
            }

        }
        private async Task<bool> ValidateDatatoEdit()
        {
            // Only null or empty fails; a code that is only spaces passes.
            if (string.IsNullOrEmpty(CodeActivity))
            {
                await Application.Current.MainPage.DisplayAlert(Languages.Error, Languages.ErrorCodeActivity, Languages.Accept);
                return false;
            }
            return true;
        }
        #region EVENTOS

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }
}
