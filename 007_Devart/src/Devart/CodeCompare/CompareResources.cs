using System;
using System.Drawing;
using System.Reflection;
using Devart.Common;
using Devart.Shell;

namespace Devart.CodeCompare
{
  /// <summary>
  /// The product info of the compare product over the shell's product info base: its name, the
  /// build type its assembly is marked with, and its images.
  /// </summary>
  public abstract class CompareResources : ProductInfoBase
  {
    private const string InfoImageResource = "Devart.CodeCompare.Resources.Dbl.Info.gif";

    /// <summary>
    /// The product name; compact, it has no spaces, as in paths and addresses.
    /// </summary>
    public static string ProductName(bool compact)
    {
      return compact ? "CodeCompare" : "Code Compare";
    }

    /// <summary>
    /// As the product assembly's AssemblyBuildTypeAttribute says; a release without one.
    /// </summary>
    public override BuildType BuildType
    {
      get
      {
        AssemblyBuildTypeAttribute attribute = (AssemblyBuildTypeAttribute)Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyBuildTypeAttribute));
        return attribute != null ? attribute.BuildType : BuildType.Release;
      }
    }

    public override string GetString(ProductInfoString id)
    {
      if (id == ProductInfoString.ProductName)
        return ProductName(false);
      return base.GetString(id);
    }

    /// <summary>
    /// The info image is the one the About box shows; the logo is the program's icon.
    /// </summary>
    public override Image GetImage(ProductImage id)
    {
      if (id == ProductImage.ProductInfo)
        return Image.FromStream(typeof(CompareResources).Assembly.GetManifestResourceStream(InfoImageResource));
      return Icon.ToBitmap();
    }
  }
}
