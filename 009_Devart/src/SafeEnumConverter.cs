/*
 * An enum converter that falls back instead of failing whenever the enum has values: a single
 * lowercase letter is taken as an index, where "a" gives the first value and "c" the third, and
 * any other input gives the first value.
 */
using System;
using System.ComponentModel;

internal sealed class SafeEnumConverter : EnumConverter
{
  public SafeEnumConverter(Type type) : base(type) { }

  public override object ConvertFrom(
      ITypeDescriptorContext context,
      System.Globalization.CultureInfo culture,
      object value)
  {
    try {
      return base.ConvertFrom(context, culture, value);
    } catch (Exception ex) {
      // With no values to fall back on, the original exception is thrown again.
      Array items = Enum.GetValues(this.EnumType);
      if (items == null || items.Length == 0)
        throw ex;
      string strValue = (value as string);
      if ((strValue != null) && (strValue.Length == 1) && strValue[0] >= 'a' && strValue[0] <= 'z') {
        int index = strValue[0] - 'a';
        if (index < items.Length) {
          return items.GetValue(index);
        }
      }
      // Reached for non-string input, longer strings, other characters and letters past the end,
      // such as "z" for an enum with 3 values.
      return items.GetValue(0);
    }
  }
}
