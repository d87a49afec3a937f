// Stand-in for Xamarin.Forms (no registry here serves it): the types only XAML and [XamlCompilation] use.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    // An object written in XAML that stands for another value: the loader uses what ProvideValue returns.
    public interface IMarkupExtension
    {
        object ProvideValue(IServiceProvider serviceProvider);
    }

    public interface IXamlTypeResolver
    {
        Type Resolve(string qualifiedTypeName);
    }

    // {x:Static prefix:Type.Member}
    [ContentProperty("Member")]
    public class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A Member without a dot makes Substring throw ArgumentOutOfRangeException here,
            // unlike Xamarin.Forms, which checks the syntax first and throws XamlParseException.
            var dot = Member.LastIndexOf('.');
            var type = ((IXamlTypeResolver)serviceProvider.GetService(typeof(IXamlTypeResolver))).Resolve(Member.Substring(0, dot));
            var name = Member.Substring(dot + 1);
            var field = type.GetField(name);
            return field != null ? field.GetValue(null) : type.GetProperty(name)?.GetValue(null)
                ?? throw new XamlParseException($"No static member {Member}");
        }
    }
}

namespace Xamarin.Forms
{
    // <OnPlatform x:TypeArguments="T"><On Platform="iOS,Android" Value="..."/></OnPlatform>: the value for Device.RuntimePlatform.
    [ContentProperty("Platforms")]
    public class OnPlatform<T> : IMarkupExtension
    {
        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var on = Platforms.FirstOrDefault(o => o.Platform.Split(',').Any(p => p.Trim() == Device.RuntimePlatform));
            return on == null ? Default : (T)ValueConverter.Convert(on.Value, typeof(T));
        }
    }

    public class On
    {
        public string Platform { get; set; }
        public object Value { get; set; }
    }

    // <OnIdiom x:TypeArguments="T"><OnIdiom.Phone>..</OnIdiom.Phone><OnIdiom.Tablet>..</OnIdiom.Tablet></OnIdiom>: the value for Device.Idiom.
    public class OnIdiom<T> : IMarkupExtension
    {
        public T Phone { get; set; }
        public T Tablet { get; set; }

        /// <summary>
        /// Every idiom other than Tablet gives Phone in this stub, unlike Xamarin.Forms, whose
        /// OnIdiom also has values for further idioms such as Desktop and TV.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) => Device.Idiom.ToString() == "Tablet" ? Tablet : Phone;
    }

    public enum ConstraintType { RelativeToParent, RelativeToView, Constant }

    // {ConstraintExpression Type=RelativeToParent, Property=Width, Factor=0.5, Constant=10}: a Constraint for RelativeLayout.
    public class ConstraintExpression : IMarkupExtension
    {
        public ConstraintType Type { get; set; }
        public string Property { get; set; }
        public double Factor { get; set; }
        public double Constant { get; set; }
        public string ElementName { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Type == ConstraintType.Constant) return Xamarin.Forms.Constraint.Constant(Constant);
            // RelativeToView: the named view is looked up when the layout measures, once the whole tree exists.
            return Xamarin.Forms.Constraint.RelativeToParent(parent =>
            {
                object source = Type == ConstraintType.RelativeToParent ? parent : parent.FindByName(ElementName);
                return Factor * Convert.ToDouble(source.GetType().GetProperty(Property).GetValue(source)) + Constant;
            });
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    // ios:Page.UseSafeArea="true" (MainPublicPage.xaml): an iOS setting, kept as an attached value.
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty =
            BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page), false);
    }
}
