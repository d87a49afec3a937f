/*
 * Wraps an inner entry control, passing its text, keyboard, font size, colour, enabled and
 * password settings through to it. It can also move the surrounding layout so the entry stays
 * visible while it has focus. Moving starts only after EnableMovePageForKeyboard has supplied a
 * scroll view and a page. Gaining focus scrolls or slides them, and losing focus undoes only the
 * Android slide.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElsaVel.Constants;
using ElsaVel.CustomUI;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEntryView : ContentView
    {
        #region Private members
        ScrollView _scrollView;
        ContentPage _parentPage;
        #endregion

        #region Public properties
        public string GetEntryText { get { return EntryText.Text; } }
        public Keyboard Keyboard { get { return EntryText.Keyboard; } set { EntryText.Keyboard = value; } }
        public double FontSize { get { return EntryText.FontSize; } set { EntryText.FontSize = value; } }
        public Color TextColor { get { return EntryText.TextColor; } set { EntryText.TextColor = value; } }
        public string Text { get { return EntryText.Text; } set { EntryText.Text = value; } }
        public bool IsEnabled { get { return EntryText.IsEnabled; } set { EntryText.IsEnabled = value; } }
        public bool IsPassword { get { return EntryText.IsPassword; } set { EntryText.IsPassword = value; } }
        #endregion

        #region Public methods
        public CustomEntryView()
        {
            InitializeComponent();
            BindingContext = new BindableProperties();

        }

        public void SetFocus()
        {
            EntryText.Focus();
        }

        /// <summary>
        /// On iOS this scrolls the registered scroll view to y 150; on Android it slides the whole
        /// page up 200 units instead. Nothing happens on other platforms or when no scroll view is
        /// registered.
        /// </summary>
        void scrollForKeyboard()
        {
            if (_scrollView != null)
            {
                if (Device.RuntimePlatform.Equals(Device.iOS))
                {
                    _scrollView.ScrollToAsync(0, 150, true);
                }

                else if (Device.RuntimePlatform.Equals(Device.Android))
                {
                    _parentPage.TranslateTo(0, -200);
                }
            }
        }

        /// <summary>
        /// Only the Android slide is reversed; the iOS scroll position stays where focus left it.
        /// </summary>
        void deScrollForKeyboard()
        {
            if (_scrollView != null)
            {
                if (Device.RuntimePlatform.Equals(Device.Android))
                {
                    _parentPage.TranslateTo(0, 0);
                }
            }
        }
        /// <summary>
        /// A non-null scroll view is what turns moving on, even on Android, where only the page
        /// moves.
        /// </summary>
        public void EnableMovePageForKeyboard(ScrollView scrollView, ContentPage mainView)
        {
            _scrollView = scrollView;
            _parentPage = mainView;
        }
        #endregion

        #region Private methods
        void EntryText_Focused(object sender, FocusEventArgs e)
        {
            scrollForKeyboard();
        }

        void EntryText_Unfocused(object sender, FocusEventArgs e)
        {
            deScrollForKeyboard();

        }
        #endregion
    }
}
