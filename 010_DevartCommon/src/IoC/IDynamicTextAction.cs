/*
 * Action variant that additionally exposes a Text value beside its Description.
 */
namespace Devart.IoC {
  public interface IDynamicTextAction: IAction {
    string Text { get; }
  }
}
