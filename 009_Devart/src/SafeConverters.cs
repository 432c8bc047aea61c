/*
 * Converters that return a fixed fallback instead of throwing when base conversion fails.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

internal sealed class SafeBooleanConverter : BooleanConverter
{
    public SafeBooleanConverter()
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
            // Any exception, including unparsable text, yields false.
            return false;
        }
    }
}

internal sealed class SafeColorConverter : ColorConverter
{
    public SafeColorConverter()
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
            // Any exception yields Color.Black.
            return Color.Black;
        }
    }
}
