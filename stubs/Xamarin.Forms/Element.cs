// Stand-in for Xamarin.Forms (no registry here serves it): the element tree, name scopes and data templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A node of the tree. Containers add their children through AddLogicalChild, which ends in OnChildAdded (sets Parent, fires OnParentSet).</summary>
    public abstract class Element : BindableObject
    {
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create("ClassId", typeof(string), typeof(Element));
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create("AutomationId", typeof(string), typeof(Element));

        Element _parent;
        readonly List<Element> _children = new List<Element>();

        public IReadOnlyList<Element> LogicalChildren => _children;
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string StyleId { get; set; }
        /// <summary>The x:Name table of the XAML (or code) this element is the root of.</summary>
        public Internals.NameScope NameScope { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                if (value != null) SetInheritedBindingContext(this, value.BindingContext);
                OnParentChangedInternal();
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        internal virtual void OnParentChangedInternal() { }

        protected virtual void OnParentSet() { }

        /// <summary>
        /// Here this only sets Parent; in Xamarin.Forms it also raises the ChildAdded and
        /// DescendantAdded events, which this Element does not have.
        /// </summary>
        protected virtual void OnChildAdded(Element child)
        {
            child.Parent = this;
        }

        protected virtual void OnChildRemoved(Element child)
        {
            child.Parent = null;
        }

        internal void AddLogicalChild(Element child, int index = -1)
        {
            if (child == null) return;
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            OnChildAdded(child);
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !_children.Remove(child)) return;
            OnChildRemoved(child);
        }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in _children.ToArray()) SetInheritedBindingContext(child, BindingContext);
            base.OnBindingContextChanged();
        }

        /// <summary>Looks the name up in the nearest name scope: this element's, else its ancestors'.</summary>
        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out var v) ? v : null;
            return null;
        }

    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    /// <summary>Children list of a container: every change goes through the owner's logical children.</summary>
    public class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element _owner;
        internal ElementCollection(Element owner) { _owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.AddLogicalChild(item, index);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _owner.RemoveLogicalChild(item);
        }

        protected override void SetItem(int index, T item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            var items = new List<T>(this);
            base.ClearItems();
            foreach (var item in items) _owner.RemoveLogicalChild(item);
        }
    }

    public class DataTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate; }
        public DataTemplate(Type type) { LoadTemplate = () => Activator.CreateInstance(type); }

        public Func<object> LoadTemplate { get; set; }

        public object CreateContent() => LoadTemplate?.Invoke();
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    /// <summary>The x:Name table: a dictionary from name to element.</summary>
    public class NameScope : INameScope, IDictionary<string, object>
    {
        readonly Dictionary<string, object> _names;

        public NameScope() : this(new Dictionary<string, object>()) { }
        NameScope(Dictionary<string, object> names) { _names = names; }

        public static implicit operator NameScope(Dictionary<string, object> names) => names == null ? null : new NameScope(names);

        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            // Here the scope is stored only on an Element, and other objects are ignored; an
            // INameScope that is not a NameScope throws InvalidCastException. Xamarin.Forms stores
            // the scope as an attached property on any BindableObject.
            if (bindable is Element e) e.NameScope = (NameScope)value;
        }

        public static INameScope GetNameScope(BindableObject bindable) => (bindable as Element)?.NameScope;

        object INameScope.FindByName(string name) => _names.TryGetValue(name, out var v) ? v : null;
        void INameScope.RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
        }
        void INameScope.UnregisterName(string name) => _names.Remove(name);

        public object this[string key] { get => _names[key]; set => _names[key] = value; }
        public ICollection<string> Keys => _names.Keys;
        public ICollection<object> Values => _names.Values;
        public int Count => _names.Count;
        public bool IsReadOnly => false;
        public void Add(string key, object value) => _names.Add(key, value);
        public void Add(KeyValuePair<string, object> item) => _names.Add(item.Key, item.Value);
        public void Clear() => _names.Clear();
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_names).Contains(item);
        public bool ContainsKey(string key) => _names.ContainsKey(key);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_names).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _names.GetEnumerator();
        public bool Remove(string key) => _names.Remove(key);
        public bool Remove(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_names).Remove(item);
        public bool TryGetValue(string key, out object value) => _names.TryGetValue(key, out value);
        IEnumerator IEnumerable.GetEnumerator() => _names.GetEnumerator();
    }
}
