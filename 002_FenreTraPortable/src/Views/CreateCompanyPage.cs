/*
 * Builds the company-creation form in code as a scrollable, framed stack of translated labels,
 * each followed by an input bound to a property path on the page's binding context. Three local
 * helpers share the one StackLayout, so fields appear in the order they are added. The picker
 * helper wraps each Picker in an outlined SfTextInputLayout with an arrow image. The Id row pairs
 * a bound entry with a search image that runs a bound command, and a save button bound to another
 * command ends the form.
 */
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenreTra.Portable.Helpers;

namespace FenreTra.Portable.Views
{
	public partial class CreateCompanyPage : ContentPage
	{
		private void InitializeComponent ()
		{
			string Translate(string key)
			{
				// Runs TranslateExtension directly with a null service provider and casts the
				// result to string, so each text is set once when the page is built and is not
				// bound.
				return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
			}

			var stackLayout = new StackLayout();

			void AddLabel(string key)
			{
				stackLayout.Children.Add(new Label { Text = Translate(key) });
			}

			// Returns the entry it appended so callers can set Keyboard afterwards, as the
			// Decimals, Phone and Email rows do.
			Entry AddEntry(int maxLength, string textPath, string placeholderKey)
			{
				var entry = new Entry { MaxLength = maxLength };
				entry.SetBinding(Entry.TextProperty, textPath);
				entry.Placeholder = Translate(placeholderKey);
				stackLayout.Children.Add(entry);
				return entry;
			}

			Picker AddPickerField(string titleKey, string displayPath, string itemsPath, string selectedPath)
			{
				var grid = new Grid();
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });

				var arrow = new Image
				{
					HeightRequest = 25,
					WidthRequest = 25,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
					Source = "picker.png"
				};
				Grid.SetColumn(arrow, 1);
				grid.Children.Add(arrow);

				var picker = new Picker();
				Grid.SetColumn(picker, 0);
				// The picker spans both columns, so the arrow in the 25-unit column 1 sits inside
				// the picker's area rather than beside it.
				Grid.SetColumnSpan(picker, 2);
				picker.Title = Translate(titleKey);
				// Chooses the item property each picker shows: "nombre" for the location lists,
				// "name" for id types and "descripcion" for coins.
				picker.ItemDisplayBinding = new Binding(displayPath);
				picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
				picker.SetBinding(Picker.SelectedItemProperty, selectedPath);
				grid.Children.Add(picker);

				var inputLayout = new SfTextInputLayout { ContainerType = ContainerType.Outlined };
				inputLayout.InputView = grid;
				stackLayout.Children.Add(inputLayout);
				return picker;
			}

			Title = Translate("AddCompany");
			SetDynamicResource(BackgroundColorProperty, "colorBackgroud");

			AddLabel("Name");
			AddEntry(100, "Name", "NamePlaceholder");

			AddLabel("NameFantasy");
			AddEntry(100, "nameFantasy", "NameFantasyPlaceholder");

			AddLabel("Country");
			AddPickerField("SelectCountry", "nombre", "ListCountries", "SelectCountry");

			AddLabel("Province");
			AddPickerField("SelectProvince", "nombre", "ListProvinces", "SelectProvince");

			AddLabel("Canton");
			AddPickerField("SelectCanton", "nombre", "ListCanton", "SelectCanton");

			AddLabel("District");
			AddPickerField("SelectDistrict", "nombre", "ListDistricts", "SelectDistrict");

			AddLabel("Neighborhood");
			AddPickerField("SelectNeighborhood", "nombre", "ListNeighborhood", "SelectNeighborhood");

			AddLabel("TypeID");
			AddPickerField("SelectID", "name", "ListTypeId", "SelectTypeId");

			AddLabel("Id");
			var idGrid = new Grid();
			var idEntry = new Entry();
			// MaxLength and Keyboard are bound rather than fixed, so they take whatever the
			// binding context supplies at run time.
			idEntry.SetBinding(InputView.MaxLengthProperty, "MaxLengthId");
			idEntry.SetBinding(InputView.KeyboardProperty, "KeyboardType");
			idEntry.SetBinding(Entry.TextProperty, "Id");
			idEntry.Placeholder = Translate("IdPlaceholder");
			idGrid.Children.Add(idEntry);
			// No column is set on idGrid's children, so the image shares the entry's cell and
			// EndAndExpand pushes it to the right edge over the entry.
			var searchImage = new Image
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HeightRequest = 50,
				Source = "search.png"
			};
			var searchTap = new TapGestureRecognizer();
			searchTap.SetBinding(TapGestureRecognizer.CommandProperty, "getNameCustumerCommand");
			searchImage.GestureRecognizers.Add(searchTap);
			idGrid.Children.Add(searchImage);
			stackLayout.Children.Add(idGrid);

			AddLabel("Coin");
			var coinPicker = AddPickerField("SelectCoin", "descripcion", "ListConis", "SelectCoin");
			// The coin picker still shows the bound SelectCoin value but cannot be changed by the
			// user.
			coinPicker.IsEnabled = false;

			AddLabel("Decimals");
			// MaxLength 1 limits Decimals to a single character, entered on a numeric keyboard.
			AddEntry(1, "Decimals", "DecimalsPlaceholder").Keyboard = Keyboard.Numeric;

			AddLabel("Phone");
			AddEntry(50, "Phone", "PhonePlaceholder").Keyboard = Keyboard.Numeric;

			AddLabel("Email");
			AddEntry(50, "email", "EmailPlaceholder").Keyboard = Keyboard.Email;

			AddLabel("Web");
			AddEntry(50, "webSite", "WebPlaceholder");

			AddLabel("CodeActivity");
			AddEntry(6, "CodeActivity", "CodeActivityPlaceholder");

			AddLabel("Address");
			var addressEditor = new Editor { HeightRequest = 60, MaxLength = 150 };
			addressEditor.SetBinding(Editor.TextProperty, "address");
			addressEditor.Placeholder = Translate("AddressPlaceholder");
			stackLayout.Children.Add(addressEditor);

			var saveButton = new Button { Text = Translate("SaveButton") };
			saveButton.SetBinding(VisualElement.IsEnabledProperty, "IsEnabled");
			// The Application resources indexer throws KeyNotFoundException if no "saveButton"
			// entry exists when the page is built.
			saveButton.Style = (Style)Application.Current.Resources["saveButton"];
			saveButton.SetBinding(Button.CommandProperty, "saveCompanyCommand");
			stackLayout.Children.Add(saveButton);

			// The frame holds the whole stack and the ScrollView lets the long form scroll inside
			// an 8-unit margin.
			var frame = new Frame { Content = stackLayout };
			var scrollView = new ScrollView { Margin = new Thickness(8) };
			scrollView.Content = frame;
			Content = scrollView;
		}
	}
}
