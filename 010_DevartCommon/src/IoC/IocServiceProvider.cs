using System;

namespace Devart.IoC {
  /// <summary>
  /// The container as an IServiceProvider, with the service-container style AddService/RemoveService.
  /// </summary>
  public class IocServiceProvider : IocContainer, IServiceProvider {
    private readonly IServiceProvider outerProvider;

    public IocServiceProvider() : this(null) {
    }

    /// <summary>
    /// A parent that is no IocServiceProvider (the host's provider) is only asked by GetService.
    /// </summary>
    public IocServiceProvider(IServiceProvider parent) : base(parent as IocContainer) {
      if (!(parent is IocContainer))
        outerProvider = parent;
    }

    public void AddService(Type serviceType, object serviceInstance) {
      Add(serviceType, serviceInstance);
    }

    public void RemoveService(Type serviceType) {
      Remove(serviceType);
    }

    /// <summary>
    /// With promote, the parent providers drop the service too.
    /// </summary>
    public void RemoveService(Type serviceType, bool promote) {
      Remove(serviceType);
      if (promote && Parent is IocServiceProvider)
        ((IocServiceProvider)Parent).RemoveService(serviceType, true);
    }

    public object GetService(Type serviceType) {
      if (CanResolve(serviceType))
        return Resolve(serviceType);
      return outerProvider != null ? outerProvider.GetService(serviceType) : null;
    }
  }
}
