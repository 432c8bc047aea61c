/*
 * Contract for a command object that reports availability and a description, and runs with
 * arguments.
 */
namespace Devart.IoC {
  public interface IAction {
    bool Enabled { get; }
    string Description { get; }
    bool Execute(params object[] args);
  }
}
