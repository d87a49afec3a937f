// Stand-in for Xamarin.Forms (no registry here serves it): bindable objects, properties, bindings and value conversion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        public bool IsAttached { get; private set; }
        internal ValidateValueDelegate Validate;
        internal BindingPropertyChangedDelegate Changed, Changing;
        internal CoerceValueDelegate Coerce;

        /// <summary>
        /// defaultValueCreator is ignored here, so every object shares DefaultValue; Xamarin.Forms
        /// calls the creator to give each object its own default.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            if (defaultValue == null && returnType.IsValueType) defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
                DefaultBindingMode = defaultBindingMode, Validate = validateValue, Changed = propertyChanged, Changing = propertyChanging, Coerce = coerceValue
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangedDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            var p = Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue);
            p.IsAttached = true;
            return p;
        }

        internal static BindableProperty Of<TOwner, TValue>(string name, object defaultValue = null, BindingPropertyChangedDelegate changed = null, BindingMode mode = BindingMode.OneWay)
            => Create(name, typeof(TValue), typeof(TOwner), defaultValue, mode, propertyChanged: changed);

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject));

        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingBase> _bindings = new Dictionary<BindableProperty, BindingBase>();
        object _inheritedContext, _localContext;
        bool _contextSetLocally;

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        public object BindingContext
        {
            get => _contextSetLocally ? _localContext : _inheritedContext;
            set => SetBindingContext(value, true);
        }

        void SetBindingContext(object value, bool local)
        {
            var old = BindingContext;
            if (local) { _contextSetLocally = true; _localContext = value; } else _inheritedContext = value;
            if (ReferenceEquals(old, value)) return;
            ApplyBindings();
            OnBindingContextChanged();
            OnPropertyChanged(nameof(BindingContext));
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null || bindable._contextSetLocally) return;
            bindable.SetBindingContext(value, false);
        }

        protected virtual void OnBindingContextChanged()
        {
        }

        public object GetValue(BindableProperty property)
        {
            if (property == BindingContextProperty) return BindingContext;
            return _values.TryGetValue(property, out var v) ? v : property.DefaultValue;
        }

        internal T Get<T>(BindableProperty property) => (T)GetValue(property);

        public void SetValue(BindableProperty property, object value)
        {
            if (property == BindingContextProperty) { BindingContext = value; return; }
            SetValueCore(property, value, false);
        }

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            // A value that cannot be converted throws InvalidCastException here; Xamarin.Forms
            // logs a warning and leaves the property unchanged.
            value = Internals.ValueConverter.Convert(value, property.ReturnType);
            if (property.Coerce != null) value = property.Coerce(this, value);
            if (property.Validate != null && !property.Validate(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            var old = GetValue(property);
            if (Equals(old, value)) { _values[property] = value; return; }
            property.Changing?.Invoke(this, old, value);
            OnPropertyChanging(property.PropertyName);
            _values[property] = value;
            if (!fromBinding && _bindings.TryGetValue(property, out var b) && b is Binding bb && (bb.GetMode(property) == BindingMode.TwoWay || bb.GetMode(property) == BindingMode.OneWayToSource))
                bb.WriteBack(this, value);
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
        }

        /// <summary>
        /// Here the propertyChanging callback never runs, and the change events fire even when the
        /// old value equals the default; Xamarin.Forms runs it and raises nothing when the value
        /// stays the same.
        /// </summary>
        public void ClearValue(BindableProperty property)
        {
            if (!_values.ContainsKey(property)) return;
            var old = GetValue(property);
            OnPropertyChanging(property.PropertyName);
            _values.Remove(property);
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, property.DefaultValue);
        }

        /// <summary>
        /// A null binding fails here with NullReferenceException, after the old binding is detached
        /// and null is stored; Xamarin.Forms throws ArgumentNullException before it changes
        /// anything.
        /// </summary>
        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (_bindings.TryGetValue(targetProperty, out var old)) old.Detach();
            _bindings[targetProperty] = binding;
            binding.Attach(this, targetProperty);
        }


        void ApplyBindings()
        {
            foreach (var kv in _bindings.ToList()) kv.Value.Apply();
        }

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        internal abstract void Attach(BindableObject target, BindableProperty property);
        internal abstract void Detach();
        internal abstract void Apply();
        internal BindingMode GetMode(BindableProperty p) => Mode == BindingMode.Default ? p.DefaultBindingMode : Mode;
    }

    /// <summary>A binding to a dotted property path of the target's BindingContext (or Source); follows INotifyPropertyChanged along the path.</summary>
    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public string Path { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        BindableObject _target;
        BindableProperty _property;
        readonly List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        internal override void Attach(BindableObject target, BindableProperty property)
        {
            _target = target; _property = property;
            Apply();
        }

        internal override void Detach()
        {
            Unwatch();
            _target = null;
        }

        void Unwatch()
        {
            foreach (var n in _watched) n.PropertyChanged -= OnSourceChanged;
            _watched.Clear();
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e) => Apply();

        /// <summary>
        /// Indexer steps such as Items[0] are not supported here: such a part finds no property, so
        /// the target gets its default; Xamarin.Forms resolves indexers in paths.
        /// </summary>
        string[] Parts => string.IsNullOrEmpty(Path) || Path == SelfPath ? new string[0] : Path.Split('.').Select(p => p.Trim()).ToArray();

        object Root => Source ?? _target?.BindingContext;

        static PropertyInfo Prop(object o, string name)
            => o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);

        internal override void Apply()
        {
            if (_target == null) return;
            Unwatch();
            var mode = GetMode(_property);
            object current = Root;
            if (current == null) return;
            bool ok = true;
            foreach (var part in Parts)
            {
                if (current == null) { ok = false; break; }
                if (current is INotifyPropertyChanged npc) { npc.PropertyChanged += OnSourceChanged; _watched.Add(npc); }
                var pi = Prop(current, part);
                if (pi == null) { ok = false; break; }
                current = pi.GetValue(current);
            }
            if (mode == BindingMode.OneWayToSource) return;
            object value;
            if (!ok) value = _property.DefaultValue;
            else
            {
                value = current;
                if (Converter != null) value = Converter.Convert(value, _property.ReturnType, ConverterParameter, CultureInfo.CurrentUICulture);
                if (StringFormat != null) value = string.Format(CultureInfo.CurrentUICulture, StringFormat, value);
            }
            try { _target.SetValueCore(_property, value, true); }
            catch (Exception) { _target.SetValueCore(_property, _property.DefaultValue, true); }
        }

        internal void WriteBack(BindableObject target, object value)
        {
            var parts = Parts;
            if (parts.Length == 0) return;
            object current = Root;
            for (int i = 0; i < parts.Length - 1 && current != null; i++)
                current = Prop(current, parts[i])?.GetValue(current);
            var pi = current == null ? null : Prop(current, parts[parts.Length - 1]);
            if (pi == null || !pi.CanWrite) return;
            if (Converter != null) value = Converter.ConvertBack(value, pi.PropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
            pi.SetValue(current, Internals.ValueConverter.Convert(value, pi.PropertyType));
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        /// <summary>
        /// A null execute is accepted here and fails only when the command runs; Xamarin.Forms
        /// throws ArgumentNullException in the constructor.
        /// </summary>
        public Command(Action execute) : this(o => execute()) { }
        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { }
        /// <summary>
        /// A null canExecute is accepted here and makes the command always executable;
        /// Xamarin.Forms throws ArgumentNullException.
        /// </summary>
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute; }

        /// <summary>
        /// Nothing raises CanExecuteChanged here; Xamarin.Forms' Command has ChangeCanExecute to
        /// raise it.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
    }

    public class TypeConverter
    {
        public virtual object ConvertFromInvariantString(string value) => value;
    }

    public sealed class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => Internals.ValueConverter.Convert(value, typeof(ImageSource));
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>The conversion that XAML attribute text and bound values go through before they reach a property.</summary>
    public static class ValueConverter
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static object Convert(object value, Type targetType)
        {
            if (targetType == null || targetType == typeof(object)) return value;
            var nullable = Nullable.GetUnderlyingType(targetType);
            if (value == null) return null;
            if (targetType.IsInstanceOfType(value)) return value;
            if (nullable != null) return Convert(value, nullable);
            if (value is string s)
            {
                var t = s.Trim();
                if (targetType == typeof(Color)) return Color.Parse(t);
                if (targetType == typeof(Thickness)) return Thickness.Parse(t);
                if (targetType == typeof(LayoutOptions)) return LayoutOptions.Parse(t);
                if (targetType == typeof(Keyboard)) return Keyboard.Parse(t);
                // Only http and https text becomes a URI source here; Xamarin.Forms treats any
                // absolute URI that is not a file URI that way.
                if (targetType == typeof(ImageSource)) return t.StartsWith("http://") || t.StartsWith("https://") ? ImageSource.FromUri(new Uri(t)) : ImageSource.FromFile(t);
                if (targetType == typeof(WebViewSource)) return (WebViewSource)t;
                if (targetType == typeof(double) && !char.IsDigit(t[0]) && Enum.TryParse(t, out NamedSize ns)) return Device.GetNamedSize(ns, typeof(Label));
                if (targetType == typeof(bool)) return bool.Parse(t);
                if (targetType.IsEnum) return Enum.Parse(targetType, t.Replace(" ", ""), true);
                if (targetType == typeof(Uri)) return new Uri(t, UriKind.RelativeOrAbsolute);
            }
            if (targetType == typeof(string)) return System.Convert.ToString(value, Inv);
            if (targetType.IsEnum && value is IConvertible) return Enum.ToObject(targetType, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType)) return System.Convert.ChangeType(value, targetType, Inv);
            var op = targetType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Concat(value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == targetType && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (op != null) return op.Invoke(null, new[] { value });
            throw new InvalidCastException($"Cannot convert {value} ({value.GetType().Name}) to {targetType.Name}");
        }
    }
}
