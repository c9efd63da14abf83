// Stands in for the touch screen and the back key: the input commands, each run on the UI thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using dotMorten.Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.SfDataGrid.XForms.DataPager;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ListView = Xamarin.Forms.ListView;
using SwipeDirection = Syncfusion.ListView.XForms.SwipeDirection;

namespace AndroidPlatform
{
    public sealed partial class Session
    {
        const string Help = "tap NAME | tap LIST ROW NAME | type NAME TEXT | pick NAME ITEM | check NAME | date NAME yyyy-MM-dd | select LIST ROW | hold LIST ROW | swipe LIST ROW left|right | menu | back | answer BUTTON|TEXT | show | quit";

        Screen Read() => new Screen(App, Showing(), dialogs);

        // Runs one command; returns what it has to say, or null.
        string Run(string command)
        {
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var args = space < 0 ? "" : command.Substring(space + 1).Trim();
            var screen = Read();
            if (dialogs.Count > 0 && verb != "answer" && verb != "show" && verb != "quit")
            {
                return "A dialog is open: answer it first.";
            }
            switch (verb)
            {
                case "show":
                    return null;
                case "quit":
                    End();
                    return null;
                case "answer":
                    return Answer(args);
                case "back":
                    return Back(screen);
                case "menu":
                    if (screen.Menu == null)
                    {
                        return "There is no menu here.";
                    }
                    screen.Menu.IsPresented = !screen.Menu.IsPresented;
                    return null;
                case "tap":
                    return Tap(screen, args);
                case "type":
                    return Type(screen, args);
                case "pick":
                    return Pick(screen, args);
                case "check":
                    return Check(screen, args);
                case "date":
                    return Date(screen, args);
                case "select":
                case "hold":
                case "swipe":
                    return Gesture(screen, verb, args);
                default:
                    return "Unknown command '" + verb + "'. Commands: " + Help;
            }
        }

        static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        static string Missing(string what, string name) => "Nothing named '" + name + "' to " + what + " here.";

        static string Disabled(Target target) => target.Element is VisualElement visual && !visual.IsEnabled ? "'" + (target.Name ?? target.Text) + "' is disabled." : null;

        // The fitting target named by its x:Name, else by its text, else by its placeholder or image, else by its kind.
        static Target Match(IEnumerable<Target> targets, string name, Func<Target, bool> fits)
        {
            var fitting = targets.Where(fits).ToList();
            return fitting.FirstOrDefault(t => Same(t.Name, name)) ?? fitting.FirstOrDefault(t => Same(t.Text, name)) ?? fitting.FirstOrDefault(t => Same(t.Hint, name))
                ?? fitting.FirstOrDefault(t => Same(t.Kind, name));
        }

        // Splits "NAME REST": NAME is "quoted", or the longest run of leading words that names a fitting target.
        static (Target, string) Find(IEnumerable<Target> targets, string args, Func<Target, bool> fits)
        {
            if (args.StartsWith("\"") && args.IndexOf('"', 1) > 0)
            {
                var end = args.IndexOf('"', 1);
                return (Match(targets, args.Substring(1, end - 1), fits), args.Substring(end + 1).Trim());
            }
            var words = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            for (var n = words.Length; n > 0; n--)
            {
                var target = Match(targets, string.Join(" ", words.Take(n)), fits);
                if (target != null)
                {
                    return (target, string.Join(" ", words.Skip(n)));
                }
            }
            return (null, args);
        }

        static bool CanTap(Target target) => target.Kind == "button" || target.Kind == "toolbar" || target.Kind == "tab" || AndroidPlatform.Screen.Tappable(target.Element);

        string Tap(Screen screen, string args)
        {
            var target = Match(screen.Targets, args.Trim('"'), CanTap);
            if (target == null)
            {
                // tap LIST ROW NAME: a view inside a row.
                var (list, rest) = Find(screen.Targets, args, t => t.Rows != null);
                var words = rest.Split(' ', 2);
                var row = list == null ? null : RowOf(list, words[0]);
                target = row == null || words.Length < 2 ? null : Match(row.Targets, words[1].Trim('"'), CanTap);
            }
            if (target == null)
            {
                return Missing("tap", args);
            }
            var disabled = Disabled(target);
            if (disabled != null)
            {
                return disabled;
            }
            switch (target.Element)
            {
                case IButtonController button:
                    button.SendClicked();
                    break;
                case IMenuItemController item:
                    item.Activate();
                    break;
                case Page tab when tab.Parent is MultiPage<Page> tabs:
                    tabs.CurrentPage = tab;
                    break;
                default:
                    var view = target.Element;
                    while (view != null && !(view is View))
                    {
                        view = view.Parent;
                    }
                    // Every tap recognizer on the element fires once, whatever its
                    // NumberOfTapsRequired; a real Android touch fires only the recognizers whose
                    // tap count matches.
                    foreach (var tap in ((IGestureRecognizers)target.Element).GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        tap.SendTapped((View)view);
                    }
                    break;
            }
            return null;
        }

        string Type(Screen screen, string args)
        {
            var (target, text) = Find(screen.Targets, args, t => t.Element is InputView || t.Element is AutoSuggestBox);
            if (target == null)
            {
                return Missing("type into", args);
            }
            if (Disabled(target) != null || (target.Element as InputView)?.IsReadOnly == true)
            {
                return "'" + (target.Name ?? target.Hint) + "' takes no typing.";
            }
            // Typing in the suggest box's own entry is the user's input.
            var input = (InputView)((target.Element as AutoSuggestBox)?.Content ?? target.Element);
            // The whole text replaces what the field held in one assignment, so TextChanged fires
            // once; typing on a real Android keyboard changes Text key by key and raises the event
            // for each change.
            input.Text = text;
            return null;
        }

        string Pick(Screen screen, string args)
        {
            var (target, item) = Find(screen.Targets, args, t => t.Options != null);
            if (target == null)
            {
                return Missing("pick from", args);
            }
            var index = target.Options.FindIndex(o => Same(o, item));
            if (index < 0 && int.TryParse(item, out var number) && number >= 1 && number <= target.Options.Count)
            {
                index = number - 1;
            }
            if (index < 0)
            {
                return "'" + (target.Name ?? target.Hint) + "' has no item '" + item + "'.";
            }
            if (Disabled(target) != null)
            {
                return Disabled(target);
            }
            switch (target.Element)
            {
                case Picker picker:
                    picker.SelectedIndex = index;
                    break;
                case AutoSuggestBox box:
                    box.ChooseSuggestion(box.ItemsSource[index]);
                    break;
                case SfDataPager pager:
                    pager.MoveToPage(index);
                    break;
            }
            return null;
        }

        string Check(Screen screen, string args)
        {
            var target = Match(screen.Targets, args.Trim('"'), t => t.Kind == "switch" || t.Kind == "checkbox" || t.Kind == "radio");
            if (target == null)
            {
                return Missing("check", args);
            }
            if (Disabled(target) != null)
            {
                return Disabled(target);
            }
            switch (target.Element)
            {
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    break;
                case SfRadioButton radio:
                    radio.IsChecked = true;
                    break;
            }
            return null;
        }

        string Date(Screen screen, string args)
        {
            var (target, text) = Find(screen.Targets, args, t => t.Element is DatePicker);
            if (target == null)
            {
                return Missing("set the date of", args);
            }
            if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return "Give the date as yyyy-MM-dd.";
            }
            ((DatePicker)target.Element).Date = date;
            return null;
        }

        // A row by its number (from 1) or by text it shows.
        static Row RowOf(Target list, string row) =>
            int.TryParse(row, out var number)
                ? (number >= 1 && number <= list.Rows.Count ? list.Rows[number - 1] : null)
                : list.Rows.FirstOrDefault(r => r.Text?.IndexOf(row, StringComparison.OrdinalIgnoreCase) >= 0);

        string Gesture(Screen screen, string verb, string args)
        {
            var (list, rest) = Find(screen.Targets, args, t => t.Rows != null);
            if (list == null)
            {
                return Missing(verb, args);
            }
            SwipeDirection direction = default;
            if (verb == "swipe")
            {
                var last = rest.LastIndexOf(' ');
                if (last < 0 || !Enum.TryParse(rest.Substring(last + 1), true, out direction))
                {
                    return "Say swipe LIST ROW left|right.";
                }
                rest = rest.Substring(0, last);
            }
            var row = RowOf(list, rest.Trim('"'));
            if (row == null)
            {
                return "'" + (list.Name ?? "the list") + "' has no row '" + rest + "'.";
            }
            switch (list.Element)
            {
                case ListView view when verb == "select":
                    view.NotifyRowTapped(list.Rows.IndexOf(row), row.View as Cell);
                    break;
                case SfListView view when verb == "select":
                    view.RaiseItemTapped(row.Item);
                    break;
                case SfListView view when verb == "hold":
                    view.RaiseItemHolding(row.Item);
                    break;
                case SfListView view when verb == "swipe":
                    view.RaiseSwipeEnded(row.Item, direction);
                    break;
                case SfDataGrid grid when verb == "select":
                    // Row 0 is the grid's header.
                    grid.RaiseGridTapped(list.Rows.IndexOf(row) + 1);
                    break;
                default:
                    return "'" + (list.Name ?? "the list") + "' does not take " + verb + ".";
            }
            return null;
        }

        string Back(Screen screen)
        {
            if (screen.Menu?.IsPresented == true)
            {
                screen.Menu.IsPresented = false;
                return null;
            }
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                if (!popups[popups.Count - 1].SendBackButtonPressed())
                {
                    PopupNavigation.Instance.PopAsync();
                }
                return null;
            }
            var modals = App.MainPage.Navigation.ModalStack;
            var root = modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
            // When no page handles back, this only reports it; on Android the Forms activity
            // passes an unhandled back press to the default handler, which closes the activity.
            return root.SendBackButtonPressed() ? null : "Back here would leave the app.";
        }

        string Answer(string answer)
        {
            if (dialogs.Count == 0)
            {
                return "No dialog to answer.";
            }
            var dialog = dialogs[0];
            switch (dialog)
            {
                case AlertArguments alert when Same(alert.Accept, answer) || Same(alert.Cancel, answer):
                    Close(dialog);
                    alert.SetResult(Same(alert.Accept, answer));
                    return null;
                case ActionSheetArguments sheet:
                    var button = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(b => Same(b, answer));
                    if (button == null)
                    {
                        break;
                    }
                    Close(dialog);
                    sheet.SetResult(button);
                    return null;
                case PromptArguments prompt:
                    // The cancel button gives null; anything else is the text typed and accepted.
                    Close(dialog);
                    prompt.SetResult(Same(prompt.Cancel, answer) ? null : answer);
                    return null;
            }
            return "The dialog has no button '" + answer + "'.";
        }
    }
}
