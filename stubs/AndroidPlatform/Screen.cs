// Stands in for what Xamarin.Forms' Android renderers draw: the page on top as lines of text, and the views that commands can name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Acr.UserDialogs;
using dotMorten.Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ListView = Xamarin.Forms.ListView;

namespace AndroidPlatform
{
    /// <summary>Something on screen that a command can name: by its x:Name, its text or its hint.</summary>
    sealed class Target
    {
        public Target(Element element, string kind, string name, string text, string hint = null)
        {
            Element = element;
            Kind = kind;
            Name = name;
            Text = text;
            Hint = hint;
        }

        public Element Element { get; }
        public string Kind { get; }
        public string Name { get; }
        public string Text { get; }
        public string Hint { get; }
        public List<string> Options { get; set; }
        public List<Row> Rows { get; set; }

        public string Line()
        {
            var line = Kind + (Name == null ? "" : " " + Name) + (string.IsNullOrEmpty(Hint) ? "" : " [" + Hint + "]") + ": " + Text;
            if (Options != null)
            {
                line += " {" + string.Join(", ", Options.Take(12)) + (Options.Count > 12 ? ", ..." : "") + "}";
            }
            if (Rows != null)
            {
                line += Rows.Count + " rows" + string.Concat(Rows.Select((r, i) => "\n  " + (i + 1) + ". " + r.Text));
            }
            return line;
        }

        // How the target reads inside a list row.
        public string Fragment() => Kind == "label" || Kind == "link" ? Text : Kind == "tap" ? null : Kind == "image" ? "[" + Text + "]" : Kind + ": " + Text;
    }

    sealed class Row
    {
        public object Item;
        public Element View;
        public List<Target> Targets;
        public string Text;
    }

    sealed class Screen
    {
        // Rows of Xamarin.Forms lists, made once per item as the renderer's cells are.
        static readonly ConditionalWeakTable<ListView, List<Row>> cells = new ConditionalWeakTable<ListView, List<Row>>();

        readonly Dictionary<object, string> names = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);

        public Screen(Application app, List<Page> showing, IReadOnlyList<object> dialogs)
        {
            foreach (var page in showing)
            {
                AddNames(page);
            }
            var text = new StringBuilder();
            var popups = PopupNavigation.Instance.PopupStack;
            var modals = app?.MainPage?.Navigation.ModalStack;
            var path = new List<Page>();
            for (var page = popups.Count > 0 ? popups[popups.Count - 1] : modals?.Count > 0 ? modals[modals.Count - 1] : app?.MainPage; page != null; page = Inner(page))
            {
                path.Add(page);
            }
            if (path.Count == 0)
            {
                Text = "(no page)\n";
                return;
            }
            Top = path[path.Count - 1];
            Menu = path.OfType<FlyoutPage>().LastOrDefault();
            text.Append("== ").Append(Top.Title ?? Top.GetType().Name).Append(" ==\n");
            var tools = path.SelectMany(p => p.ToolbarItems).Select(i => new Target(i, "toolbar", Name(i), i.Text ?? File(i.IconImageSource))).ToList();
            if (tools.Count > 0 || Menu != null)
            {
                text.Append("toolbar: ").Append(string.Join(" | ", tools.Select(t => t.Text).Concat(Menu == null ? new string[0] : new[] { "(menu)" }))).Append('\n');
            }
            var tabs = path.OfType<MultiPage<Page>>().LastOrDefault();
            if (tabs != null)
            {
                tools.AddRange(tabs.Children.Select(p => new Target(p, "tab", null, p.Title)));
                text.Append("tabs: ").Append(string.Join(" | ", tabs.Children.Select(p => p == tabs.CurrentPage ? "[" + p.Title + "]" : p.Title))).Append('\n');
            }
            Walk(Top, Targets);
            foreach (var target in Targets)
            {
                text.Append(target.Line()).Append('\n');
            }
            Targets.AddRange(tools);
            if (dialogs.Count > 0)
            {
                text.Append("dialog: ").Append(Describe(dialogs[0])).Append('\n');
            }
            if (UserDialogs.CurrentLoadingTitle != null)
            {
                text.Append("loading: ").Append(UserDialogs.CurrentLoadingTitle).Append('\n');
            }
            Text = text.ToString();
        }

        public Page Top { get; }
        public FlyoutPage Menu { get; }
        public List<Target> Targets { get; } = new List<Target>();
        public string Text { get; }

        // The page that a container shows inside itself.
        static Page Inner(Page page) => page switch
        {
            NavigationPage navigation => navigation.CurrentPage,
            FlyoutPage flyout => flyout.IsPresented ? flyout.Flyout : flyout.Detail,
            MultiPage<Page> tabs => tabs.CurrentPage,
            _ => null
        };

        static string Describe(object dialog) => dialog switch
        {
            AlertArguments a => a.Title + ": " + a.Message + Buttons(a.Accept, a.Cancel),
            ActionSheetArguments s => s.Title + Buttons(s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).ToArray()),
            PromptArguments p => p.Title + ": " + p.Message + (p.Placeholder == null ? "" : " (" + p.Placeholder + ")") + Buttons(p.Accept, p.Cancel),
            _ => dialog.ToString()
        };

        static string Buttons(params string[] buttons) => string.Concat(buttons.Where(b => b != null).Select(b => " [" + b + "]"));

        static string File(ImageSource source) => source switch
        {
            null => null,
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            _ => "image"
        };

        public static bool Tappable(Element element) =>
            (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any() == true
            || (element as GestureElement)?.GestureRecognizers.OfType<TapGestureRecognizer>().Any() == true;

        // The x:Name fields that XAML generated on the page's own classes.
        void AddNames(Page page)
        {
            for (var type = page.GetType(); type != null && type.Assembly != typeof(Page).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && !typeof(Page).IsAssignableFrom(field.FieldType) && field.GetValue(page) is Element element)
                    {
                        names.TryAdd(element, field.Name);
                    }
                }
            }
        }

        string Name(Element element) => names.TryGetValue(element, out var name) ? name : null;

        void Walk(Element element, List<Target> into)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var name = Name(element);
            var leaf = true;
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrEmpty(text) || name != null)
                    {
                        into.Add(new Target(label, "label", name, text));
                    }
                    foreach (var span in label.FormattedText?.Spans.Where(Tappable) ?? Enumerable.Empty<Span>())
                    {
                        into.Add(new Target(span, "link", Name(span), span.Text));
                    }
                    break;
                case Entry entry:
                    into.Add(new Target(entry, "entry", name, entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text, entry.Placeholder));
                    break;
                case Editor editor:
                    into.Add(new Target(editor, "editor", name, editor.Text, editor.Placeholder));
                    break;
                case SearchBar search:
                    into.Add(new Target(search, "search", name, search.Text, search.Placeholder));
                    break;
                case Button button:
                    into.Add(new Target(button, "button", name, button.Text ?? File(button.ImageSource), button.Text == null ? null : File(button.ImageSource)));
                    break;
                case ImageButton button:
                    into.Add(new Target(button, "button", name, File(button.Source)));
                    break;
                case Picker picker:
                    into.Add(new Target(picker, "picker", name, picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "", picker.Title) { Options = picker.Items.ToList() });
                    break;
                case DatePicker date:
                    // Dates always read as yyyy-MM-dd here, whatever the picker's Format, unlike
                    // the Xamarin.Forms Android renderer, which shows the date in that Format
                    // ("d", the short date, by default).
                    into.Add(new Target(date, "date", name, date.Date.ToString("yyyy-MM-dd")));
                    break;
                case TimePicker time:
                    // Times always read as hh:mm of the TimeSpan here, whatever the picker's
                    // Format, unlike the Xamarin.Forms Android renderer, which shows the time in
                    // that Format ("t", the short time, by default).
                    into.Add(new Target(time, "time", name, time.Time.ToString(@"hh\:mm")));
                    break;
                case Switch toggle:
                    into.Add(new Target(toggle, "switch", name, toggle.IsToggled ? "on" : "off"));
                    break;
                case CheckBox check:
                    into.Add(new Target(check, "checkbox", name, check.IsChecked ? "on" : "off"));
                    break;
                case Image image:
                    if (Tappable(image) || name != null)
                    {
                        into.Add(new Target(image, "image", name, File(image.Source)));
                    }
                    break;
                case AutoSuggestBox box:
                    into.Add(new Target(box, "suggest", name, box.Text, box.PlaceholderText) { Options = box.ItemsSource?.Cast<object>().Select(box.GetDisplayText).ToList() });
                    break;
                case ListView list:
                    into.Add(new Target(list, "list", name, "") { Rows = Cells(list) });
                    break;
                case SfListView list:
                    into.Add(new Target(list, "list", name, "") { Rows = list.Children.OfType<ListViewItem>().Select(r => MakeRow(r.BindingContext, r)).ToList() });
                    break;
                case SfDataGrid grid:
                    // The grid shows its header and rows as labels.
                    var lines = ((grid.Content as Layout<View>)?.Children.OfType<Label>().Select(l => l.Text) ?? Enumerable.Empty<string>()).ToList();
                    into.Add(new Target(grid, "grid", name, "(" + lines.FirstOrDefault() + ") ") { Rows = lines.Skip(1).Select(l => new Row { Text = l, Targets = new List<Target>() }).ToList() });
                    break;
                case SfDataPager pager:
                    into.Add(new Target(pager, "pager", name, "page " + (pager.PageIndex + 1) + " of " + pager.PageCount) { Options = Enumerable.Range(1, pager.PageCount).Select(n => n.ToString()).ToList() });
                    break;
                case SfRadioButton radio:
                    into.Add(new Target(radio, "radio", name, radio.IsChecked == true ? "on" : "off", radio.Text));
                    break;
                case TextCell cell:
                    into.Add(new Target(cell, "label", name, cell.Text + (string.IsNullOrEmpty(cell.Detail) ? "" : " | " + cell.Detail)));
                    break;
                case ViewCell cell:
                    Walk(cell.View, into);
                    break;
                default:
                    leaf = false;
                    break;
            }
            if (leaf)
            {
                return;
            }
            if (Tappable(element))
            {
                var inside = new List<Target>();
                foreach (var child in ((IElementController)element).LogicalChildren)
                {
                    Walk(child, inside);
                }
                into.Add(new Target(element, "tap", name, inside.Select(t => t.Text).FirstOrDefault(t => !string.IsNullOrEmpty(t))));
                into.AddRange(inside);
                return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, into);
            }
        }

        Row MakeRow(object item, Element view)
        {
            var row = new Row { Item = item, View = view, Targets = new List<Target>() };
            if (view != null)
            {
                Walk(view, row.Targets);
            }
            row.Text = view == null ? item?.ToString() : string.Join(" | ", row.Targets.Select(t => t.Fragment()).Where(t => !string.IsNullOrEmpty(t)));
            return row;
        }

        // One cell per item of the list, made from its ItemTemplate with the item as binding context.
        List<Row> Cells(ListView list)
        {
            var made = cells.GetValue(list, _ => new List<Row>());
            var rows = new List<Row>();
            foreach (var item in list.ItemsSource ?? new object[0])
            {
                var row = made.FirstOrDefault(r => Equals(r.Item, item));
                if (row == null)
                {
                    var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                    var cell = template?.CreateContent() as Cell;
                    if (cell != null)
                    {
                        cell.BindingContext = item;
                        cell.Parent = list;
                    }
                    row = new Row { Item = item, View = cell };
                }
                rows.Add(MakeRow(row.Item, row.View));
            }
            made.Clear();
            made.AddRange(rows);
            return rows;
        }
    }
}
