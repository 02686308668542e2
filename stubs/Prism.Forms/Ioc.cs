// Stand-in for Prism.Ioc: type registration and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom;

        IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page;
    }

    public class Container : IContainerRegistry
    {
        readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
        readonly Dictionary<string, Type> pages = new Dictionary<string, Type>();

        public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom
        {
            types[typeof(TFrom)] = typeof(TTo);
            return this;
        }

        public IContainerRegistry RegisterForNavigation<TView>(string name = null) where TView : Page
        {
            pages[name ?? typeof(TView).Name] = typeof(TView);
            return this;
        }

        public Page ResolvePage(string name)
        {
            if (!pages.TryGetValue(name, out var type))
                throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            // The page is built through its parameterless constructor, with no container
            // injection, where Prism resolves pages through its container.
            return (Page)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Builds the type through its widest constructor; a parameter that one of the given
        /// instances fits takes that instance.
        /// </summary>
        public object Resolve(Type type, params object[] instances)
        {
            var given = instances.FirstOrDefault(type.IsInstanceOfType);
            if (given != null)
                return given;
            if (types.TryGetValue(type, out var implementation))
                type = implementation;
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidOperationException($"Nothing is registered for {type.FullName}.");
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType, instances)).ToArray());
        }
    }
}
