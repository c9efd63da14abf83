// Stands in for the speech recogniser: the words are typed into the app's prompt; null when it is cancelled.
using System.Threading.Tasks;
using FenreTra.Portable.Helpers;
using FenreTra.Portable.Interfaces;
using Xamarin.Forms;

namespace FenreTra.Android
{
    public class SpeechToText : ISpeechToText
    {
        public Task<string> SpeechToTextAsync() => Application.Current.MainPage.DisplayPromptAsync(Languages.SpeakNow, null, Languages.Accept, Languages.Cancel);

        // Nothing listens between prompts, so there is nothing to stop.
        public void StopSpeechToText()
        {
        }
    }
}
