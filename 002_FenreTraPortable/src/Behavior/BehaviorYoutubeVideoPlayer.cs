/*
 * Declares a WebView subclass that adds nothing beyond an empty constructor.
 */
using Xamarin.Forms;

namespace FenreTra.Portable.Behavior
{
   public class BehaviorYoutubeVideoPlayer: WebView
    {
        public BehaviorYoutubeVideoPlayer()
        {
        }
    }
}
