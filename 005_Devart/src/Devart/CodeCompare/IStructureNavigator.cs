using System;
using System.Windows.Forms;

namespace Devart.CodeCompare
{
  /// <summary>
  /// The Difference Explorer of a comparison, shown by its host in a tool window; Suppressed is set
  /// by a host while another comparison's explorer is shown.
  /// </summary>
  public interface IStructureNavigator : IDisposable
  {
    Control Control { get; }

    bool Suppressed { get; set; }
  }
}
