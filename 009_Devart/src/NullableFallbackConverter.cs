/*
 * Converts values to a nullable T, returning null instead of throwing when the underlying
 * NullableConverter cannot convert the input.
 */
using System.ComponentModel;
using System.Globalization;

internal sealed class NullableFallbackConverter<T> : NullableConverter where T : struct
{
	public NullableFallbackConverter()
		: base(typeof(T?))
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
			return default(T?);
		}
	}
}
