// Stand-in for the shell framework's product info base (Devart.Shell), written from the calls the
// product descriptor (007 AppEnvironment over CompareResources) makes on it. It keeps what the
// descriptor sets and carries the licensing, which is the maker's: this stand-in has no licence
// store and always answers unlicensed (status 0), whatever key, setting or date there is.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Shell
{
  public abstract class ProductInfoBase : IProductInfo, ILaysenseInfo
  {
    private readonly Dictionary<ProductInfoString, string> strings = new Dictionary<ProductInfoString, string>();
    private Guid productId;
    private Guid editionId;
    private string versionCode;
    private string instanceDescription;
    private string buildText;
    private string configFolder;
    private string registryPath;
    private string updateVersionUrl;
    private string historyUrl;
    private string registrationUrl;
    private string helpUrl;
    private string keyboardSchemeUrl;
    private string productCode;
    private Icon icon;

    /// <summary>
    /// The version of the assembly that defines the concrete product type.
    /// </summary>
    public virtual Version Version
    {
      get { return GetType().Assembly.GetName().Version; }
    }

    public virtual BuildType BuildType
    {
      get { return BuildType.Release; }
    }

    /// <summary>
    /// The icon of the program that runs, as the shell shows it.
    /// </summary>
    public virtual Icon Icon
    {
      get
      {
        if (icon == null)
        {
          Assembly entry = Assembly.GetEntryAssembly();
          icon = entry != null ? Icon.ExtractAssociatedIcon(entry.Location) : SystemIcons.Application;
        }
        return icon;
      }
    }

    /// <summary>
    /// The licence text put after the product name in titles: the licensed edition, so empty while
    /// unlicensed.
    /// </summary>
    public string ProductInfo
    {
      get { return LaysenseStatus != 0 ? GetString(ProductInfoString.Edition) : string.Empty; }
    }

    public virtual string GetString(ProductInfoString id)
    {
      string value;
      strings.TryGetValue(id, out value);
      return value;
    }

    public abstract Image GetImage(ProductImage id);

    #region Licence

    /// <summary>
    /// No licence can be found by this stand-in: the status is always 0.
    /// </summary>
    public int LaysenseStatus
    {
      get { return 0; }
    }

    /// <summary>
    /// Validates the licence and reports the result; with no licence the user is told so.
    /// </summary>
    public void ValidateLaysense(int flags)
    {
      if (LaysenseStatus == 0)
        MessageBox.Show(GetString(ProductInfoString.Title) + " is not licensed; this feature is not available.",
          GetString(ProductInfoString.Title), MessageBoxButtons.OK, MessageBoxIcon.Information);
    }

    #endregion

    /// <summary>
    /// The folder name of the product's settings (user data folder and registry key).
    /// </summary>
    public string ConfigFolder
    {
      get { return configFolder; }
    }

    #region Descriptor

    protected void RegisterProduct(Guid productId, Guid editionId, string versionCode)
    {
      this.productId = productId;
      this.editionId = editionId;
      this.versionCode = versionCode;
    }

    /// <summary>
    /// The year the product assembly was built, from its file time.
    /// </summary>
    protected int GetBuildYear()
    {
      return File.GetLastWriteTime(GetType().Assembly.Location).Year;
    }

    protected void SetApplicationTitle(string title)
    {
      strings[ProductInfoString.Title] = title;
    }

    /// <summary>
    /// The link shown with the licence rows of the About box.
    /// </summary>
    protected void SetAdditionalInfo(string link)
    {
      strings[ProductInfoString.UpgradeLink] = link;
    }

    protected void SetInstanceDescription(string description)
    {
      instanceDescription = description;
    }

    protected void SetBuildText(string text)
    {
      buildText = text;
    }

    protected void SetConfigFolder(string folder)
    {
      configFolder = folder;
    }

    protected void SetRegistryPath(string path)
    {
      registryPath = path;
    }

    protected void SetUpdateVersionUrl(string url)
    {
      updateVersionUrl = url;
    }

    protected void SetHistoryUrl(string url)
    {
      historyUrl = url;
    }

    protected void SetRegistrationUrl(string url)
    {
      registrationUrl = url;
    }

    protected void SetHelpUrl(string url)
    {
      helpUrl = url;
    }

    protected void SetKeyboardSchemeUrl(string url)
    {
      keyboardSchemeUrl = url;
    }

    protected void SetProductCode(string code)
    {
      productCode = code;
    }

    #endregion
  }
}
