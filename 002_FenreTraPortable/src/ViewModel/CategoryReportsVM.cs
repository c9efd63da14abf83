/*
 * Supplies the fixed list of report categories shown on a menu page and opens a ReportsPage for
 * the one chosen. The constructor builds the list at once, so Category is already filled when the
 * page binds to it, and GotoReports pushes the report page onto the main navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using Xamarin.Forms;

namespace FenreTra.Portable.ViewModel
{
    public class CategoryReportsVM : INotifyPropertyChanged
    {
        private ObservableCollection<Reports> category = null;

        public ObservableCollection<Reports> Category
        {
            get { return category; }
            set
            {
                category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        public CategoryReportsVM()
        {

            GetCategory();
        }

        /// <summary>
        /// Four categories with only caregoria_nombre set, taken from localized Languages strings
        /// so the names follow the current language.
        /// </summary>
        private void GetCategory()
        {
            List<Reports> category = new List<Reports>()
            {
                new Reports
                {
                    caregoria_nombre = Languages.Generals
                },

                new Reports
                {
                    caregoria_nombre = Languages.Incomes
                },

                new Reports
                {
                    caregoria_nombre = Languages.AccountsReceivable
                },

                new Reports
                {
                    caregoria_nombre = Languages.Expenses
                }
            };

            this.Category = new ObservableCollection<Reports>(category);

        }

        /// <summary>
        /// The name is passed straight to ReportsPage; async void means callers cannot await the
        /// push.
        /// </summary>
        public async void GotoReports(string name)
        {
            var reportsPage = new ReportsPage(name);
            await Application.Current.MainPage.Navigation.PushAsync(reportsPage);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
