namespace Devart.FileCompare
{
  /// <summary>
  /// The root of a file's structure tree, named after the file.
  /// </summary>
  public class RootDescription : ElementDescriptionBase
  {
    public RootDescription(string fileName)
      : base(fileName)
    {
    }

    public override ElementType Type
    {
      get { return ElementType.Root; }
    }
  }
}
