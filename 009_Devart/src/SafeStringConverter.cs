/*
 * A string converter that returns an empty string instead of throwing when the base conversion
 * fails.
 */
using System.ComponentModel;
using System.Globalization;

internal sealed class SafeStringConverter : StringConverter
{
	public SafeStringConverter()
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
			return string.Empty;
		}
	}
}
