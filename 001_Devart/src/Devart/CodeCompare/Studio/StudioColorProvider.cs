/*
 * Supplies the comparison view's colors and rebuilds them whenever the look of the shell changes.
 * The constructor subscribes to visual style changes, system theme changes and changes of one
 * options group, and each of these ends in UpdateColors. SetColors fills the color table: the
 * status bar background depends on the current visual style, and most other entries are system
 * colors or the document background. Dispose removes the two visual style handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Studio
{
	// Default color provider
	public class StudioColorProvider : ColorProvider, IDisposable
	{
		public StudioColorProvider()
		{
			ServiceManager.GetService<IVisualStyleService>().StyleChanged += new EventHandler(VisualStyleServiceStyleChanged);
			ServiceManager.GetService<IVisualStyleService>().SystemThemeChanged += new EventHandler(VisualStyleServiceSystemThemeChanged);
			ServiceManager.GetService<IOptionService>().OptionsChanged += delegate(string optionsId)
			{
				// Colors are rebuilt only when the document background no longer matches the
				// margin background, which SetColors copied from it, so option edits that leave
				// the background unchanged cost nothing.
				if (optionsId == ResourceStrings.LoadString(1148282199))
				{
					if (GetDocumentBackgroundColor() != GetColor(ColorIndex.LineNumberMarginBackground))
						UpdateColors();
				}
			};
		}

		public void Dispose()
		{
			// TryGetService with a null check lets Dispose run even when the style service is no
			// longer available, where GetService in the constructor expects it.
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualStyleService != null)
			{
				visualStyleService.StyleChanged -= new EventHandler(VisualStyleServiceStyleChanged);
				visualStyleService.SystemThemeChanged -= new EventHandler(VisualStyleServiceSystemThemeChanged);
			}
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so the dictionary passed in must not already
		/// hold any of these indexes.
		/// </summary>
		protected override void SetColors(Dictionary<ColorIndex, Color> colors)
		{
			Color errorbackColor = Color.Blue;
			IVisualStyleService visualStyleService = ServiceManager.GetService<IVisualStyleService>();
			switch (visualStyleService.Style)
			{
				case VisualStyle.Vs2010_Blue:
					colors.Add(ColorIndex.StatusBarBackground, Color.FromArgb(233, 237, 241));
					break;
				case VisualStyle.Vs2010_Black:
					colors.Add(ColorIndex.StatusBarBackground, Color.FromArgb(207, 221, 238));
					break;
				case VisualStyle.Vs2010_Dark:
					colors.Add(ColorIndex.StatusBarBackground, Color.FromArgb(131, 131, 131));
					break;
				case VisualStyle.Vs2012_Light:
					colors.Add(ColorIndex.StatusBarBackground, Color.FromArgb(227, 239, 255));
					break;
				default:
					colors.Add(ColorIndex.StatusBarBackground, SystemColors.ButtonFace);
					break;
			}

			colors.Add(ColorIndex.LineNumberMarginBackground, GetDocumentBackgroundColor());
			colors.Add(ColorIndex.LineNumberMarginForeground, SystemColors.GrayText);
			colors.Add(ColorIndex.GuideSideLeftBackground, GetDocumentBackgroundColor());
			colors.Add(ColorIndex.CurrentPositionMarkerBackground, Color.FromArgb(51, 153, 255));
			// Added after the status bar entry, and takes whatever GetColor returns for the status
			// bar background.
			colors.Add(ColorIndex.ChangeMarkerBackground, GetColor(ColorIndex.StatusBarBackground));
			colors.Add(ColorIndex.ChangeMarkerFocusedBorder, SystemColors.ControlDark);
			colors.Add(ColorIndex.ChangeMarkerUnfocusedBorder, SystemColors.ControlDark);
			colors.Add(ColorIndex.ChangeMarkerCrossedBackground, errorbackColor);
		}
		#region Event handlers

		private void VisualStyleServiceStyleChanged(object sender, EventArgs e)
		{
			UpdateColors();
		}

		private void VisualStyleServiceSystemThemeChanged(object sender, EventArgs e)
		{
			UpdateColors();
		}
		#endregion
	}
}
