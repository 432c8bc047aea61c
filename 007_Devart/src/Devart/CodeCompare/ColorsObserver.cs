/*
 * Keeps registered diff palettes in step with two colour sources. CompareOptions supplies the
 * modified, missing, inserted and moved colours, and a ColorProvider supplies the normal and
 * unlinked colours. The constructor subscribes to option changes, which refresh the option colours
 * of every registered palette. The provider's Changed event refreshes the provider colours.
 */
using System;
using System.Collections.Generic;

using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.CodeCompare
{
  public class ColorsObserver
  {

    #region Fields
    private ColorProvider colorProvider = null;
    private readonly List<IDiffPalette> observedPalettes = new List<IDiffPalette>();
    #endregion

    #region Constructors
    public ColorsObserver()
    {
      GlobalServices.OptionsStorage.GetOptions<CompareOptions>().OptionChanged += new CompareOptionsChangeEventHandler(OnCompareOptionChanged);
    }
    #endregion

    #region Methods
    public void RegisterColorProvider(ColorProvider colorProvider)
    {
      // Only the first provider is kept and later calls are ignored. Palettes registered before it
      // receive its colours immediately.
      if (this.colorProvider == null)
      {
        this.colorProvider = colorProvider;

        colorProvider.Changed += delegate
        {
          SynchronizeColorProviders();
        };

        SynchronizeColorProviders();
      }
    }

    private void SynchronizeColorProviders()
    {
      foreach (IDiffPalette p in observedPalettes)
        SynchronizeColors(p);
    }

    /// <summary>
    /// A new palette gets both colour sets inside one BeginUpdate/EndUpdate pair before it is added
    /// to the list. Nothing here removes palettes from the list.
    /// </summary>
    public void RegisterDiffPalette(IDiffPalette palette)
    {
      palette.BeginUpdate();
      try
      {
        SynchronizeOptions(palette);
        SynchronizeColors(palette);
      }
      finally
      {
        palette.EndUpdate();
      }


      observedPalettes.Add(palette);
    }

    protected virtual void SynchronizeOptions()
    {
      foreach (IDiffPalette p in observedPalettes)
        SynchronizeOptions(p);
    }

    private void SynchronizeColors(IDiffPalette p)
    {
      // Without a provider this does nothing. A palette registered before any provider therefore
      // holds only the option colours until RegisterColorProvider runs.
      if (colorProvider != null)
      {
        p.BeginUpdate();
        try
        {
          p.SetColor(DiffPaletteColors.Normal, colorProvider.GetColor(ColorIndex.Normal));
          p.SetColor(DiffPaletteColors.UncorrespondingBack, colorProvider.GetColor(ColorIndex.UnLinked));
          p.SetColor(DiffPaletteColors.UncorrespondingFore, colorProvider.GetColor(ColorIndex.LinkFrom));

          // Palettes that also implement IDiffPaletteEx receive the whole provider, so they can
          // take further colours from it.
          if (p is IDiffPaletteEx)
            (p as IDiffPaletteEx).UpdateColors(colorProvider);
        }
        finally
        {
          p.EndUpdate();
        }
      }
    }

    private void SynchronizeOptions(IDiffPalette p)
    {
      p.BeginUpdate();
      try
      {
        CompareOptions options = GlobalServices.OptionsStorage.GetOptions<CompareOptions>();

        p.SetColor(DiffPaletteColors.Modified, options.ModifiedColor);
        p.SetColor(DiffPaletteColors.Missing, options.MissingColor);
        p.SetColor(DiffPaletteColors.Inserted, options.NewColor);
        p.SetColor(DiffPaletteColors.Moved, options.MovedColor);
      }
      finally
      {
        p.EndUpdate();
      }
    }
    #endregion

    #region EventHandlers
    private void OnCompareOptionChanged(object sender, EventArgs e)
    {
      SynchronizeOptions();
    }
    #endregion
  }
}
