// Small working replacement for the Ninject dependency injection container (not served): modules that bind
// interfaces to classes, a kernel that creates bound (or concrete) types through their constructors, and
// property injection of the [Inject] properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Modules;

namespace Ninject
{
    /// <summary>Marks a property that the kernel fills when it creates or injects an object.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
    }

    public interface IKernel
    {
        T Get<T>();
        object Get(Type service);
        void Inject(object instance);
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Type> m_Bindings = new Dictionary<Type, Type>();

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach (INinjectModule module in modules)
            {
                module.OnLoad(this);
            }
        }

        internal void AddBinding(Type service, Type implementation)
        {
            m_Bindings[service] = implementation;
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        /// <summary>A new object of the type bound to <paramref name="service"/> (or of the service itself when it is a class), injected.</summary>
        public object Get(Type service)
        {
            Type implementation;
            if (!m_Bindings.TryGetValue(service, out implementation))
            {
                if (service.IsInterface || service.IsAbstract)
                {
                    throw new InvalidOperationException("No binding for " + service.FullName);
                }
                implementation = service;
            }
            ConstructorInfo constructor = implementation.GetConstructors()
                .OrderByDescending(c => c.IsDefined(typeof(InjectAttribute), false))
                .ThenByDescending(c => c.GetParameters().Length)
                .First(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            object instance = constructor.Invoke(constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray());
            Inject(instance);
            return instance;
        }

        /// <summary>Fills the [Inject] properties of an object made elsewhere.</summary>
        public void Inject(object instance)
        {
            foreach (PropertyInfo property in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanWrite && property.IsDefined(typeof(InjectAttribute), true))
                {
                    property.SetValue(instance, Get(property.PropertyType), null);
                }
            }
        }

        private bool CanResolve(Type type)
        {
            return m_Bindings.ContainsKey(type) || (type.IsClass && !type.IsAbstract && type != typeof(string));
        }
    }
}

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(IKernel kernel);
    }

    /// <summary>A set of bindings, declared in Load.</summary>
    public abstract class NinjectModule : INinjectModule
    {
        private StandardKernel m_Kernel;

        public IKernel Kernel
        {
            get { return m_Kernel; }
        }

        public abstract void Load();

        public void OnLoad(IKernel kernel)
        {
            m_Kernel = (StandardKernel)kernel;
            Load();
        }

        protected BindingBuilder<T> Bind<T>()
        {
            return new BindingBuilder<T>(m_Kernel);
        }
    }

    public class BindingBuilder<T>
    {
        private readonly StandardKernel m_Kernel;

        internal BindingBuilder(StandardKernel kernel)
        {
            m_Kernel = kernel;
        }

        public void To<TImplementation>() where TImplementation : T
        {
            m_Kernel.AddBinding(typeof(T), typeof(TImplementation));
        }
    }
}
