/*
 * Adjusts the per-symbol memory estimate by editor settings. With advanced features off, or with a
 * file larger than the advanced-features limit, the estimate is a flat 10; otherwise, or when the
 * option group is missing, the base estimate applies.
 */
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.IoC;
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class StudioMemoryTrackService: MemoryTrackService
	{
		public StudioMemoryTrackService(IocServiceProvider serviceProvider)
			: base(serviceProvider)
		{ }

		protected override long GetOneSymbolMemoryNeeds(long fileSize)
		{
			FileCompareOptionGroup applicationOptions = ServiceManager.Options.GetOptionGroup(ResourceStrings.LoadString(1148282135)) as FileCompareOptionGroup;
			if (applicationOptions != null)
			{
				bool useAdvancedEditorFeatures = (bool)applicationOptions.GetValue(ResourceStrings.LoadString(1148281758));
				if (useAdvancedEditorFeatures)
				{
					int advancedEditorSizeMaxSize = ParseFileSizeLimit(applicationOptions, ResourceStrings.LoadString(1148281767));
					// For example, a 1048576 limit and a 2097152-byte file give 10, and a
					// 524288-byte file falls through to the base estimate.
					if (fileSize > advancedEditorSizeMaxSize) 
						return 10;
				}
				else
					return 10;
			}

			return base.GetOneSymbolMemoryNeeds(fileSize);
		}

		/// <summary>
		/// Falls back to the group's default when the stored value is not an int, and to 0 when
		/// neither parses.
		/// </summary>
		private int ParseFileSizeLimit(IOptionGroup optionGroup, string optionId)
		{
			int result;
			if (int.TryParse(optionGroup.GetValue(optionId).ToString(), out result))
				return result;
			int.TryParse(optionGroup.GetDefaultValue(optionId).ToString(), out result);
			return result;
		}
	}
}
