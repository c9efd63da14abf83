using FenreTra.Portable.Models;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public class CodeCabysVM: INotifyPropertyChanged
    {
        private ObservableCollection<CodeCabys> codeCabys = null;

        public string Category { get; set; }
        public ObservableCollection<CodeCabys> CodeCabys
        {
            get => codeCabys;
            set
            {
                codeCabys = value;
                OnPropertyChanged("CodeCabys");
            }
        }
        public ObservableCollection<TypeCodecabys> listCategory1 { get; set; }
        public ObservableCollection<TypeCodecabys> ListCategory1
        {
            get => listCategory1;
            set
            {
                listCategory1 = value;
                OnPropertyChanged("ListCategory1");
            }
        }
        public TypeCodecabys selectCategory1 = new TypeCodecabys();
        /// <summary>
        /// GetListeCategories2 is async void, so this setter returns before ListCategory2 is
        /// replaced.
        /// </summary>
        public TypeCodecabys SelectCategory1
        {
            get => selectCategory1;
            set
            {
                selectCategory1 = value;
                OnPropertyChanged("SelectCategory1");
                // The picker sets null while its list is replaced.
                if(SelectCategory1 != null && SelectCategory1.categoria != "")
                {
                    // The chosen first-level codigo is the parent id, and "2" asks for the second
                    // level.
                    GetListeCategories2(SelectCategory1.codigo,"2");
                    IsVisible = true;
                }
                else
                {
                    // With SelectCategory2 cleared, GetCodeCabysPaging filters by
                    // SelectCategory1.codigo alone.
                    SelectCategory2 = null;
                    IsVisible = false;
                }
            }
        }
        public ObservableCollection<TypeCodecabys> listCategory2 { get; set; }
        public ObservableCollection<TypeCodecabys> ListCategory2
        {
            get => listCategory2;
            set
            {
                listCategory2 = value;
                OnPropertyChanged("ListCategory2");
            }
        }
        public TypeCodecabys selectCategory2 = new TypeCodecabys();
        public TypeCodecabys SelectCategory2
        {
            get => selectCategory2;
            set
            {
                selectCategory2 = value;
                OnPropertyChanged("SelectCategory2");
            }
        }
        public bool isVisible = false;
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }
        public bool isData = true;
        public bool IsData
        {
            get => isData;
            set
            {
                isData = value;
                OnPropertyChanged("IsData");
            }
        }
        private decimal records=0;
        public decimal Records
        {
            get => records;
            set
            {
                records = value;
                OnPropertyChanged(nameof(Records));
            }
        }
        private string search;
        public string Search
        {
            get => search;
            set
            {
                search = value;
                OnPropertyChanged(nameof(Search));
            }
        }
        /// <summary>
        /// This is the height of one result row; GetCodeCabysPaging multiplies it by the row count.
        /// </summary>
        private int height = 123;
        public int Height
        {
            get => height;
            set
            {
                height = value;
                OnPropertyChanged(nameof(Height));
            }
        }
        public CodeCabysVM()
        {
            Category = "";
            // This load is not awaited, so ListCategory1 stays null until the service answers.
            GetListeCategories1("", "1");
            // Assigning the field raises no change notification, but no handler can be attached
            // during construction.
            isVisible = false;
        }
        /// <summary>
        /// On failure the picker gets an empty list and SelectCategory1 keeps its previous value.
        /// </summary>
        private async void GetListeCategories1(string categoria_id, string categoriaNo)
        {
            try
            {
                var codeCabys = new Producto
                {
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                var res = await codeCabys.GetCategories(categoria_id, categoriaNo);
                List<TypeCodecabys> listTemporal = new List<TypeCodecabys>();
                listTemporal.Add(new TypeCodecabys 
                { 
                    categoria = "", 
                    descripcion = "Todos" 
                });
                res.Obj.All(a => { listTemporal.Add(a); return true; });
                ListCategory1 = new ObservableCollection<TypeCodecabys>(listTemporal);
                // Selecting the empty entry runs the else branch of the SelectCategory1 setter,
                // which hides the second picker.
                SelectCategory1 = ListCategory1.FirstOrDefault(c => c.categoria == "");
            }
            catch (Exception)
            {
                ListCategory1 = new ObservableCollection<TypeCodecabys>();
            }
        }
        /// <summary>
        /// This mirrors GetListeCategories1 for the second level. On failure ListCategory2 becomes
        /// empty and SelectCategory2 is left as it was.
        /// </summary>
        private async void GetListeCategories2(string categoria_id, string categoriaNo)
        {
            try
            {
                var codeCabys = new Producto
                {
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                var res = await codeCabys.GetCategories(categoria_id, categoriaNo);
                List<TypeCodecabys> listTemporal = new List<TypeCodecabys>();
                listTemporal.Add(new TypeCodecabys
                {
                    categoria = "",
                    descripcion = "Todos"
                });
                res.Obj.All(a => { listTemporal.Add(a); return true; });
                ListCategory2 = new ObservableCollection<TypeCodecabys>(listTemporal);
                SelectCategory2 = ListCategory2.FirstOrDefault(c => c.categoria == "");
            }
            catch (Exception)
            {
                ListCategory2 = new ObservableCollection<TypeCodecabys>();
            }
        }
        /// <summary>
        /// If both selections are null, Category keeps the value it had on the previous call.
        /// </summary>
        public async Task<ObservableCollection<CodeCabys>> GetCodeCabysPaging(int cantidad = 5, int indice = 0)
        {
            try
            {
                var codeCabys = new Producto
                {
                    Token = CrossSecureStorage.Current.GetValue("tokenFCL")
                };
                if (SelectCategory1 != null) {
                    Category = SelectCategory1.codigo;
                }
                // A second-level selection with a non-null codigo overrides the first-level code,
                // so the query uses the narrower category.
                if (SelectCategory2 != null)
                {
                    if (SelectCategory2.codigo != null) {
                        Category = SelectCategory2.codigo;
                    }
                }
                // Search is passed as it stands and stays null until the view sets it.
                var res = await codeCabys.GetCodecabysPaging(Search, cantidad, indice, Category);
                var temporalList = res.Obj;
                CodeCabys = new ObservableCollection<CodeCabys>(temporalList);
                if (CodeCabys.Count == 0)
                {
                    IsData = false;
                }
                else
                {
                    IsData = true;
                    // For example, five results give 615. When no results come back, Height keeps
                    // its previous value.
                    Height = CodeCabys.Count * 123;
                }
                Records = res.Total;
                return CodeCabys;
            }
            catch (Exception )
            {
                // A failure returns an empty collection without touching CodeCabys, IsData or
                // Records.
                return new ObservableCollection<CodeCabys>();
            }
        }
        /// <summary>
        /// This is async void, like SaveActivity. The code and description are stored before the
        /// page is popped.
        /// </summary>
        public async void SaveCodeCabys(CodeCabys codeCabys)
        {
            TypeCodecabys typeCodecabys = new TypeCodecabys()
            {
                codigo = codeCabys.codigo,
                descripcion = codeCabys.descripcion
            };
            CrossSecureStorage.Current.SetValue("Codecabys", JsonConvert.SerializeObject(typeCodecabys));
            await Application.Current.MainPage.Navigation.PopAsync();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
