// Stand-in for FreshMvvm's IoC container: registrations by interface, singletons or instances,
// and constructor injection for every type it is asked to build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FreshMvvm
{
    public interface IRegisterOptions
    {
        IRegisterOptions AsSingleton();
    }

    public interface IFreshIOC
    {
        IRegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType;

        IRegisterOptions Register<RegisterType>(RegisterType instance) where RegisterType : class;

        ResolveType Resolve<ResolveType>() where ResolveType : class;

        object Resolve(Type resolveType);
    }

    public static class FreshIOC
    {
        public static IFreshIOC Container { get; } = new FreshTinyIOCBuiltIn();
    }

    public class FreshTinyIOCBuiltIn : IFreshIOC
    {
        class Registration : IRegisterOptions
        {
            public Type Implementation;
            public object Instance;
            public bool Singleton;

            public IRegisterOptions AsSingleton() { Singleton = true; return this; }
        }

        readonly Dictionary<Type, Registration> registrations = new Dictionary<Type, Registration>();
        readonly object gate = new object();

        public IRegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            // Without AsSingleton every Resolve builds a new instance here, unlike the TinyIoC
            // container behind FreshMvvm, which makes a registration under an interface or
            // abstract type a singleton by default.
            var registration = new Registration { Implementation = typeof(RegisterImplementation) };
            lock (gate) registrations[typeof(RegisterType)] = registration;
            return registration;
        }

        public IRegisterOptions Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            var registration = new Registration { Instance = instance, Singleton = true };
            lock (gate) registrations[typeof(RegisterType)] = registration;
            return registration;
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class => (ResolveType)Resolve(typeof(ResolveType));

        public object Resolve(Type resolveType)
        {
            Registration registration;
            lock (gate) registrations.TryGetValue(resolveType, out registration);
            if (registration == null)
            {
                // A failed resolution here throws InvalidOperationException, where FreshMvvm's
                // TinyIoC container throws its own TinyIoCResolutionException.
                if (resolveType.IsInterface || resolveType.IsAbstract)
                    throw new InvalidOperationException("Nothing is registered for " + resolveType.FullName);
                return Construct(resolveType);
            }
            if (registration.Instance != null)
                return registration.Instance;
            var created = Construct(registration.Implementation);
            if (registration.Singleton)
            {
                lock (gate)
                {
                    if (registration.Instance == null)
                        registration.Instance = created;
                    return registration.Instance;
                }
            }
            return created;
        }

        bool CanResolve(Type type)
        {
            lock (gate)
                if (registrations.ContainsKey(type))
                    return true;
            return !type.IsInterface && !type.IsAbstract && !type.IsPrimitive && type != typeof(string);
        }

        object Construct(Type type)
        {
            // The constructor with the most parameters that can all be resolved is used.
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                ?? throw new InvalidOperationException("No constructor of " + type.FullName + " can be satisfied");
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
