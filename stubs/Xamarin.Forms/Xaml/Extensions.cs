// Stand-in for Xamarin.Forms (no registry here serves it): the run-time XAML loader behind InitializeComponent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Reads XAML at run time from the calling assembly's embedded .xaml resources, cached per
    /// assembly and matched by x:Class, and builds the object tree by reflection. Xamarin.Forms can
    /// instead compile XAML at build time.
    /// </summary>
    public static class Extensions
    {
        static readonly Dictionary<Assembly, Dictionary<string, XElement>> Xamls = new Dictionary<Assembly, Dictionary<string, XElement>>();

        // Builds the tree of callingType's embedded .xaml (the one whose x:Class is callingType) onto view.
        public static T LoadFromXaml<T>(this T view, Type callingType)
        {
            XElement root;
            lock (Xamls)
            {
                var asm = callingType.Assembly;
                if (!Xamls.TryGetValue(asm, out var map))
                    Xamls[asm] = map = asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                        .Select(n => XDocument.Load(asm.GetManifestResourceStream(n)).Root)
                        .Where(r => r.Attribute(XamlLoader.X + "Class") != null)
                        .ToDictionary(r => (string)r.Attribute(XamlLoader.X + "Class"));
                if (!map.TryGetValue(callingType.FullName, out root))
                    throw new XamlParseException($"No embedded .xaml has x:Class=\"{callingType.FullName}\"");
            }
            new XamlLoader(view).Load(root, view);
            return view;
        }
    }

    // Builds objects from XAML elements. One loader per name scope: the page's, and one per DataTemplate instance;
    // event handlers always go to the page (the code-behind).
    sealed class XamlLoader
    {
        public static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";
        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type>
        {
            ["String"] = typeof(string), ["Double"] = typeof(double), ["Int32"] = typeof(int), ["Boolean"] = typeof(bool),
            ["Object"] = typeof(object), ["Static"] = typeof(StaticExtension)
        };
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        const BindingFlags Statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        readonly object codeBehind;
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public XamlLoader(object codeBehind) => this.codeBehind = codeBehind;

        public object Load(XElement e, object target = null)
        {
            if (target is Element page) page.NameScope = names;
            var o = Build(e, target);
            if (target == null && o is Element el) el.NameScope = names;
            return o;
        }

        object Build(XElement e, object target = null)
        {
            var type = target?.GetType() ?? TypeOf(e.Name.Namespace, e.Name.LocalName, e, (string)e.Attribute(X + "TypeArguments"));
            if (e.Name.Namespace == X) return ValueConverter.Convert(e.Value.Trim(), type);
            if (type == typeof(DataTemplate))
            {
                var content = e.Elements().Single();
                return new DataTemplate(() => new XamlLoader(codeBehind).Load(content));
            }
            var o = target ?? Activator.CreateInstance(type);
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
                SetAttribute(o, a, e);
            foreach (var c in e.Elements())
            {
                var dot = c.Name.LocalName.IndexOf('.');
                if (dot < 0)
                    Add(o, ContentProperty(o.GetType()), Build(c));
                else if (c.HasElements)
                    foreach (var item in c.Elements()) Add(o, c.Name.LocalName.Substring(dot + 1), Build(item));
                else
                    Add(o, c.Name.LocalName.Substring(dot + 1), c.Value.Trim());
            }
            return o is IMarkupExtension m ? m.ProvideValue(new Resolver(e)) : o;
        }

        void SetAttribute(object o, XAttribute a, XElement e)
        {
            var name = a.Name.LocalName;
            if (a.Name.Namespace == X)
            {
                // Other x: attributes, x:Key among them, are dropped here. Xamarin.Forms uses
                // x:Key to name the entries of a ResourceDictionary.
                if (name != "Name") return; // x:Class, x:TypeArguments, x:FieldModifier: used by the generator / TypeOf
                names[a.Value] = o;
                if (o is Element el) el.StyleId = a.Value;
                return;
            }
            var value = Value(a.Value, e);
            var dot = name.IndexOf('.');
            if (dot >= 0)
            {
                // attached property, e.g. RelativeLayout.XConstraint or ios:Page.UseSafeArea
                var owner = TypeOf(a.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace() : a.Name.Namespace, name.Substring(0, dot), e);
                name = name.Substring(dot + 1);
                var bp = (BindableProperty)owner.GetField(name + "Property", Statics)?.GetValue(null);
                var setter = owner.GetMethod("Set" + name, Statics);
                if (value is BindingBase binding) ((BindableObject)o).SetBinding(bp, binding);
                else if (setter != null) setter.Invoke(null, new[] { o, ValueConverter.Convert(value, setter.GetParameters()[1].ParameterType) });
                else if (bp != null) ((BindableObject)o).SetValue(bp, ValueConverter.Convert(value, bp.ReturnType));
                else throw new XamlParseException($"No attached property {a.Name.LocalName}");
                return;
            }
            var evt = o.GetType().GetEvent(name);
            if (evt != null)
            {
                evt.AddEventHandler(o, Handler(evt.EventHandlerType, a.Value));
                return;
            }
            Set(o, name, value);
        }

        // Method of the code-behind (any accessibility, base types too) as a delegate of the event's type.
        Delegate Handler(Type delegateType, string method)
        {
            var count = delegateType.GetMethod("Invoke").GetParameters().Length;
            for (var t = codeBehind.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == count);
                if (m != null) return Delegate.CreateDelegate(delegateType, codeBehind, m);
            }
            throw new XamlParseException($"No method {method} on {codeBehind.GetType()}");
        }

        // Sets a property. A binding goes to the BindableProperty; other values go through the most derived CLR property
        // (so a view's own property hiding an inherited one, e.g. CustomEntryView.IsEnabled, wins), else the BindableProperty.
        static void Set(object o, string name, object value)
        {
            var bp = (BindableProperty)o.GetType().GetField(name + "Property", Statics)?.GetValue(null);
            var p = Property(o.GetType(), name);
            if (value is BindingBase binding && bp != null) ((BindableObject)o).SetBinding(bp, binding);
            else if (p != null && p.CanWrite) p.SetValue(o, ValueConverter.Convert(value, p.PropertyType));
            else if (bp != null) ((BindableObject)o).SetValue(bp, ValueConverter.Convert(value, bp.ReturnType));
            else throw new XamlParseException($"No property {name} on {o.GetType()}");
        }

        // A child element or property element's item: added when the property is a collection of it (Children, Items...), else set.
        static void Add(object o, string name, object value)
        {
            var p = Property(o.GetType(), name);
            if (p == null || p.PropertyType.IsInstanceOfType(value) || p.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(p.PropertyType))
            {
                Set(o, name, value);
                return;
            }
            var list = p.GetValue(o);
            var add = list.GetType().GetMethods().Concat(list.GetType().GetInterfaces().SelectMany(i => i.GetMethods()))
                .First(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            add.Invoke(list, new[] { value });
        }

        static PropertyInfo Property(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        static string ContentProperty(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var attr = t.GetCustomAttributesData().FirstOrDefault(d => d.AttributeType == typeof(ContentPropertyAttribute));
                if (attr != null) return (string)attr.ConstructorArguments[0].Value;
            }
            throw new XamlParseException($"{type} has no content property");
        }

        // An attribute's value: plain text, or a markup extension {Name positional, Key=Value, ...}.
        static object Value(string text, XElement e)
        {
            // Arguments are split at every comma, so a nested extension or a quoted value that
            // holds a comma is split too. The Xamarin.Forms parser keeps nested braces and quoted
            // text together.
            var m = Regex.Match(text.Trim(), @"^\{\s*([\w:.]+)\s*(.*)\}$", RegexOptions.Singleline);
            if (!m.Success) return text;
            string positional = null;
            var named = new List<(string, string)>();
            foreach (var arg in m.Groups[2].Value.Split(',').Select(s => s.Trim()).Where(s => s != ""))
            {
                var eq = arg.IndexOf('=');
                if (eq < 0) positional = arg;
                else named.Add((arg.Substring(0, eq).Trim(), arg.Substring(eq + 1).Trim()));
            }
            object o;
            if (m.Groups[1].Value == "Binding")
                o = new Binding(positional ?? ".");
            else
            {
                var qname = m.Groups[1].Value;
                o = Activator.CreateInstance(TypeOf(qname + "Extension", e, false) ?? TypeOf(qname, e));
                if (positional != null) Set(o, ContentProperty(o.GetType()), positional);
            }
            foreach (var (key, value) in named)
                Set(o, key, Value(value, e));
            return o is IMarkupExtension ext ? ext.ProvideValue(new Resolver(e)) : o;
        }

        // "prefix:Name" (no prefix: the default xmlns) as seen from element e.
        static Type TypeOf(string qualified, XElement e, bool required = true)
        {
            var colon = qualified.IndexOf(':');
            var ns = colon < 0 ? e.GetDefaultNamespace() : e.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            return TypeOf(ns, qualified.Substring(colon + 1), e, null, required);
        }

        static Type TypeOf(XNamespace ns, string name, XElement e, string args = null, bool required = true)
        {
            // Only the x: types listed in XTypes exist here. x:Null, x:Type, x:Array and
            // x:Reference, which Xamarin.Forms XAML accepts, throw XamlParseException when
            // required.
            if (ns == X) return XTypes.TryGetValue(name, out var xt) || !required ? xt : throw new XamlParseException($"x:{name} not supported");
            var arity = args == null ? "" : "`" + args.Split(',').Length;
            var key = ns.NamespaceName + "|" + name + arity;
            Type type;
            bool known;
            lock (Types) known = Types.TryGetValue(key, out type);
            if (!known && ns == Forms)
                type = typeof(Element).Assembly.GetType("Xamarin.Forms." + name + arity);
            else if (!known && ns.NamespaceName.StartsWith("clr-namespace:"))
            {
                var m = Regex.Match(ns.NamespaceName, @"^clr-namespace:([^;]+)(;assembly=(.+))?$");
                var full = m.Groups[1].Value + "." + name + arity;
                try { if (m.Groups[3].Success) type = Assembly.Load(m.Groups[3].Value).GetType(full); }
                catch (IOException) { }
                type ??= AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(t => t != null);
            }
            lock (Types) Types[key] = type;
            if (type == null && required) throw new XamlParseException($"Type {name} not found in xmlns {ns}");
            return type == null || args == null ? type : type.MakeGenericType(args.Split(',').Select(a => TypeOf(a.Trim(), e)).ToArray());
        }

        sealed class Resolver : IServiceProvider, IXamlTypeResolver
        {
            readonly XElement element;
            public Resolver(XElement element) => this.element = element;
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
            public Type Resolve(string qualifiedTypeName) => TypeOf(qualifiedTypeName, element);
        }
    }
}
