namespace Devart.IoC {
  /// <summary>
  /// Marks an action whose shortcut is left to the editor while the action is disabled.
  /// </summary>
  public interface IOverrideEditorShortcutAction {
  }
}
