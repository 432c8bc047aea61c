using System;

namespace Devart.IoC {
  /// <summary>
  /// One entry of an IocContainer: a ready instance, or the type its resolver builds once.
  /// </summary>
  public class IocRegistration {
    public readonly Type ImplementationType;
    public readonly IIocResolver Resolver;
    public object Instance;

    public IocRegistration(Type implementationType, IIocResolver resolver, object instance) {
      ImplementationType = implementationType;
      Resolver = resolver;
      Instance = instance;
    }
  }
}
