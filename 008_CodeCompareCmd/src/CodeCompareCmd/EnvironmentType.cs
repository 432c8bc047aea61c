/*
 * Lists the environment choices, with Auto as the enum's zero default value.
 */
using Devart.Common;
using Devart.CodeCompare;
namespace CodeCompareCmd
{
	internal enum EnvironmentType
	{
		Auto,
		VisualStudio,
		Standalone,
		Default
	}
}
