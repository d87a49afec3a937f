// Stand-in for Xamarin.Forms (no registry here serves it): DependencyService and [assembly: Dependency].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    /// <summary>Implementations registered with Register or named by [assembly: Dependency(typeof(X))] in a loaded assembly.</summary>
    public static class DependencyService
    {
        static readonly List<Type> Implementors = new List<Type>();
        static readonly Dictionary<Type, Type> Mapped = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Globals = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

        public static void Register<T>() where T : class
        {
            lock (Implementors) Implementors.Add(typeof(T));
        }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Implementors) Mapped[typeof(T)] = typeof(TImpl);
        }

        static void Scan()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!Scanned.Add(assembly)) continue;
                try { Implementors.AddRange(assembly.GetCustomAttributes<DependencyAttribute>().Select(a => a.Implementor)); }
                catch (Exception) { }
            }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (Implementors)
            {
                // This stub scans for assemblies loaded since the last lookup on every Get,
                // whereas Xamarin.Forms reads the assembly list once, on its first lookup.
                Scan();
                if (!Mapped.TryGetValue(typeof(T), out var type)) type = Implementors.LastOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (type == null) return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(type);
                if (!Globals.TryGetValue(type, out var instance)) Globals[type] = instance = Activator.CreateInstance(type);
                return (T)instance;
            }
        }
    }
}
