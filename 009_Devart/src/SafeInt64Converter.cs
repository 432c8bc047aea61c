/*
 * Int64 converter that returns 0 instead of throwing whenever the base conversion fails, e.g. for
 * "abc" or an out-of-range number.
 */
using System;
using System.ComponentModel;
using System.Globalization;

internal sealed class SafeInt64Converter : System.ComponentModel.Int64Converter
{
  public SafeInt64Converter()
    : base()
  {
  }

  public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
  {
    try
    {
      return base.ConvertFrom(context, culture, value);
    }
    catch
    {
      return 0L;
    }
  }
}
