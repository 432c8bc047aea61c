using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Devart.IoC {
  /// <summary>
  /// Maps service types to instances or to types built on first use; what a container does not hold
  /// is asked of its parent. Constructor parameters are resolved from the asking container, and a
  /// parameter of a container type gets that container.
  /// </summary>
  public class IocContainer : IDisposable {
    private readonly IocContainer parent;
    private readonly Dictionary<Type, IocRegistration> registrations = new Dictionary<Type, IocRegistration>();
    private readonly List<IDisposable> created = new List<IDisposable>();
    private static readonly IIocResolver constructorResolver = new ConstructorResolver();

    public IocContainer(IocContainer parent) {
      this.parent = parent;
    }

    protected IocContainer Parent {
      get { return parent; }
    }

    public void Add(Type serviceType, Type implementationType) {
      lock (registrations)
        registrations[serviceType] = new IocRegistration(implementationType, constructorResolver, null);
    }

    public void Add(Type serviceType, object instance) {
      lock (registrations)
        registrations[serviceType] = new IocRegistration(instance.GetType(), null, instance);
    }

    protected void Remove(Type serviceType) {
      lock (registrations)
        registrations.Remove(serviceType);
    }

    public bool CanResolve(Type serviceType) {
      IocContainer owner;
      return FindRegistration(serviceType, out owner) != null;
    }

    public T Resolve<T>() {
      return (T)Resolve(typeof(T));
    }

    public object Resolve(Type serviceType) {
      IocContainer owner;
      IocRegistration registration = FindRegistration(serviceType, out owner);
      if (registration == null)
        throw new InvalidOperationException("The service " + serviceType.FullName + " is not registered.");
      // A singleton is built by the container that holds its registration, so it never sees a
      // child's services.
      lock (registration) {
        if (registration.Instance == null)
          registration.Instance = registration.Resolver.Resolve(owner, registration);
        return registration.Instance;
      }
    }

    public T TryResolve<T>() {
      return CanResolve(typeof(T)) ? Resolve<T>() : default(T);
    }

    /// <summary>
    /// Builds a type through the public constructor with the most parameters that this container
    /// can all supply.
    /// </summary>
    internal object CreateInstance(Type type) {
      foreach (ConstructorInfo constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)) {
        ParameterInfo[] parameters = constructor.GetParameters();
        // A parameter that the built type itself could fill (a parent of its kind) is never resolved
        // from the container, which may hold that very registration.
        if (parameters.All(p => p.ParameterType.IsInstanceOfType(this) || (CanResolve(p.ParameterType) && !p.ParameterType.IsAssignableFrom(type)))) {
          object instance = constructor.Invoke(parameters.Select(p => p.ParameterType.IsInstanceOfType(this) ? this : Resolve(p.ParameterType)).ToArray());
          if (instance is IDisposable)
            lock (created)
              created.Add((IDisposable)instance);
          return instance;
        }
      }
      throw new InvalidOperationException("No constructor of " + type.FullName + " can be satisfied.");
    }

    private IocRegistration FindRegistration(Type serviceType, out IocContainer owner) {
      IocRegistration registration;
      owner = this;
      lock (registrations)
        if (registrations.TryGetValue(serviceType, out registration))
          return registration;
      return parent != null ? parent.FindRegistration(serviceType, out owner) : null;
    }

    /// <summary>
    /// Disposes what this container built; instances handed in stay with their owners.
    /// </summary>
    public virtual void Dispose() {
      IDisposable[] items;
      lock (created) {
        items = created.ToArray();
        created.Clear();
      }
      foreach (IDisposable item in items.Reverse())
        item.Dispose();
      lock (registrations)
        registrations.Clear();
    }

    private class ConstructorResolver : IIocResolver {
      public object Resolve(IocContainer container, IocRegistration registration) {
        return container.CreateInstance(registration.ImplementationType);
      }
    }
  }
}
