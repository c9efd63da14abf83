// Stands in for the few Mono.Android types the shared code names: starting an activity prints what it would open.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }

    public static class ResourceIdManager
    {
        // No library resources to renumber on this host.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }

    public class Intent
    {
        public const string ActionSendto = "android.intent.action.SENDTO";

        public Intent(string action)
        {
        }

        public Android.Net.Uri Data { get; private set; }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            return this;
        }
    }

    public class Context
    {
        // No other app to hand the intent to: say what would be opened.
        public virtual void StartActivity(Intent intent)
        {
            Console.WriteLine("Opening " + intent.Data);
        }
    }
}

namespace Android.App
{
    public static class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }
}
