namespace Devart.FolderCompare
{
  /// <summary>
  /// Values map to button images for disabled, normal and pressed states.
  /// </summary>
  internal enum MergeButtonState
  {
    /// <summary>
    /// An image is displayed when the item can't be of any use now.
    /// </summary>
    Disabled = 0,

    /// <summary>
    /// An image is displayed when the item can be of use.
    /// </summary>
    Normal = 1,

    /// <summary>
    /// An image is displayed when the item can be of use and after it has been clicked.
    /// </summary>
    Pressed = 2,
  }
}
