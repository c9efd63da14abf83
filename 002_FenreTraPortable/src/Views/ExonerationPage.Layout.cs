/*
 * Builds the exoneration form in code: a header with the selected exoneration and three scope
 * buttons, a data section of pickers, entries, a date picker and a percent field, and clear and
 * save buttons, all in a frame inside a scroll view. Every control gets its values and commands
 * through binding paths on the page's BindingContext. Most inputs are enabled by the
 * "IsExonetation" flag, while clear and save follow "IsEnabled". Helper methods build the repeated
 * pieces and look up localized text and app-level styles.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;



using FenreTra.Portable.Models;
using FenreTra.Portable.Views;
using FenreTra.Portable.Helpers;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.XForms.TextInputLayout;
using System.Linq;

namespace FenreTra.Portable.Views
{
    public partial class ExonerationPage : ContentPage
    {
        /// <summary>
        /// These are kept as fields so members outside InitializeComponent can reach the pickers
        /// after the layout is built.
        /// </summary>
        Picker exonerationPicker, exonerationInstitutionPicker;

        /// <summary>
        /// Each of the three mainGrid rows is auto-sized, so the header, the scope buttons and the
        /// data section each take the height of their content.
        /// </summary>
        private void InitializeComponent()
        {
            Title = Translate("DataExoneration");
            SetDynamicResource(BackgroundColorProperty, "colorBackgroud");

            // Header: selected exoneration and scope buttons
            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var selectedLayout = new StackLayout();
            Grid.SetColumn(selectedLayout, 0);
            Grid.SetRow(selectedLayout, 0);
            var selectedCaption = new Label { Text = Translate("ExonerationSelected") };
            Grid.SetColumn(selectedCaption, 0);
            Grid.SetRow(selectedCaption, 0);
            selectedLayout.Children.Add(selectedCaption);
            var selectedValue = new Label();
            Grid.SetColumn(selectedValue, 1);
            Grid.SetRow(selectedValue, 0);
            selectedValue.SetBinding(Label.TextProperty, "ExonerationSelected");
            selectedLayout.Children.Add(selectedValue);
            mainGrid.Children.Add(selectedLayout);

            var scopeGrid = new Grid();
            Grid.SetColumn(scopeGrid, 0);
            Grid.SetRow(scopeGrid, 1);
            scopeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            scopeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            scopeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            scopeGrid.Children.Add(CreateScopeButton("CustomerButton", "customerCommand", 0, 80d, LayoutOptions.StartAndExpand));
            scopeGrid.Children.Add(CreateScopeButton("Product", "productCommand", 1, 80d, LayoutOptions.CenterAndExpand));
            scopeGrid.Children.Add(CreateScopeButton("Personalized", "personalizedCommand", 2, 110d, LayoutOptions.StartAndExpand));
            mainGrid.Children.Add(scopeGrid);

            // Exoneration data
            var dataLayout = new StackLayout();
            Grid.SetColumn(dataLayout, 0);
            Grid.SetRow(dataLayout, 2);

            dataLayout.Children.Add(CreateCaption("ExonerationType", 1, null));

            exonerationPicker = new Picker { Title = Translate("ExonerationType") };
            Grid.SetColumn(exonerationPicker, 0);
            exonerationPicker.SetBinding(IsEnabledProperty, "IsExonetation");
            exonerationPicker.ItemDisplayBinding = new Binding("valor");
            exonerationPicker.SetBinding(Picker.ItemsSourceProperty, "ListExonerationTipo");
            exonerationPicker.SetBinding(Picker.SelectedItemProperty, "SelectExonerationTipo", BindingMode.TwoWay);
            dataLayout.Children.Add(CreatePickerLayout(exonerationPicker, Picker_Tapped, 1));

            dataLayout.Children.Add(CreateCaption("OtherDocumentType", 2, "ShowTipoDocumentoOtro"));
            dataLayout.Children.Add(CreateEntry(2, 100, "ExonerationType", "EnterExonerationTypePlaceholder", "ShowTipoDocumentoOtro"));

            dataLayout.Children.Add(CreateCaption("DocumentNumber", 3, null));
            var documentGrid = new Grid();
            Grid.SetColumn(documentGrid, 1);
            Grid.SetRow(documentGrid, 3);
            var documentEntry = new Entry { MaxLength = 17, Placeholder = Translate("DocumentNumberPlaceholder") };
            documentEntry.SetBinding(IsEnabledProperty, "IsExonetation");
            documentEntry.SetBinding(Entry.TextProperty, "DocumentNumber");
            documentGrid.Children.Add(documentEntry);
            var searchImage = new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 50d,
                Source = "search.png"
            };
            searchImage.SetBinding(IsEnabledProperty, "IsExonetation");
            var searchTap = new TapGestureRecognizer();
            searchTap.SetBinding(TapGestureRecognizer.CommandProperty, "getExonerationCommand");
            searchImage.GestureRecognizers.Add(searchTap);
            documentGrid.Children.Add(searchImage);
            dataLayout.Children.Add(documentGrid);

            dataLayout.Children.Add(CreateCaption("ExonerationInstitution", 4, null));

            exonerationInstitutionPicker = new Picker { Title = Translate("ExonerationInstitution") };
            Grid.SetColumn(exonerationInstitutionPicker, 0);
            exonerationInstitutionPicker.SetBinding(IsEnabledProperty, "IsExonetation");
            exonerationInstitutionPicker.ItemDisplayBinding = new Binding("nombre");
            exonerationInstitutionPicker.SetBinding(Picker.ItemsSourceProperty, "ListExonerationInstitution");
            exonerationInstitutionPicker.SetBinding(Picker.SelectedItemProperty, "SelectExonerationInstitution", BindingMode.TwoWay);
            dataLayout.Children.Add(CreatePickerLayout(exonerationInstitutionPicker, PickerInstitution_Tapped, 4));

            dataLayout.Children.Add(CreateCaption("OtherExonerationInstitution", 5, "ShowInstitucionOtro"));
            dataLayout.Children.Add(CreateEntry(5, 100, "ExonerationInstitution", "ExonerationInstitutionPlaceholder", "ShowInstitucionOtro"));

            dataLayout.Children.Add(CreateCaption("DateExoneration", 6, null));
            var datePicker = new DatePicker { Format = "dd/MM/yyyy" };
            Grid.SetColumn(datePicker, 1);
            Grid.SetRow(datePicker, 6);
            datePicker.SetBinding(IsEnabledProperty, "IsExonetation");
            datePicker.SetBinding(DatePicker.MinimumDateProperty, "MinDate");
            datePicker.SetBinding(DatePicker.DateProperty, "DateExoneration");
            dataLayout.Children.Add(datePicker);

            dataLayout.Children.Add(CreateCaption("NumberPercent", 7, null));
            var percentGrid = new Grid();
            Grid.SetColumn(percentGrid, 1);
            Grid.SetRow(percentGrid, 7);
            var percentEntry = new Entry
            {
                MaxLength = 20,
                Keyboard = Keyboard.Numeric,
                Placeholder = Translate("NumberPercentPlaceholder")
            };
            percentEntry.SetBinding(Entry.TextProperty, "NumberPercent");
            percentEntry.SetBinding(IsEnabledProperty, "IsExonetation");
            percentGrid.Children.Add(percentEntry);
            var fullPercentButton = new Button
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "100%",
                WidthRequest = 80d,
                Style = GetStyle("secondaryButton")
            };
            fullPercentButton.SetBinding(IsEnabledProperty, "IsExonetation");
            fullPercentButton.SetBinding(Button.CommandProperty, "calculateExonerationCommand");
            percentGrid.Children.Add(fullPercentButton);
            dataLayout.Children.Add(percentGrid);

            dataLayout.Children.Add(CreateCaption("Article", 8, "ShowArticuloInciso"));
            dataLayout.Children.Add(CreateEntry(8, 100, "Articulo", "EnterArticlePlaceholder", "ShowArticuloInciso"));

            dataLayout.Children.Add(CreateCaption("Clause", 9, "ShowArticuloInciso"));
            dataLayout.Children.Add(CreateEntry(9, 100, "Inciso", "EnterClausePlaceholder", "ShowArticuloInciso"));

            mainGrid.Children.Add(dataLayout);

            // Actions
            var actionsGrid = new Grid();
            var clearButton = new Button
            {
                WidthRequest = 130d,
                Text = Translate("ClearExoneration"),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(clearButton, 0);
            Grid.SetRow(clearButton, 0);
            clearButton.SetBinding(IsEnabledProperty, "IsEnabled");
            clearButton.SetDynamicResource(BackgroundColorProperty, "colorPrimary");
            clearButton.SetBinding(Button.CommandProperty, "clearExonerationCommand");
            actionsGrid.Children.Add(clearButton);

            var saveButton = new Button
            {
                WidthRequest = 100d,
                Text = Translate("SaveButton"),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(saveButton, 1);
            Grid.SetRow(saveButton, 0);
            saveButton.SetBinding(IsEnabledProperty, "IsEnabled");
            saveButton.SetDynamicResource(BackgroundColorProperty, "colorAdd");
            saveButton.SetBinding(Button.CommandProperty, "saveExonerationCommand");
            actionsGrid.Children.Add(saveButton);

            var frameLayout = new StackLayout();
            frameLayout.Children.Add(mainGrid);
            frameLayout.Children.Add(actionsGrid);

            var frame = new Frame { Content = frameLayout };
            AbsoluteLayout.SetLayoutBounds(frame, new Rectangle(0d, 0d, 1d, 1d));
            AbsoluteLayout.SetLayoutFlags(frame, AbsoluteLayoutFlags.All);

            var absoluteLayout = new AbsoluteLayout();
            absoluteLayout.Children.Add(frame);

            Content = new ScrollView
            {
                Margin = new Thickness(8d),
                Content = absoluteLayout
            };
        }

        /// <summary>
        /// Places the button in row 0 at the given column and binds its command by path, for
        /// example "productCommand" in column 1.
        /// </summary>
        private Button CreateScopeButton(string textKey, string commandPath, int column, double width, LayoutOptions horizontalOptions)
        {
            var button = new Button
            {
                Text = Translate(textKey),
                Style = GetStyle("saveButton"),
                WidthRequest = width,
                FontAttributes = FontAttributes.Bold,
                FontSize = 10.2d,
                HorizontalOptions = horizontalOptions
            };
            Grid.SetColumn(button, column);
            Grid.SetRow(button, 0);
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }

        private Label CreateCaption(string textKey, int row, string visibilityPath)
        {
            // If visibilityPath is null the label has no visibility binding; otherwise it shows
            // only while the bound flag is true.
            var label = new Label { Text = Translate(textKey) };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, row);
            if (visibilityPath != null)
                label.SetBinding(IsVisibleProperty, visibilityPath);
            return label;
        }

        /// <summary>
        /// Unlike CreateCaption, this binds visibilityPath without a null check, so every caller
        /// passes a flag.
        /// </summary>
        private Entry CreateEntry(int row, int maxLength, string textPath, string placeholderKey, string visibilityPath)
        {
            var entry = new Entry
            {
                MaxLength = maxLength,
                Placeholder = Translate(placeholderKey)
            };
            Grid.SetColumn(entry, 1);
            Grid.SetRow(entry, row);
            entry.SetBinding(IsEnabledProperty, "IsExonetation");
            entry.SetBinding(Entry.TextProperty, textPath);
            entry.SetBinding(IsVisibleProperty, visibilityPath);
            return entry;
        }

        /// <summary>
        /// The picker fills the star column and the 25-unit icon fills the fixed column, and a tap
        /// on the icon raises the given handler.
        /// </summary>
        private SfTextInputLayout CreatePickerLayout(Picker picker, EventHandler tapped, int row)
        {
            var pickerGrid = new Grid();
            pickerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            pickerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });

            var pickerImage = new Image
            {
                HeightRequest = 25d,
                HorizontalOptions = LayoutOptions.End,
                Source = "picker.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25d
            };
            Grid.SetColumn(pickerImage, 1);
            pickerImage.SetBinding(IsEnabledProperty, "IsExonetation");
            var pickerTap = new TapGestureRecognizer();
            pickerTap.Tapped += tapped;
            pickerImage.GestureRecognizers.Add(pickerTap);
            pickerGrid.Children.Add(pickerImage);
            pickerGrid.Children.Add(picker);

            var inputLayout = new SfTextInputLayout
            {
                ContainerType = ContainerType.Filled,
                InputView = pickerGrid
            };
            Grid.SetColumn(inputLayout, 1);
            Grid.SetRow(inputLayout, row);
            return inputLayout;
        }

        private static string Translate(string key)
        {
            // Runs TranslateExtension directly with a null service provider to get the localized
            // string for the key.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static Style GetStyle(string key)
        {
            // The key must exist in Application.Current.Resources, and the value found there is
            // cast to Style.
            return (Style)Application.Current.Resources[key];
        }
    }
}
