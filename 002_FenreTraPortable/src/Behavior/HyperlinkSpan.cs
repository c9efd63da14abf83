/*
 * Makes an underlined blue text span that opens its bound Url when tapped. The tap command first
 * tests Url with IsValidEmail. A match goes to a mail composer: on Android through an ActionSendto
 * intent with a mailto: URI, and on iOS through the launcher. Any other value goes to
 * Launcher.OpenAsync as a link. Exceptions in either path are caught and dropped, so a link that
 * fails to open simply does nothing.
 */
using System;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Net;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenreTra.Portable.Behavior
{
    public class HyperlinkSpan : Span
    {
        /// <summary>
        /// Bindable backing store so XAML can bind Url; it defaults to null.
        /// </summary>
        public static readonly BindableProperty UrlProperty = BindableProperty.Create("Url", typeof(string), typeof(HyperlinkSpan), default(string));

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public static bool IsValidEmail(string email)
        {
            string regex = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            Regex myRegex = new Regex(regex);
            // A null email makes IsMatch throw ArgumentNullException, which the outer catch in the
            // tap command absorbs.
            return myRegex.IsMatch(email);
        }

        public HyperlinkSpan()
        {
            TextDecorations = TextDecorations.Underline;
            TextColor = Color.Blue;

            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                    {
                        try
                        {
                            // An address on a platform other than Android or iOS falls through
                            // both branches, and nothing opens.
                            if (IsValidEmail(Url))
                            {
                                if (Device.RuntimePlatform == "Android")
                                {
                                    try
                                    {
                                        var intent = new Intent(Intent.ActionSendto);
                                        intent.SetData(Android.Net.Uri.Parse("mailto:" + Url));
                                        // This flag is needed because the activity is started from
                                        // the application context, not from an Activity.
                                        intent.SetFlags(ActivityFlags.NewTask);

                                        Android.App.Application.Context.StartActivity(intent);
                                    }
                                    catch (System.Exception ex)
                                    {

                                    }

                                }
                                else if (Device.RuntimePlatform == "iOS")
                                {
                                    await Launcher.OpenAsync("message://compose");
                                }
                                    
                            }
                            else
                            {
                                await Launcher.OpenAsync(Url); 
                            }
                        }
                        catch (Exception ex)
                        {
                           
                        }
                        
                    })
            });
        }
    }
}
