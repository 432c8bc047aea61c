using System;
using System.Runtime.InteropServices;

namespace Devart.IoC {
  /// <summary>
  /// The container as an IServiceProvider, with the service-container style AddService/RemoveService.
  /// A shell module serves it under this GUID (the GUID the standalone program's lookup gives in
  /// this build).
  /// </summary>
  [Guid("44715e38-0000-0000-0000-000000000000")]
  public class IocServiceProvider : IocContainer, IServiceProvider {
    private IServiceProvider outerProvider;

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

    /// <summary>
    /// Sets the host's provider, asked by GetService for what the container doesn't hold.
    /// </summary>
    public void SetParent(IServiceProvider parent) {
      outerProvider = parent;
    }

    /// <summary>
    /// With promote, a host provider that is a service container (a Visual Studio package) serves
    /// the instance too, to those who ask the host for it.
    /// </summary>
    public void AddService(Type serviceType, object serviceInstance, bool promote) {
      Add(serviceType, serviceInstance);
      var container = outerProvider as System.ComponentModel.Design.IServiceContainer;
      if (promote && container != null)
        container.AddService(serviceType, serviceInstance, false);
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
