/*
 * Converts the product icon and logo of a shared IProductInfo into WPF image sources.
 * SetProductInfo must be called first; either getter throws ArgumentNullException while it is
 * unset. Each conversion copies the image into a temporary Bitmap, takes a GDI bitmap handle,
 * builds a BitmapSource from it and disposes the Bitmap afterwards; a Win32Exception while
 * building yields null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Devart.Common;
using Devart.Shell;

internal static class ProductImageHelper
{
  private static IProductInfo productInfo;

  public static ImageSource GetProductIcon()
  {
    if (productInfo == null)
    {
      throw new ArgumentNullException("productInfo");
    }
    return productInfo.Icon.ToBitmapSource();
  }

  public static ImageSource GetProductImage()
  {
    if (productInfo == null)
    {
      throw new ArgumentNullException("productInfo");
    }
    return productInfo.GetImage(ProductImage.ProductLogo).ToBitmapSource();
  }

  public static void SetProductInfo(IProductInfo productInfo)
  {
    ProductImageHelper.productInfo = productInfo;
  }

  private static BitmapSource ToBitmapSource(this Icon icon)
  {
    BitmapSource imageSource;

    Bitmap bitmap = icon.ToBitmap();
    imageSource = bitmap.ToBitmapSource();

    bitmap.Dispose();
    bitmap = null;
    return imageSource;
  }

  private static BitmapSource ToBitmapSource(this Image image)
  {
    BitmapSource imageSource;

    Bitmap bitmap = new Bitmap(image);
    imageSource = bitmap.ToBitmapSource();

    bitmap.Dispose();
    bitmap = null;
    return imageSource;
  }

  private static BitmapSource ToBitmapSource(this Bitmap bitmap)
  {
    BitmapSource source = null;
    IntPtr hBitmap = bitmap.GetHbitmap();

    try
    {
      source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
        IntPtr.Zero,
        System.Windows.Int32Rect.Empty,
        BitmapSizeOptions.FromEmptyOptions());
    }
    catch (Win32Exception)
    {
      source = null;
    }
    finally
    {
      // Runs even when creation fails, so the handle from GetHbitmap is always released.
      UnsafeNativeMethods.DeleteObject(hBitmap);
    }

    return source;
  }
}
