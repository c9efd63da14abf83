// Stands in for Rg.Plugins.Popup's PopupNavigation: the popup stack that the host platform shows on top.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> stack = new List<PopupPage>();
            readonly ReadOnlyCollection<PopupPage> readOnlyStack;

            public PopupNavigationImpl()
            {
                readOnlyStack = stack.AsReadOnly();
            }

            public IReadOnlyList<PopupPage> PopupStack => readOnlyStack;

            /// <summary>
            /// The animate argument is ignored, and a page already on the stack is pushed again
            /// without complaint. The real PopupNavigation animates the page and throws
            /// InvalidOperationException when the same page is pushed twice.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                // The popup sits over the main page, so it takes the app's resources and styles from it.
                page.Parent = (Element)Application.Current?.MainPage ?? Application.Current;
                stack.Add(page);
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                if (stack.Count == 0)
                {
                    return Task.FromException(new InvalidOperationException("No page in PopupStack"));
                }
                var page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
                page.SendDisappearing();
                return Task.CompletedTask;
            }
        }
    }
}
