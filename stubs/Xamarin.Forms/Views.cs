// Stand-in for Xamarin.Forms (no registry here serves it): visual elements, their plain layout, and the controls the project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates Xamarin.Forms visual elements with no platform renderer behind them. Focus, clicks,
    /// typed text and picker choices come from direct calls. Sizes are set at once by UpdateLayout
    /// rather than by measure and layout passes.
    /// </summary>
    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    /// <summary>
    /// Plain layout: Width/Height are WidthRequest/HeightRequest where set, else the RelativeLayout constraint, else the parent's;
    /// a page takes Device.Info.ScaledScreenSize. Recomputed when the element gets a parent or a request changes; SizeChanged when they change.
    /// </summary>
    public class VisualElement : Element, IAnimatable
    {
        static void Relayout(BindableObject b, object o, object n) => ((VisualElement)b).UpdateLayout();

        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Of<VisualElement, bool>("IsVisible", true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Of<VisualElement, bool>("IsEnabled", true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Of<VisualElement, double>("Opacity", 1.0);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Of<VisualElement, Color>("BackgroundColor", Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Of<VisualElement, double>("WidthRequest", -1.0, Relayout);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Of<VisualElement, double>("HeightRequest", -1.0, Relayout);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Of<VisualElement, double>("TranslationX");
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Of<VisualElement, double>("TranslationY");
        public static readonly BindableProperty ScaleProperty = BindableProperty.Of<VisualElement, double>("Scale", 1.0);

        public bool IsVisible { get => Get<bool>(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => Get<bool>(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => Get<double>(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => Get<Color>(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double WidthRequest { get => Get<double>(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => Get<double>(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double TranslationX { get => Get<double>(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => Get<double>(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public double Scale { get => Get<double>(ScaleProperty); set => SetValue(ScaleProperty, value); }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;
        public event EventHandler SizeChanged;

        public bool IsFocused { get; private set; }
        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        /// <summary>Gives this element the focus (the device's keyboard goes to it); the element focused before loses it.</summary>
        public bool Focus()
        {
            // Focus is granted here directly whenever the element is enabled. Xamarin.Forms
            // instead raises FocusChangeRequested for the platform renderer and returns its
            // answer, so with no renderer Focus gives false there.
            if (!IsEnabled) return false;
            if (IsFocused) return true;
            if (FocusedElement != null && FocusedElement != this) FocusedElement.Unfocus();
            FocusedElement = this;
            IsFocused = true;
            OnPropertyChanged(nameof(IsFocused));
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            // Unfocus also acts directly here, while in Xamarin.Forms it only asks the renderer
            // through FocusChangeRequested.
            if (!IsFocused) return;
            IsFocused = false;
            if (FocusedElement == this) FocusedElement = null;
            OnPropertyChanged(nameof(IsFocused));
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        /// <summary>The element that has the focus, if any.</summary>
        public static VisualElement FocusedElement { get; private set; }

        public INavigation Navigation
        {
            get
            {
                for (Element e = this; e != null; e = e.Parent)
                    if (e is Page p && (p.Parent == null || p.Parent is Application || p.Parent is NavigationPage)) return p.NavigationProxy;
                return Application.Current?.NavigationProxy;
            }
        }

        /// <summary>
        /// BatchBegin and BatchCommit do nothing in this stub. Xamarin.Forms counts nested batches
        /// and holds back layout until the matching commit.
        /// </summary>
        public void BatchBegin() { }
        public void BatchCommit() { }

        internal override void OnParentChangedInternal() => UpdateLayout();

        internal virtual bool TakesScreenSize => false;

        /// <summary>
        /// Width and Height come straight from requests, RelativeLayout constraints or the parent,
        /// with no Measure or Layout pass. HorizontalOptions, VerticalOptions and Margin therefore
        /// never change them here, unlike in Xamarin.Forms.
        /// </summary>
        internal void UpdateLayout()
        {
            double w, h, x = 0, y = 0;
            VisualElement parent = null;
            for (var e = Parent; e != null && parent == null; e = e.Parent) parent = e as VisualElement;
            if (TakesScreenSize)
            {
                w = Device.Info.ScaledScreenSize.Width; h = Device.Info.ScaledScreenSize.Height;
            }
            else if (Parent is RelativeLayout rl && rl.Width >= 0 && rl.Height >= 0)
            {
                x = RelativeLayout.GetXConstraint(this)?.Compute(rl) ?? 0;
                y = RelativeLayout.GetYConstraint(this)?.Compute(rl) ?? 0;
                w = RelativeLayout.GetWidthConstraint(this)?.Compute(rl) ?? (WidthRequest >= 0 ? WidthRequest : rl.Width);
                h = RelativeLayout.GetHeightConstraint(this)?.Compute(rl) ?? (HeightRequest >= 0 ? HeightRequest : rl.Height);
            }
            else
            {
                w = WidthRequest >= 0 ? WidthRequest : parent?.Width ?? -1;
                h = HeightRequest >= 0 ? HeightRequest : Parent is Cell && parent is ListView lv ? (lv.RowHeight > 0 ? lv.RowHeight : 40) : parent?.Height ?? -1;
            }
            X = x; Y = y;
            if (w == Width && h == Height) return;
            Width = w; Height = h;
            OnPropertyChanged(nameof(Width));
            OnPropertyChanged(nameof(Height));
            SizeChanged?.Invoke(this, EventArgs.Empty);
            UpdateChildrenLayout(this);
        }

        static void UpdateChildrenLayout(Element e)
        {
            foreach (var c in e.LogicalChildren.ToArray())
                if (c is VisualElement ve) ve.UpdateLayout(); else UpdateChildrenLayout(c);
        }
    }

    public interface IGestureRecognizer { }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Of<View, LayoutOptions>("HorizontalOptions", LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Of<View, LayoutOptions>("VerticalOptions", LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Of<View, Thickness>("Margin");

        public LayoutOptions HorizontalOptions { get => Get<LayoutOptions>(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => Get<LayoutOptions>(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => Get<Thickness>(MarginProperty); set => SetValue(MarginProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new ObservableCollection<IGestureRecognizer>();
    }

    [ContentProperty("Text")]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Of<Label, string>("Text");
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Of<Label, FormattedString>("FormattedText");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Of<Label, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Of<Label, double>("FontSize", 14.0);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Of<Label, string>("FontFamily");
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Of<Label, TextAlignment>("HorizontalTextAlignment");
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Of<Label, TextAlignment>("VerticalTextAlignment");
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Of<Label, LineBreakMode>("LineBreakMode", LineBreakMode.WordWrap);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => Get<Color>(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => Get<double>(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => Get<TextAlignment>(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => Get<LineBreakMode>(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
    }

    [ContentProperty("Text")]
    public class Span : Element
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public string FontFamily { get; set; }
        public Color TextColor { get; set; } = Color.Default;
    }

    [ContentProperty("Spans")]
    public class FormattedString
    {
        public IList<Span> Spans { get; } = new List<Span>();
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Of<Button, string>("Text");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Of<Button, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Of<Button, double>("FontSize", 14.0);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Of<Button, string>("FontFamily");
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Of<Button, int>("BorderRadius", 5);
        public static readonly BindableProperty CommandProperty = BindableProperty.Of<Button, ICommand>("Command");

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => Get<Color>(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => Get<double>(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public int BorderRadius { get => Get<int>(BorderRadiusProperty); set => SetValue(BorderRadiusProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public event EventHandler Clicked;

        /// <summary>Hook for the device: a tap on the button (ignored while it is disabled).</summary>
        public void SendClicked()
        {
            // The command always gets null here, since this stub has no CommandParameter.
            // IsEnabled also does not follow Command.CanExecute here, whereas Xamarin.Forms
            // disables the button while CanExecute is false.
            if (!IsEnabled) return;
            if (Command != null && Command.CanExecute(null)) Command.Execute(null);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Of<Image, ImageSource>("Source");
        public static readonly BindableProperty AspectProperty = BindableProperty.Of<Image, Aspect>("Aspect", Aspect.AspectFit);

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => Get<Aspect>(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Of<BoxView, Color>("Color", Color.Default);
        public Color Color { get => Get<Color>(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Of<ActivityIndicator, bool>("IsRunning");
        public static readonly BindableProperty ColorProperty = BindableProperty.Of<ActivityIndicator, Color>("Color", Color.Default);
        public bool IsRunning { get => Get<bool>(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => Get<Color>(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public class Entry : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Of<Entry, string>("Text", null,
            (b, o, n) => ((Entry)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)), BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Of<Entry, string>("Placeholder");
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Of<Entry, bool>("IsPassword");
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Of<Entry, Keyboard>("Keyboard", Keyboard.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Of<Entry, Color>("TextColor", Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Of<Entry, double>("FontSize", 14.0);
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Of<Entry, string>("FontFamily");
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Of<Entry, TextAlignment>("HorizontalTextAlignment");

        /// <summary>Set by the device when the person types; raises TextChanged.</summary>
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public bool IsPassword { get => Get<bool>(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public Color TextColor { get => Get<Color>(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => Get<double>(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => Get<TextAlignment>(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Of<Picker, string>("Title");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Of<Picker, Color>("TextColor", Color.Default);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int), typeof(Picker), -1, BindingMode.TwoWay,
            coerceValue: (b, v) => Math.Max(-1, Math.Min((int)v, ((Picker)b).Items.Count - 1)),
            propertyChanged: (b, o, n) => ((Picker)b).SelectedIndexChanged?.Invoke(b, EventArgs.Empty));

        public Picker()
        {
            var items = new ObservableCollection<string>();
            items.CollectionChanged += (s, e) => { if (SelectedIndex >= Items.Count) SelectedIndex = Items.Count - 1; };
            Items = items;
        }

        public IList<string> Items { get; }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TextColor { get => Get<Color>(TextColorProperty); set => SetValue(TextColorProperty, value); }
        /// <summary>Set by the device when the person picks an item; raises SelectedIndexChanged.</summary>
        public int SelectedIndex { get => Get<int>(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem => SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;

        public event EventHandler SelectedIndexChanged;
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Of<WebView, WebViewSource>("Source");
        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    }

    public class Slider : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Of<Slider, double>("Value", 0.0, null, BindingMode.TwoWay);

        public double Value { get => Get<double>(ValueProperty); set => SetValue(ValueProperty, value); }
    }

    public abstract class Cell : Element
    {
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set
            {
                if (_view == value) return;
                if (_view != null) RemoveLogicalChild(_view);
                _view = value;
                AddLogicalChild(value);
            }
        }
    }

    /// <summary>Makes one cell per item of ItemsSource from ItemTemplate, the item as its BindingContext; the cells are its logical children.</summary>
    public class ListView : View
    {
        static void Rebuild(BindableObject b, object o, object n) => ((ListView)b).RebuildCells(o as IEnumerable);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Of<ListView, IEnumerable>("ItemsSource", null, Rebuild);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Of<ListView, DataTemplate>("ItemTemplate", null, Rebuild);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Of<ListView, int>("RowHeight", -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Of<ListView, SeparatorVisibility>("SeparatorVisibility");

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int RowHeight { get => Get<int>(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => Get<SeparatorVisibility>(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }


        /// <summary>The rows, in the order of ItemsSource.</summary>
        public IReadOnlyList<Cell> Cells => LogicalChildren.OfType<Cell>().ToList();

        /// <summary>The item the list was last scrolled to.</summary>
        public object ScrolledToItem { get; private set; }

        /// <summary>
        /// This only records the item, ignoring position and animated. Xamarin.Forms passes the
        /// request on to the platform list so that it scrolls.
        /// </summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            ScrolledToItem = item;
        }

        /// <summary>
        /// Any change to the source collection rebuilds every cell here. Xamarin.Forms updates only
        /// the rows the change touches.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => RebuildCells(null);

        void RebuildCells(IEnumerable oldSource)
        {
            if (oldSource is INotifyCollectionChanged oldNcc) oldNcc.CollectionChanged -= OnCollectionChanged;
            if (ItemsSource is INotifyCollectionChanged ncc) { ncc.CollectionChanged -= OnCollectionChanged; ncc.CollectionChanged += OnCollectionChanged; }
            foreach (var c in LogicalChildren.ToArray()) RemoveLogicalChild(c);
            if (ItemsSource == null) return;
            foreach (var item in ItemsSource.Cast<object>().ToList())
            {
                var content = ItemTemplate?.CreateContent();
                // Without an ItemTemplate, this stub makes a ViewCell holding a Label.
                // Xamarin.Forms makes a TextCell showing the item's ToString().
                var cell = content as Cell ?? new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
                cell.BindingContext = item;
                AddLogicalChild(cell);
            }
        }
    }
}
