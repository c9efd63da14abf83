/*
 * Builds a frequently-asked-questions page whose accordion, declared in XAML as faQAccordion, gets
 * two extra sections appended in code after the markup loads. The constructor loads the XAML, sets
 * a view model as binding context, then calls the two section builders in a fixed order, so the
 * other-services section appears before the contact section. Each builder puts a header grid and a
 * content stack into a Syncfusion AccordionItem, ties its colors to theme resource keys and adds
 * it to the accordion. Each builder catches its own exceptions, so a failure in one still lets the
 * other section be added.
 */
using FenreTra.Portable.Behavior;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.ViewModel;
using Syncfusion.XForms.Accordion;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenreTra.Portable.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreguntasFrecuentesPage : ContentPage
    {
        public PreguntasFrecuentesPage()
        {
            // Must run first because it creates faQAccordion from the XAML, and the builders below
            // would otherwise find that field null.
            InitializeComponent();

            // Bindings declared in the XAML resolve against this view model; the code-built
            // sections below use no bindings.
            BindingContext = new PreguntasFrecuentesVM();

            // Both builders append to the end of the accordion's items, so this call order is the
            // display order of the two sections.
            AddSeccionOtrosServicios();
            AddSeccionContactenos();
        }

        /// <summary>
        /// Builds the section on outside services: a localized answer, then three labels that each
        /// pair a plain name span with a tappable hyperlink span whose shown text matches its
        /// target.
        /// </summary>
        private void AddSeccionOtrosServicios()
        {
            try
            {
                var headerLabel = new Label
                {
                    Text = Languages.FaQOthersServìces,
                    Padding = new Thickness(10),
                };
                // A dynamic resource is looked up by key at runtime and re-applied when that
                // resource changes, so the header text follows theme changes.
                headerLabel.SetDynamicResource(Label.TextColorProperty, "colorFontInverse");
                var header = new Grid
                {
                    Children = {
                        headerLabel
                    }
                };

                // Four-value Thickness is left, top, right, bottom; for example (10,10,10,0) gives
                // each link label 10 units above and at both sides, while the last label gets 20
                // below.
                var customExpaner = new AccordionItem()
                {
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = Languages.FaQOthersServìcesAnswer,
                                Padding = new Thickness(10, 0, 10, 0)
                            },
                            new Label()
                            {
                                Padding = new Thickness(10,10,10,0),
                                FormattedText = new FormattedString()
                                {
                                    Spans = {
                                        new Span(){ Text = "Belsalia: "},
                                        new HyperlinkSpan(){ Text="https://www.invoicing.example/index.html#/facturaElectronica", Url = "https://www.invoicing.example/index.html#/facturaElectronica"},
                                    }
                                }
                            },
                            new Label()
                            {
                                Padding = new Thickness(10,10,10,0),
                                FormattedText = new FormattedString()
                                {
                                    Spans = {
                                        new Span(){ Text = "Cyvilor: "},
                                        new HyperlinkSpan(){ Text="https://sigmacr.net/servicios/cyvilor", Url = "https://sigmacr.net/servicios/cyvilor"},
                                    }
                                }
                            },
                            new Label()
                            {
                                 Padding = new Thickness(10,10,10,20),
                                FormattedText = new FormattedString()
                                {
                                    Spans = {
                                        new Span(){ Text = "Contador Xpress: "},
                                        new HyperlinkSpan(){ Text="https://www.technosoftcr.com/ContadorXpress.aspx", Url = "https://www.technosoftcr.com/ContadorXpress.aspx"},
                                    }
                                }
                            },
                        },
                        Padding = new Thickness(0,10,0,10),
                        BackgroundColor = Color.WhiteSmoke,
                    },
                    Header = header
                };
                // The header background and the expand icon use theme keys as the header text
                // does, so all three update together when the theme resources change.
                customExpaner.SetDynamicResource(AccordionItem.HeaderBackgroundColorProperty, "colorPrimary");
                customExpaner.SetDynamicResource(AccordionItem.IconColorProperty, "colorFontInverse");

                faQAccordion.Items.Add(customExpaner);
            }
            catch (Exception ex)
            {
                // Any exception while building is only written to the console; this section is
                // then not added, but the constructor continues and the page still opens.
                System.Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Builds the contact section: a localized answer and a centered button, moved 40 units
        /// down by its top margin, that opens the contact page.
        /// </summary>
        private void AddSeccionContactenos()
        {
            try
            {
                var headerLabel = new Label
                {
                    Text = Languages.FaQMoreInfo,
                    Padding = new Thickness(10)
                };
                headerLabel.SetDynamicResource(Label.TextColorProperty, "colorFontInverse");
                var header = new Grid
                {
                    Children = {
                        headerLabel
                    }
                };

                var customExpaner = new AccordionItem()
                {
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new Label
                            {
                                Text = Languages.FaQMoreInfoAnswer,
                                Padding = new Thickness(10, 0, 10, 0)
                            },
                            new Button
                            {
                                Text = "Go",
                                Command = new Command(() =>
                                {
                                    // Each tap creates a new ContactUsPage and pushes it onto this
                                    // page's navigation stack.
                                    this.Navigation.PushAsync(new ContactUsPage());
                                }),
                                FontSize = 12,
                                HorizontalOptions = LayoutOptions.Center,
                                Margin = new Thickness(0,40,0,0),
                                Padding = new Thickness(20,0,20,0)
                            },
                        },
                        Padding = new Thickness(0,10,0,10),
                        BackgroundColor = Color.WhiteSmoke,
                    },
                    Header = header
                };
                customExpaner.SetDynamicResource(AccordionItem.HeaderBackgroundColorProperty, "colorPrimary");
                customExpaner.SetDynamicResource(AccordionItem.IconColorProperty, "colorFontInverse");

                faQAccordion.Items.Add(customExpaner);
            }
            catch (Exception ex)
            {
                // Same handling as the other builder: the failure is logged to the console and
                // only this section is left out.
                System.Console.WriteLine(ex.ToString());
            }
        }
    }
}
