// Stand-in for Xamarin.Forms' Android activity (Xamarin.Forms.Platform.Android.FormsAppCompatActivity): LoadApplication
// shows the app's MainPage, keeps the modal stack as Android's platform does (a new MainPage drops it), sends Appearing
// and Disappearing as pages come into view and leave it, opens DisplayAlert / DisplayActionSheet / DisplayPromptAsync as
// dialogs, starts the app and puts it to sleep (saving Application.Properties) when the activity finishes. The
// launcher's text screen reads Current, TopPage and Dialogs and acts through BackPressed, CloseDialog and FinishAsync.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity, INavigation
    {
        readonly List<Page> modals = new List<Page>();
        List<Page> shown = new List<Page>();
        Application application;
        bool syncPosted;

        public static FormsAppCompatActivity Current { get; private set; }

        // Open dialogs, the last on top: AlertArguments, ActionSheetArguments or PromptArguments.
        public List<object> Dialogs { get; } = new List<object>();

        public bool IsFinished { get; private set; }

        // The page in front: the top modal page, else the main page.
        public Page TopPage => modals.LastOrDefault() ?? application?.MainPage;

        protected void LoadApplication(Application application)
        {
            Current = this;
            this.application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    modals.Clear();
                    RequestSync();
                }
            };
            application.DescendantAdded += (s, e) => { if (e.Element is Page) RequestSync(); };
            application.DescendantRemoved += (s, e) => { if (e.Element is Page) RequestSync(); };
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, args) => Open(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, args) => Open(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, args) => Open(args));
            // As on Android, the app starts after OnCreate, and its pages appear once they are laid out.
            Device.BeginInvokeOnMainThread(() =>
            {
                application.SendStart();
                Sync();
            });
        }

        void Open(object dialog) => Device.BeginInvokeOnMainThread(() => Dialogs.Add(dialog));

        // Answers the dialog on top: alerts take true (accept) or false (cancel), sheets and prompts a text or null.
        public void CloseDialog(object result)
        {
            var dialog = Dialogs[Dialogs.Count - 1];
            Dialogs.RemoveAt(Dialogs.Count - 1);
            switch (dialog)
            {
                case AlertArguments alert: alert.SetResult((bool)result); break;
                case ActionSheetArguments sheet: sheet.SetResult((string)result); break;
                case PromptArguments prompt: prompt.SetResult((string)result); break;
            }
        }

        // The hardware back key: it cancels an open dialog, closes an open drawer (the flyout), else goes to the page in
        // front; false when nothing handled it, so the activity finishes.
        public bool BackPressed()
        {
            if (Dialogs.Count > 0)
            {
                CloseDialog(Dialogs.Last() is AlertArguments ? (object)false : null);
                return true;
            }
            if (TopPage is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return true;
            }
            return TopPage?.SendBackButtonPressed() ?? false;
        }

        // The activity finishes: its pages leave the screen and the app sleeps, which saves Application.Properties.
        public async Task FinishAsync()
        {
            if (IsFinished)
            {
                return;
            }
            IsFinished = true;
            Sync();
            await application.SendSleepAsync();
        }

        void RequestSync()
        {
            if (!syncPosted)
            {
                syncPosted = true;
                Device.BeginInvokeOnMainThread(Sync);
            }
        }

        // Sends Disappearing to the pages that left the screen and Appearing to those that came into it.
        void Sync()
        {
            syncPosted = false;
            var now = new List<Page>();
            if (!IsFinished)
            {
                Collect(TopPage, now);
            }
            var before = shown;
            shown = now;
            foreach (var page in before.Where(p => !now.Contains(p)))
            {
                page.SendDisappearing();
                // A page taken out of the app loses its renderer: its alerts wait until it is shown again.
                if (!InApp(page))
                {
                    page.IsPlatformEnabled = false;
                }
            }
            foreach (var page in now.Where(p => !before.Contains(p)))
            {
                // Shown pages have a renderer, so the alerts they ask for open.
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
        }

        static bool InApp(Element element)
        {
            for (; element != null; element = element.Parent)
            {
                if (element is Application)
                {
                    return true;
                }
            }
            return false;
        }

        static void Collect(Page page, List<Page> into)
        {
            if (page == null)
            {
                return;
            }
            into.Add(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, into);
                Collect(flyout.Detail, into);
            }
            else if (page is IPageContainer<Page> container)
            {
                Collect(container.CurrentPage, into);
            }
        }

        // The application's navigation: the modal stack. Page stacks belong to NavigationPage, as on Android.
        IReadOnlyList<Page> INavigation.ModalStack => modals;

        IReadOnlyList<Page> INavigation.NavigationStack => new List<Page>();

        Task INavigation.PushModalAsync(Page modal) => ((INavigation)this).PushModalAsync(modal, true);

        Task INavigation.PushModalAsync(Page modal, bool animated)
        {
            modals.Add(modal);
            RequestSync();
            return Task.CompletedTask;
        }

        Task<Page> INavigation.PopModalAsync() => ((INavigation)this).PopModalAsync(true);

        Task<Page> INavigation.PopModalAsync(bool animated)
        {
            if (modals.Count == 0)
            {
                throw new InvalidOperationException("There is no modal page to pop");
            }
            var modal = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            RequestSync();
            return Task.FromResult(modal);
        }

        static Exception Unsupported() =>
            new InvalidOperationException("PushAsync and PopAsync are not supported globally on Android, please use a NavigationPage.");

        Task INavigation.PushAsync(Page page) => throw Unsupported();
        Task INavigation.PushAsync(Page page, bool animated) => throw Unsupported();
        Task<Page> INavigation.PopAsync() => throw Unsupported();
        Task<Page> INavigation.PopAsync(bool animated) => throw Unsupported();
        Task INavigation.PopToRootAsync() => throw Unsupported();
        Task INavigation.PopToRootAsync(bool animated) => throw Unsupported();
        void INavigation.InsertPageBefore(Page page, Page before) => throw Unsupported();
        void INavigation.RemovePage(Page page) => throw Unsupported();
    }
}
