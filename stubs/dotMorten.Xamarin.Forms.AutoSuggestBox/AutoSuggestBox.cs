// Stands in for dotMorten.Xamarin.Forms' AutoSuggestBox: an Entry whose suggestions are chosen through ChooseSuggestion.
using System;
using System.Collections;
using Xamarin.Forms;

namespace dotMorten.Xamarin.Forms
{
    public enum AutoSuggestionBoxTextChangeReason
    {
        UserInput,
        ProgrammaticChange,
        SuggestionChosen
    }

    public class AutoSuggestBoxTextChangedEventArgs : EventArgs
    {
        internal AutoSuggestBoxTextChangedEventArgs(AutoSuggestionBoxTextChangeReason reason)
        {
            Reason = reason;
        }

        public AutoSuggestionBoxTextChangeReason Reason { get; }
    }

    public class AutoSuggestBoxSuggestionChosenEventArgs : EventArgs
    {
        internal AutoSuggestBoxSuggestionChosenEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    public class AutoSuggestBox : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(AutoSuggestBox), "", BindingMode.TwoWay, propertyChanged: OnTextChanged);
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(AutoSuggestBox), null, propertyChanged: (b, o, n) => ((AutoSuggestBox)b).entry.Placeholder = (string)n);
        /// <summary>
        /// ItemsSource is only stored. This stub draws no suggestion list and never reads
        /// ItemsSource, unlike dotMorten's AutoSuggestBox, which shows the items of ItemsSource in
        /// a list under the box. Here a suggestion can only be picked through ChooseSuggestion.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(AutoSuggestBox));

        readonly Entry entry = new Entry();
        AutoSuggestionBoxTextChangeReason reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;

        public AutoSuggestBox()
        {
            // Typing in the box is the user's input.
            entry.TextChanged += (s, e) => SetText(e.NewTextValue, AutoSuggestionBoxTextChangeReason.UserInput);
            Content = entry;
        }

        public event EventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;
        public event EventHandler<AutoSuggestBoxSuggestionChosenEventArgs> SuggestionChosen;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Property of a suggestion shown in the list.</summary>
        public string DisplayMemberPath { get; set; }

        /// <summary>Property of a chosen suggestion that becomes the text.</summary>
        public string TextMemberPath { get; set; }

        /// <summary>Chooses a suggestion, as tapping it in the list does.</summary>
        public void ChooseSuggestion(object item)
        {
            SuggestionChosen?.Invoke(this, new AutoSuggestBoxSuggestionChosenEventArgs(item));
            SetText(GetMember(item, TextMemberPath), AutoSuggestionBoxTextChangeReason.SuggestionChosen);
        }

        /// <summary>The text a suggestion shows in the list.</summary>
        public string GetDisplayText(object item)
        {
            return GetMember(item, DisplayMemberPath);
        }

        static string GetMember(object item, string path)
        {
            var value = string.IsNullOrEmpty(path) ? item : item?.GetType().GetProperty(path)?.GetValue(item);
            return value?.ToString();
        }

        void SetText(string text, AutoSuggestionBoxTextChangeReason textReason)
        {
            reason = textReason;
            Text = text;
            reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;
        }

        static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var box = (AutoSuggestBox)bindable;
            var textReason = box.reason;
            box.entry.Text = (string)newValue;
            box.TextChanged?.Invoke(box, new AutoSuggestBoxTextChangedEventArgs(textReason));
        }
    }
}
