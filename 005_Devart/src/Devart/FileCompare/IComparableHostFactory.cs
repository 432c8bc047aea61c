using System;
using System.Windows.Forms;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// This instance creates appropriate host for compare.
	/// </summary>
	public interface IComparableHostFactory
	{
		/// <summary>
		/// Creates new host control.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="compareUnit">Compare unit.</param>
		/// <returns>Host.</returns>
		IComparableHost CreateHost(IServiceProvider serviceProvider, FileCompareUnit compareUnit);
	}
}
