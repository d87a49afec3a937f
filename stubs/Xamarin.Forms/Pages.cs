// Stand-in for Xamarin.Forms (no registry here serves it): pages, navigation page, navigation stacks and recorded alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>An alert or action sheet a page showed; the device prints it.</summary>
    public class Alert
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Accept { get; set; }
        public string Cancel { get; set; }
        public override string ToString() => $"[{Title}] {Message} ({string.Join(" / ", new[] { Accept, Cancel }.Where(b => b != null))})";
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Of<Page, string>("Title");
        public static readonly BindableProperty PaddingProperty = BindableProperty.Of<Page, Thickness>("Padding");
        public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Of<Page, string>("BackgroundImage");

        /// <summary>Every alert shown since the list was last cleared, oldest first. Each completes at once as if its accept (else cancel) button was tapped.</summary>
        public static List<Alert> Alerts { get; } = new List<Alert>();

        internal readonly NavigationProxy NavigationProxy;

        public Page() { NavigationProxy = new NavigationProxy(this); }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Thickness Padding { get => Get<Thickness>(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public string BackgroundImage { get => (string)GetValue(BackgroundImageProperty); set => SetValue(BackgroundImageProperty, value); }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        /// <summary>True between SendAppearing and SendDisappearing.</summary>
        public bool IsShown { get; private set; }

        internal override bool TakesScreenSize => !(Parent is VisualElement);

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        protected virtual bool OnBackButtonPressed() => false;

        public virtual void SendAppearing()
        {
            if (IsShown) return;
            IsShown = true;
            UpdateLayout();
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        public virtual void SendDisappearing()
        {
            if (!IsShown) return;
            IsShown = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        static void Record(Alert alert)
        {
            lock (Alerts) Alerts.Add(alert);
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            Record(new Alert { Title = title, Message = message, Cancel = cancel });
            return Task.CompletedTask;
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            Record(new Alert { Title = title, Message = message, Accept = accept, Cancel = cancel });
            return Task.FromResult(true);
        }

    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Of<ContentPage, View>("Content", null, (b, o, n) =>
        {
            var page = (ContentPage)b;
            if (o != null) page.RemoveLogicalChild((View)o);
            if (n != null) page.AddLogicalChild((View)n);
        });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);


        public NavigationPage() { }
        public NavigationPage(Page root) { AddLogicalChild(root); }

        internal IReadOnlyList<Page> Stack => LogicalChildren.OfType<Page>().ToList();
        public Page CurrentPage => Stack.LastOrDefault();
        public Page RootPage => Stack.FirstOrDefault();


        public override void SendAppearing()
        {
            base.SendAppearing();
            CurrentPage?.SendAppearing();
        }

        public override void SendDisappearing()
        {
            CurrentPage?.SendDisappearing();
            base.SendDisappearing();
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            var old = CurrentPage;
            // The pushed page is not checked for an existing parent, and animated is ignored;
            // Xamarin.Forms throws InvalidOperationException when the pushed page already has a
            // parent.
            AddLogicalChild(page);
            if (IsShown) { old?.SendDisappearing(); page.SendAppearing(); }
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = CurrentPage;
            if (IsShown) page.SendDisappearing();
            RemoveLogicalChild(page);
            if (IsShown) CurrentPage.SendAppearing();
            return Task.FromResult(page);
        }

        public async Task PopToRootAsync()
        {
            while (Stack.Count > 1) await PopAsync(false);
        }
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
    }

    /// <summary>Navigation of a page: the navigation stack of the NavigationPage it is in, and the application's modal stack.</summary>
    internal class NavigationProxy : INavigation
    {
        readonly Page _owner;
        public NavigationProxy(Page owner) { _owner = owner; }

        NavigationPage NavPage
        {
            get
            {
                if (_owner == null) return Application.Current?.MainPage as NavigationPage;
                if (_owner is NavigationPage np) return np;
                if (_owner.Parent is NavigationPage parent) return parent;
                var modal = Application.Current?.ModalPages;
                return (modal != null && modal.Contains(_owner) ? null : Application.Current?.MainPage) as NavigationPage;
            }
        }

        NavigationPage RequireNavPage => NavPage ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        static Application App => Application.Current ?? throw new InvalidOperationException("No Application.Current");

        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalPages.ToList() ?? new List<Page>();
        public IReadOnlyList<Page> NavigationStack => NavPage?.Stack ?? (_owner == null ? new List<Page>() : new List<Page> { _owner });

        public Task<Page> PopAsync() => RequireNavPage.PopAsync();
        public Task<Page> PopAsync(bool animated) => RequireNavPage.PopAsync(animated);
        public Task PopToRootAsync() => RequireNavPage.PopToRootAsync();
        /// <summary>
        /// This call and the modal calls below drop the animated flag, so no navigation animates,
        /// as it can in Xamarin.Forms.
        /// </summary>
        public Task PopToRootAsync(bool animated) => RequireNavPage.PopToRootAsync();
        public Task PushAsync(Page page) => RequireNavPage.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => RequireNavPage.PushAsync(page, animated);
        public Task<Page> PopModalAsync() => App.PopModal();
        public Task<Page> PopModalAsync(bool animated) => App.PopModal();
        public Task PushModalAsync(Page page) => App.PushModal(page);
        public Task PushModalAsync(Page page, bool animated) => App.PushModal(page);
    }
}
