// Stand-in for Xamarin.Forms (no registry here serves it): the Application members the project calls.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>The running app: MainPage, the modal stack over it, and the in-memory Properties.</summary>
    public class Application : Element
    {
        public static Application Current { get; set; }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        readonly List<Page> _modal = new List<Page>();
        Page _mainPage;
        internal readonly NavigationProxy NavigationProxy = new NavigationProxy(null);

        public Application()
        {
            Current = this;
        }

        public Task SavePropertiesAsync() => Task.CompletedTask;

        internal IReadOnlyList<Page> ModalPages => _modal;

        /// <summary>The page on top: the last modal page, else MainPage.</summary>
        public Page TopPage => _modal.LastOrDefault() ?? _mainPage;

        /// <summary>Setting it shows the page (it gets OnAppearing, a NavigationPage's current page too); the modal stack is dropped.</summary>
        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                var old = TopPage;
                foreach (var m in _modal.ToArray()) { _modal.Remove(m); RemoveLogicalChild(m); }
                if (_mainPage != null) RemoveLogicalChild(_mainPage);
                _mainPage = value;
                old?.SendDisappearing();
                if (value == null) return;
                AddLogicalChild(value);
                value.SendAppearing();
            }
        }

        internal Task PushModal(Page page)
        {
            var old = TopPage;
            _modal.Add(page);
            AddLogicalChild(page);
            old?.SendDisappearing();
            page.SendAppearing();
            return Task.CompletedTask;
        }

        internal Task<Page> PopModal()
        {
            var page = _modal.LastOrDefault();
            if (page == null) return Task.FromResult<Page>(null);
            _modal.Remove(page);
            page.SendDisappearing();
            RemoveLogicalChild(page);
            TopPage?.SendAppearing();
            return Task.FromResult(page);
        }

        protected virtual void OnStart() { }

        /// <summary>Hook for the platform: the app starts.</summary>
        public void SendStart() => OnStart();
    }
}
