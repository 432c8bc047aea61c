/*
 * Action variant that additionally exposes a Visible flag.
 */
namespace Devart.IoC {
  public interface IVisibleAction: IAction {
    bool Visible { get; }
  }
}
