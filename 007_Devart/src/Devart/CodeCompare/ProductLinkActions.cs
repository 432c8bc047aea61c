using System.Diagnostics;
using Devart.IoC;
using Devart.Shell;

namespace Devart.CodeCompare
{
  /// <summary>
  /// Writes to the product's support address with the mail program.
  /// </summary>
  public class FeedbackAction : IAction
  {
    public bool Enabled => !string.IsNullOrEmpty(GlobalServices.ProductInfo.GetString(ProductInfoString.SupportEmail));

    public string Description => GlobalServices.ProductInfo.GetString(ProductInfoString.SupportEmailTitle);

    public bool Execute(params object[] args)
    {
      if (!Enabled)
        return false;
      Process.Start("mailto:" + GlobalServices.ProductInfo.GetString(ProductInfoString.SupportEmail));
      return true;
    }
  }

  /// <summary>
  /// Opens the page for moving up to the professional edition.
  /// </summary>
  public class GoProAction : IAction
  {
    public bool Enabled => !string.IsNullOrEmpty(GlobalServices.ProductInfo.GetString(ProductInfoString.UpgradeLink));

    public string Description => GlobalServices.ProductInfo.GetString(ProductInfoString.UpgradeLink);

    public bool Execute(params object[] args)
    {
      if (!Enabled)
        return false;
      Process.Start(GlobalServices.ProductInfo.GetString(ProductInfoString.UpgradeLink));
      return true;
    }
  }
}
