/*
 * Lists the two lifetimes a container registration can have: Singletone or Transient.
 */
namespace Devart.IoC {
  public enum IocLifestyle {
    Singletone,
    Transient
  }
}
