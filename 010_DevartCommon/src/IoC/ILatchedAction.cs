/*
 * Action variant that additionally reports a Latched state.
 */
namespace Devart.IoC {
  public interface ILatchedAction : IAction {
    bool Latched { get; }
  }
}
