// Stands in for Acr.UserDialogs: a loading indicator whose title the host platform shows while it is open.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        None
    }

    public interface IProgressDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    public static class UserDialogs
    {
        static readonly List<ProgressDialog> open = new List<ProgressDialog>();

        public static IUserDialogs Instance { get; } = new UserDialogsImpl();

        /// <summary>
        /// Title of the most recently opened loading indicator still showing, or null when none is.
        /// </summary>
        public static string CurrentLoadingTitle
        {
            get
            {
                lock (open)
                {
                    return open.Count == 0 ? null : open[open.Count - 1].Title ?? "";
                }
            }
        }

        class UserDialogsImpl : IUserDialogs
        {
            public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
            {
                // This stub only records the dialog so CurrentLoadingTitle can report it and
                // ignores onCancel, cancelText and maskType, whereas Acr.UserDialogs shows an
                // on-screen loading dialog, optionally with a cancel button.
                var dialog = new ProgressDialog { Title = title };
                if (show)
                {
                    lock (open)
                    {
                        open.Add(dialog);
                    }
                }
                return dialog;
            }
        }

        class ProgressDialog : IProgressDialog
        {
            public string Title;

            public void Dispose()
            {
                lock (open)
                {
                    open.Remove(this);
                }
            }
        }
    }
}
