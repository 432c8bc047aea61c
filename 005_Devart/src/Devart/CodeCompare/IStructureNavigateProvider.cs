using System;

namespace Devart.CodeCompare
{
  /// <summary>
  /// A comparison view that has a Difference Explorer; the host's tool window shows it and follows
  /// its creation and closing.
  /// </summary>
  public interface IStructureNavigateProvider
  {
    IStructureNavigator GetStructureNavigator();

    event EventHandler StructureNavigatorCreated;

    event EventHandler StructureNavigatorClosed;
  }
}
