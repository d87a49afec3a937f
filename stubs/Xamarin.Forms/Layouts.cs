// Stand-in for Xamarin.Forms (no registry here serves it): layouts (stack, relative, content, scroll) and relative-layout constraints.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public abstract class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Of<Layout, Thickness>("Padding");

        public Thickness Padding { get => Get<Thickness>(PaddingProperty); set => SetValue(PaddingProperty, value); }

        /// <summary>Sets the single child of a content container: the old one leaves the tree (OnParentSet with Parent null), the new one enters it.</summary>
        internal void ReplaceContent(View oldContent, View newContent)
        {
            if (oldContent == newContent) return;
            if (oldContent != null) RemoveLogicalChild(oldContent);
            if (newContent != null) AddLogicalChild(newContent);
        }
    }

    [ContentProperty("Children")]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = new ElementCollection<T>(this); }
        public ElementCollection<T> Children { get; }
    }

    public class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Of<StackLayout, StackOrientation>("Orientation");
        public static readonly BindableProperty SpacingProperty = BindableProperty.Of<StackLayout, double>("Spacing", 6.0);

        public StackOrientation Orientation { get => Get<StackOrientation>(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => Get<double>(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    [ContentProperty("Content")]
    public class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Of<ContentView, View>("Content", null, (b, o, n) => ((Layout)b).ReplaceContent((View)o, (View)n));
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class ScrolledEventArgs : EventArgs
    {
        public ScrolledEventArgs(double x, double y) { ScrollX = x; ScrollY = y; }
        public double ScrollX { get; }
        public double ScrollY { get; }
    }

    [ContentProperty("Content")]
    public class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Of<ScrollView, View>("Content", null, (b, o, n) => ((Layout)b).ReplaceContent((View)o, (View)n));
        public static readonly BindableProperty OrientationProperty = BindableProperty.Of<ScrollView, ScrollOrientation>("Orientation");

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => Get<ScrollOrientation>(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double ScrollX { get; private set; }
        public double ScrollY { get; private set; }
        public event EventHandler<ScrolledEventArgs> Scrolled;

        /// <summary>Scrolls at once (kept within the content) and raises Scrolled.</summary>
        public Task ScrollToAsync(double x, double y, bool animated)
        {
            // The animated flag is ignored and the returned task is already complete;
            // Xamarin.Forms hands the scroll to the platform and, when animated is true, completes
            // the task only once the animation ends.
            double Clamp(double v, double content, double own) => Math.Max(0, content > own && own >= 0 ? Math.Min(v, content - own) : v);
            ScrollX = Clamp(x, Content?.Width ?? 0, Width);
            ScrollY = Clamp(y, Content?.Height ?? 0, Height);
            OnPropertyChanged(nameof(ScrollX));
            OnPropertyChanged(nameof(ScrollY));
            Scrolled?.Invoke(this, new ScrolledEventArgs(ScrollX, ScrollY));
            return Task.CompletedTask;
        }

        public Task ScrollToAsync(Element element, ScrollToPosition position, bool animated)
        {
            // The position argument is ignored and the element's own X and Y are used as the
            // offset; Xamarin.Forms works the offset out from ScrollToPosition and throws
            // ArgumentException for an element that is not inside the ScrollView.
            var ve = element as VisualElement;
            return ScrollToAsync(ve?.X ?? 0, ve?.Y ?? 0, animated);
        }

        public void SendScrolled(double x, double y) => ScrollToAsync(x, y, false);
    }

    public sealed class Constraint
    {
        Func<RelativeLayout, double> _measure;

        public static Constraint Constant(double size) => new Constraint { _measure = p => size };
        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint { _measure = measure };
        public static Constraint RelativeToView(View view, Func<RelativeLayout, View, double> measure) => new Constraint { _measure = p => measure(p, view) };

        internal double Compute(RelativeLayout parent) => _measure(parent);
    }

    public class RelativeLayout : Layout<View>
    {
        static void Relayout(BindableObject b, object o, object n) => (b as VisualElement)?.UpdateLayout();

        public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout), null, propertyChanged: Relayout);
        public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout), null, propertyChanged: Relayout);
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null, propertyChanged: Relayout);
        public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null, propertyChanged: Relayout);

        public static Constraint GetXConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(XConstraintProperty);
        public static Constraint GetYConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(YConstraintProperty);
        public static Constraint GetWidthConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(WidthConstraintProperty);
        public static Constraint GetHeightConstraint(BindableObject bindable) => (Constraint)bindable.GetValue(HeightConstraintProperty);
        public static void SetXConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(XConstraintProperty, value);
        public static void SetYConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(YConstraintProperty, value);
        public static void SetWidthConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(WidthConstraintProperty, value);
        public static void SetHeightConstraint(BindableObject bindable, Constraint value) => bindable.SetValue(HeightConstraintProperty, value);
    }

    /// <summary>RelativeLayout.Children.Add with constraints.</summary>
    public static class RelativeLayoutChildrenExtensions
    {
        /// <summary>
        /// As an extension on ElementCollection&lt;View&gt;, this overload accepts the children of
        /// any layout, whereas in Xamarin.Forms these constraint overloads belong only to
        /// RelativeLayout.Children.
        /// </summary>
        public static void Add(this ElementCollection<View> children, View view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null)
        {
            if (xConstraint != null) RelativeLayout.SetXConstraint(view, xConstraint);
            if (yConstraint != null) RelativeLayout.SetYConstraint(view, yConstraint);
            if (widthConstraint != null) RelativeLayout.SetWidthConstraint(view, widthConstraint);
            if (heightConstraint != null) RelativeLayout.SetHeightConstraint(view, heightConstraint);
            children.Add(view);
        }

    }
}
