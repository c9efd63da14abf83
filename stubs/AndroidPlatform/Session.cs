// Stands in for the Android activity and Xamarin.Forms' platform renderer: shows the app's pages and dialogs and takes its input.
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidPlatform
{
    /// <summary>
    /// One running app on the UI loop. Start it, then Execute commands: each runs on the UI thread, waits until
    /// the app is idle and returns what it said followed by the screen.
    /// </summary>
    public sealed partial class Session : IDisposable
    {
        readonly UiLoop loop = new UiLoop();
        readonly List<Page> shown = new List<Page>();
        readonly List<object> dialogs = new List<object>();
        readonly List<string> errors = new List<string>();
        bool busy;
        int reported;

        Session()
        {
            loop.AfterWork = ShowPages;
            loop.Error = e => errors.Add("error: " + e.GetType().Name + ": " + e.Message);
        }

        public static Session Current { get; private set; }

        public Application App { get; private set; }

        /// <summary>How long Execute and Start wait for the app to become idle.</summary>
        public TimeSpan IdleTimeout { get; } = TimeSpan.FromSeconds(30);

        /// <summary>True after quit, or when the app asked to close.</summary>
        public bool Ended { get; private set; }

        /// <summary>The unhandled exceptions of the app so far, in the order they came.</summary>
        public IReadOnlyList<string> Errors => errors;

        /// <summary>
        /// Initializes the platform, creates the app on the UI thread, starts it (OnStart) and waits until it is
        /// idle. A session still running is ended first: one app runs at a time.
        /// </summary>
        public static Session Start(Func<Application> create)
        {
            Platform.Init();
            Current?.Dispose();
            var session = new Session();
            Current = session;
            UiLoop.Main = session.loop;
            session.loop.Send(_ =>
            {
                session.App = create();
                session.Subscribe();
                session.App.SendStart();
            }, null);
            session.WaitIdle();
            return session;
        }

        /// <summary>Runs one input command, waits until the app is idle and returns its answer and the screen.</summary>
        public string Execute(string command)
        {
            string said = null;
            loop.Send(_ =>
            {
                try
                {
                    said = Run(command.Trim());
                }
                catch (Exception e)
                {
                    // An exception out of a handler, which would end the app on Android, is reported on the screen.
                    loop.Error(e);
                }
            }, null);
            if (Ended)
            {
                return said == null ? "" : said + "\n";
            }
            WaitIdle();
            return (said == null ? "" : said + "\n") + Screen();
        }

        /// <summary>Waits until the app is idle; false when IdleTimeout passed first.</summary>
        public bool WaitIdle()
        {
            busy = !loop.WaitIdle(IdleTimeout);
            return !busy;
        }

        /// <summary>The screen as text, with the app's errors since the last call at the top.</summary>
        public string Screen()
        {
            string text = null;
            loop.Send(_ => text = Read().Text, null);
            var said = string.Concat(errors.Skip(reported).Select(e => e + "\n"));
            reported = errors.Count;
            return said + (busy ? "(still busy)\n" : "") + text;
        }

        public void Dispose()
        {
            if (Current == this)
            {
                // The activity goes, and its popups with it.
                loop.Send(_ =>
                {
                    Unsubscribe();
                    while (PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        PopupNavigation.Instance.PopAsync(false);
                    }
                }, null);
                Current = null;
            }
            loop.Stop();
        }

        internal void End()
        {
            Ended = true;
            App?.SendSleep();
        }

        void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Show(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Show(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => Show(args));
        }

        void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        // A dialog waits on screen for the answer command.
        void Show(object dialog)
        {
            if (!loop.IsUiThread)
            {
                loop.Post(_ => Show(dialog), null);
                return;
            }
            dialogs.Add(dialog);
            loop.DialogShown(1);
        }

        void Close(object dialog)
        {
            dialogs.Remove(dialog);
            loop.DialogShown(-1);
        }

        // The pages on screen, outermost first: the top modal page (or the main page) with the pages it shows,
        // then the popups.
        List<Page> Showing()
        {
            var pages = new List<Page>();
            var main = App?.MainPage;
            if (main != null)
            {
                var modals = main.Navigation.ModalStack;
                AddShowing(modals.Count > 0 ? modals[modals.Count - 1] : main, pages);
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                AddShowing(popup, pages);
            }
            return pages;
        }

        static void AddShowing(Page page, List<Page> pages)
        {
            if (page == null)
            {
                return;
            }
            pages.Add(page);
            switch (page)
            {
                case NavigationPage navigation:
                    AddShowing(navigation.CurrentPage, pages);
                    break;
                case FlyoutPage flyout:
                    if (flyout.IsPresented)
                    {
                        AddShowing(flyout.Flyout, pages);
                    }
                    AddShowing(flyout.Detail, pages);
                    break;
                case MultiPage<Page> tabs:
                    AddShowing(tabs.CurrentPage, pages);
                    break;
            }
        }

        // After each piece of UI work, as the renderers do: pages that left get Disappearing, pages that came are
        // made platform-enabled (their pending alerts go out) and get Appearing.
        void ShowPages()
        {
            for (var round = 0; round < 10; round++)
            {
                var now = Showing();
                if (now.SequenceEqual(shown))
                {
                    return;
                }
                var before = shown.ToList();
                shown.Clear();
                shown.AddRange(now);
                foreach (var page in before.Where(p => !now.Contains(p)).Reverse())
                {
                    page.SendDisappearing();
                }
                foreach (var page in now)
                {
                    page.IsPlatformEnabled = true;
                }
                foreach (var page in now.Where(p => !before.Contains(p)))
                {
                    page.SendAppearing();
                }
            }
        }
    }
}
