/*
 * Custom formatter that renders numbers as sizes scaled by powers of 1024 when the format string
 * starts with "FS". Any other format, a string argument, or a value that cannot convert to decimal
 * falls back to the argument's own formatting. GetFormat returns this instance only when asked for
 * ICustomFormatter, so string.Format with this provider sends each placeholder through Format.
 */
using System;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Formats file sizes as KB, MB, GB or TB.
	/// </summary>
	/// <remarks>
	/// Format pattern must begin with "FS".
	/// </remarks>
	public sealed class FileSizeFormatProvider : ICustomFormatter, IFormatProvider
	{
		private static readonly decimal K = 1024m;
		private static readonly decimal M = 1024m * 1024m;
		private static readonly decimal G = 1024m * 1024m * 1024m;
		private static readonly decimal T = 1024m * 1024m * 1024m * 1024m;

		#region IFormatProvider Members

		object IFormatProvider.GetFormat(Type serviceType)
		{
			if (serviceType == typeof(ICustomFormatter))
			{
				return this;
			}
			else
			{
				return null;
			}
		}

		#endregion

		#region ICustomFormatter Members
		
		string ICustomFormatter.Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (format == null || !format.StartsWith("FS"))
			{
				return DefaultFormat(format, arg, formatProvider);
			}

            // Strings are excluded because Convert.ToDecimal would otherwise parse numeric text as
            // a size.
            if (arg is string)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            decimal size;
            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return DefaultFormat(format, arg, formatProvider);
            }
            
            string suffix = string.Empty;
            string numberFormat = "N";
            // Thresholds use strict greater-than, so exactly 1024 stays "1024 bytes", while 1536
            // becomes 1.5 KB, shown as "1.50 KB" under the default two-decimal "N" format.
            if (size > T)
            {
                size /= T;
                suffix = " TB";
            }
            else if (size > G)
            {
                size /= G;
                suffix = " GB";
            }
            else if (size > M)
            {
                size /= M;
                suffix = " MB";
            }
            else if (size > K)
            {
                size /= K;
                suffix = " KB";
            }
            else
            {
                suffix = " bytes";
                // Unscaled byte counts are whole numbers, so they are written with no decimal
                // places.
                numberFormat = "0";
            }
            
            // No provider is passed here, so digit grouping and the decimal separator follow the
            // current culture.
            string r = string.Format("{0:" + numberFormat + "}{1}", size, suffix);
			return r;
		}

		/// <summary>
		/// Reuses the original format string and provider through IFormattable; other types fall
		/// back to plain ToString.
		/// </summary>
		private static string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
		{
			IFormattable formattableArg = arg as IFormattable;
			if (formattableArg != null)
			{
				return formattableArg.ToString(format, formatProvider);
			}

			return arg.ToString();
		}

		#endregion
	}
}
