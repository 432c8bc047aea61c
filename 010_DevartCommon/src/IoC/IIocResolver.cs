/*
 * Strategy that produces the object for one registration within an IocContainer.
 */
namespace Devart.IoC {
  public interface IIocResolver {
    object Resolve(IocContainer container, IocRegistration registration);
  }
}
