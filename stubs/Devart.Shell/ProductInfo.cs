// Stand-in for the shell framework's product description (Devart.Shell), written from its callers:
// the product info a host registers (strings, images, icon, version, build type) and the licence
// status read through ILaysenseInfo ("Laysense" is the code's word for licence).
using System;
using System.Drawing;
using Devart.Common;

namespace Devart.Shell
{
  /// <summary>
  /// ProductInfoDialog names two members by number: 0 is the product name, 15 the product page.
  /// </summary>
  public enum ProductInfoString
  {
    ProductName = 0,
    Title,
    Edition,
    EditionName,
    ForumAddress,
    ProductPageTitle,
    SupportEmailTitle,
    SupportEmail,
    Copyright,
    UpgradeLink,
    ProductPage = 15
  }

  /// <summary>
  /// ProductInfoDialog takes value 0 as the logo.
  /// </summary>
  public enum ProductImage
  {
    ProductLogo = 0,
    ProductInfo
  }

  public interface IProductInfo
  {
    Version Version { get; }

    BuildType BuildType { get; }

    Icon Icon { get; }

    string GetString(ProductInfoString id);

    Image GetImage(ProductImage id);
  }

  public interface ILaysenseInfo
  {
    /// <summary>
    /// The high 16 bits and the low 16 bits are read apart; zero means no licence.
    /// </summary>
    int LaysenseStatus { get; }

    void ValidateLaysense(int flags);
  }
}
