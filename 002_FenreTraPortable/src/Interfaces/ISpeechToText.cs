/*
 * Contract for starting speech capture that returns the recognized text asynchronously, and for
 * stopping it.
 */
using System.Threading.Tasks;

namespace FenreTra.Portable.Interfaces
{
    public interface ISpeechToText
    {
        Task<string> SpeechToTextAsync();

        void StopSpeechToText();
    }
}
