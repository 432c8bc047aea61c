using System;

namespace Devart.IoC {
  /// <summary>
  /// One entry of an IocContainer: the service type and either a ready instance or the type to build
  /// with its lifestyle.
  /// </summary>
  public class IocRegistration {
    public readonly Type ServiceType;
    public readonly Type ImplementationType;
    public readonly IocLifestyle Lifestyle;
    public readonly IIocResolver Resolver;
    public object Instance;

    public IocRegistration(Type serviceType, Type implementationType, IocLifestyle lifestyle, IIocResolver resolver, object instance) {
      ServiceType = serviceType;
      ImplementationType = implementationType;
      Lifestyle = lifestyle;
      Resolver = resolver;
      Instance = instance;
    }
  }
}
