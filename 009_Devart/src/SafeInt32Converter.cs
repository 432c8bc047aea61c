/*
 * Parses Int32 like Int32Converter, but returns 0 instead of throwing when conversion fails.
 */
using System.ComponentModel;

sealed class SafeInt32Converter : Int32Converter {
	public SafeInt32Converter() {
	}

	public override object ConvertFrom(ITypeDescriptorContext ctx, System.Globalization.CultureInfo cult, object data) {
		try {
			return base.ConvertFrom(ctx, cult, data);
		}
		catch {
			return 0;
		}
	}
}
