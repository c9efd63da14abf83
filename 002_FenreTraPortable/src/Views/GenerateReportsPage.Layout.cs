/*
 * Builds the report popup's layout in code: a header with a close image, date pickers, filter
 * pickers, option checkboxes and a generate button bound to "saveCommand". Every control binds to
 * the BindingContext by property name, and flags such as "IsCoin" or "IsDateShow" decide which
 * parts show. Small factory methods translate text keys, attach the bindings and pair each picker
 * with a tappable icon.
 */
using Rg.Plugins.Popup.Pages;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Models;
using dotMorten.Xamarin.Forms;
using Syncfusion.XForms.TextInputLayout;

namespace FenreTra.Portable.Views
{
    public partial class GenerateReportsPage : PopupPage
    {
        /// <summary>
        /// Customer choice is typed into a suggestion box fed from "ListCustomer" rather than
        /// picked from a fixed list.
        /// </summary>
        AutoSuggestBox customerPicker;
        Picker coinPicker, activityPicker, documentPicker, userPicker, providerPicker;

        /// <summary>
        /// "DateStart" and "Date" share cell (0,0), so which one shows depends on the IsDateShow
        /// and IsDate flags.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(BackgroundColorProperty, "colorPrimary");

            // header
            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                Text = Translate("GenerateReport")
            };
            var closeImage = new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = "equix.png",
                HeightRequest = 50
            };
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += Close_Clicked;
            closeImage.GestureRecognizers.Add(closeTap);
            var headerGrid = new Grid();
            headerGrid.Children.Add(titleLabel);
            headerGrid.Children.Add(closeImage);

            // dates
            var dateGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            dateGrid.Children.Add(CreateLabel("DateStart", "IsDateShow"), 0, 0);
            dateGrid.Children.Add(CreateDatePicker("DateStart", "IsDateShow"), 1, 0);
            dateGrid.Children.Add(CreateLabel("Date", "IsDate"), 0, 0);
            dateGrid.Children.Add(CreateDatePicker("Date", "IsDate"), 1, 0);
            dateGrid.Children.Add(CreateLabel("DateEnd", "IsDateShow"), 0, 1);
            dateGrid.Children.Add(CreateDatePicker("DateEnd", "IsDateShow"), 1, 1);

            // filters
            var filterGrid = new Grid();
            for (int i = 0; i < 13; i++)
            {
                filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            filterGrid.Children.Add(CreateLabel("SelectCustomer", "IsCustomer"), 0, 0);
            var customerIcon = CreatePickerIcon("customer");
            Grid.SetColumnSpan(customerIcon, 2);
            customerPicker = new AutoSuggestBox
            {
                PlaceholderText = Translate("SelectCustomer"),
                DisplayMemberPath = "nombre",
                TextMemberPath = "nombre",
                FlowDirection = FlowDirection.MatchParent
            };
            customerPicker.SuggestionChosen += SuggestBox_SuggestionChosen;
            customerPicker.TextChanged += SuggestBox_TextChanged;
            customerPicker.SetBinding(AutoSuggestBox.ItemsSourceProperty, "ListCustomer");
            var customerGrid = CreatePickerGrid();
            customerGrid.Children.Add(customerIcon);
            customerGrid.Children.Add(customerPicker, 0, 0);
            var customerFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Application.Current.Resources["frameCustomer"],
                Content = customerGrid
            };
            customerFrame.SetBinding(IsVisibleProperty, "IsCustomer");
            filterGrid.Children.Add(customerFrame, 0, 1);

            filterGrid.Children.Add(CreateLabel("Coin", "IsCoin"), 0, 2);
            coinPicker = CreatePicker("Coin", "descripcion", "ListCoin", "SelectCoin");
            filterGrid.Children.Add(CreateInputLayout(coinPicker, "coin", "IsCoin"), 0, 3);

            filterGrid.Children.Add(CreateLabel("ActivityEconomic", "IsActivity"), 0, 4);
            activityPicker = CreatePicker("ActivityEconomic", "nombre", "ListActivities", "SelectActivity");
            filterGrid.Children.Add(CreateInputLayout(activityPicker, "activity", "IsActivity"), 0, 5);

            filterGrid.Children.Add(CreateLabel("DocumentsAdvanced", "IsDocument"), 0, 6);
            documentPicker = CreatePicker("DocumentsAdvanced", "nombre", "ListDocuments", "SelectDocuments");
            filterGrid.Children.Add(CreateInputLayout(documentPicker, "document", "IsDocument"), 0, 7);

            filterGrid.Children.Add(CreateLabel("Users", "IsUser"), 0, 8);
            userPicker = CreatePicker("Users", "nombre", "ListUsers", "SelectUsers");
            filterGrid.Children.Add(CreateInputLayout(userPicker, "user", "IsUser"), 0, 9);

            filterGrid.Children.Add(CreateLabel("Provider", "IsProvider"), 0, 10);
            providerPicker = CreatePicker("Provider", "nombre", "ListProvider", "SelectProvider");
            filterGrid.Children.Add(CreateInputLayout(providerPicker, "provider", "IsProvider"), 0, 11);

            var optionsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            optionsGrid.Children.Add(CreateLabel("Detailed", "IsDetailedShow"), 0, 0);
            optionsGrid.Children.Add(CreateCheckBox("IsDetailed", "IsDetailedShow"), 1, 0);
            optionsGrid.Children.Add(CreateLabel("OnlyCredit", "IsCreditShow"), 0, 1);
            optionsGrid.Children.Add(CreateCheckBox("IsCredit", "IsCreditShow"), 1, 1);
            filterGrid.Children.Add(optionsGrid, 0, 12);

            // generate
            var generateButton = new Button
            {
                FontSize = 12,
                Text = Translate("Generate"),
                Style = (Style)Application.Current.Resources["saveButton"]
            };
            generateButton.SetBinding(Button.CommandProperty, "saveCommand");

            var stack = new StackLayout
            {
                Children = { headerGrid, dateGrid, filterGrid, generateButton }
            };
            var frame = new Frame
            {
                Margin = 5,
                Content = stack
            };
            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.All);
            var absoluteLayout = new AbsoluteLayout
            {
                Children = { frame }
            };

            Content = new ScrollView { Content = absoluteLayout };
        }

        private static string Translate(string key)
        {
            // Resolves the key through TranslateExtension with no service provider and casts the
            // result to string.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Label CreateLabel(string textKey, string visibleBinding)
        {
            var label = new Label { Text = Translate(textKey) };
            label.SetBinding(IsVisibleProperty, visibleBinding);
            return label;
        }

        private static DatePicker CreateDatePicker(string dateBinding, string visibleBinding)
        {
            var datePicker = new DatePicker
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Format = "dd/MM/yyyy"
            };
            // Binding MinimumDate to "MinDate" stops earlier dates from being picked.
            datePicker.SetBinding(DatePicker.MinimumDateProperty, "MinDate");
            datePicker.SetBinding(DatePicker.DateProperty, dateBinding);
            datePicker.SetBinding(IsVisibleProperty, visibleBinding);
            return datePicker;
        }

        private static CheckBox CreateCheckBox(string checkedBinding, string visibleBinding)
        {
            var checkBox = new CheckBox();
            checkBox.SetBinding(CheckBox.IsCheckedProperty, checkedBinding);
            checkBox.SetBinding(IsVisibleProperty, visibleBinding);
            return checkBox;
        }

        private static Picker CreatePicker(string titleKey, string displayPath, string itemsBinding, string selectedBinding)
        {
            var picker = new Picker
            {
                Title = Translate(titleKey),
                ItemDisplayBinding = new Binding(displayPath)
            };
            picker.SetBinding(Picker.ItemsSourceProperty, itemsBinding);
            // Picker's SelectedItem binds two-way by default, so a choice is written back to the
            // bound property.
            picker.SetBinding(Picker.SelectedItemProperty, selectedBinding);
            return picker;
        }

        private static Grid CreatePickerGrid()
        {
            // The star column takes the remaining width, and the fixed 25-unit column fits the
            // 25x25 icon.
            return new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(25) }
                }
            };
        }

        private Image CreatePickerIcon(string classId)
        {
            // Every icon shares one Picker_Tapped handler, and only ClassId differs between them.
            var icon = new Image
            {
                ClassId = classId,
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = "picker.png"
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += Picker_Tapped;
            icon.GestureRecognizers.Add(tap);
            return icon;
        }

        private SfTextInputLayout CreateInputLayout(Picker picker, string classId, string visibleBinding)
        {
            var grid = CreatePickerGrid();
            // The icon goes in column 1 and the picker fills column 0.
            grid.Children.Add(CreatePickerIcon(classId), 1, 0);
            grid.Children.Add(picker, 0, 0);

            var inputLayout = new SfTextInputLayout
            {
                ContainerType = ContainerType.Filled,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                InputView = grid
            };
            // Visibility is bound on the whole container, so the picker and its icon hide
            // together.
            inputLayout.SetBinding(IsVisibleProperty, visibleBinding);
            return inputLayout;
        }
    }
}
