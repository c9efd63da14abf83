using System.ComponentModel;

namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Header of the company tabs: the title of the selected tab.
    /// </summary>
    public class CompanyTabbedPageVM : INotifyPropertyChanged
    {
        string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
