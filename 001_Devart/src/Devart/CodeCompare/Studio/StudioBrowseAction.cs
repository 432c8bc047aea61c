/*
 * Checks a file chosen in the browse dialog before it loads into the compare control. After all
 * files are applied, it gives the base file's detected language to other new, unedited panes so
 * they are highlighted the same way. It also relayouts the main window when a top toolbar dock
 * sits too close to the form's top edge.
 */
using System;
using System.IO;

using DevExpress.XtraBars;

using Devart.FileCompare;
using Devart.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;
using System.Windows.Forms;
using System.Drawing;

namespace Devart.CodeCompare.Studio
{
  public class StudioBrowseAction : BrowseAction
  {
    public StudioBrowseAction(IocServiceProvider serviceProvider, FileCompareControl compareControl) : 
      base((IocServiceProvider) serviceProvider, (FileCompareControl) compareControl) {
    }

    protected override bool OnValidateFileChoosed(string filePath)
    {
      if (!base.OnValidateFileChoosed(filePath))
        return false;
      // Rejects a file already open in this compare control and shows a warning, so the
      // comparison-window check never runs for it.
      if (this.CompareControl.IsFileAlreadyOpened(filePath))
      {
        ((IocContainer) this.ServiceProvider).Resolve<IMessageService>().ShowMessage(CodeCompareSR.MsgFileAlreadyOpened, MessageBoxIcon.Exclamation);
        return false;
      }
      return ComparisonWindows.ValidateFile(filePath);
    }

    protected override bool OnAfterApplyAllFiles(FileCompareUnit baseUnit)
    {
      // Uses the file's language extension if it has one, and otherwise the extension from its
      // path.
      string extension = string.IsNullOrEmpty(baseUnit.ComparedFile.LanguageExt) ? Path.GetExtension(baseUnit.ComparedFile.File) : baseUnit.ComparedFile.LanguageExt;
      bool flag;
      LanguageTypes txtType = LanguageRegistry.DetectLanguageFromFile(baseUnit.ComparedFile, out flag);
      // When the out flag is false and the type is BasicScript, the extension is replaced by a
      // lower-cased string formatted with the language name.
      if (!flag && txtType == LanguageTypes.BasicScript)
        extension = string.Format(ResourceStrings.LookupString(1148277347), (object) LanguageRegistry.GetLanguageName(txtType)).ToLower();
      foreach (CompareUnit unit in (BaseUnitsContainer<CompareUnit>) ((TextCompareControl) this.CompareControl).UnitsContainer)
      {
        if (unit != baseUnit)
        {
          FileCompareUnit fileCompareUnit = unit as FileCompareUnit;
          string str = string.IsNullOrEmpty(fileCompareUnit.ComparedFile.LanguageExt) ? Path.GetExtension(fileCompareUnit.ComparedFile.File) : fileCompareUnit.ComparedFile.LanguageExt;
          // A pane is retyped only if all of these hold: it is unedited, it has an extension, its
          // detected language differs, the helper reports it as new, and it is not a temp file.
          if (!unit.Editor.Modified && !string.IsNullOrEmpty(str) && (txtType != LanguageRegistry.DetectLanguage(fileCompareUnit.ComparedFile) && ((IocContainer) this.ServiceProvider).Resolve<IStudioFilesHelper>().IsFileNew(fileCompareUnit)) && !fileCompareUnit.ComparedFile.IsTempFile)
          {
            fileCompareUnit.SetExtension(extension, false);
            if (fileCompareUnit.Editor is ISyntaxEditor)
              (fileCompareUnit.Editor as ISyntaxEditor).LanguageType = txtType;
          }
        }
      }
      ((IocContainer) this.ServiceProvider).Resolve<IDocument>().Window.OnDocumentStateChanged();
      return true;
    }

    protected override void CheckLayout()
    {
      Form form = ServiceManager.TryGetService<IMainForm>() as Form;
      if (form != null && form.WindowState != FormWindowState.Minimized)
      {
        foreach (object control in form.Controls)
        {
          BarDockControl barDockControl = control as BarDockControl;
          // Uses an 8-pixel threshold. With the form at Top 100, a dock at screen Y 105 matches,
          // but one at 108 does not.
          if (barDockControl != null && barDockControl.Dock == DockStyle.Top && barDockControl.PointToScreen(Point.Empty).Y < form.Top + 8)
          {
            FormBorderStyle formBorderStyle = form.FormBorderStyle;
            // Sets the border style to another value and back, then calls PerformLayout, to make
            // the form apply its layout again. The loop stops after the first matching dock.
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.FormBorderStyle = formBorderStyle;
            form.PerformLayout();
            break;
          }
        }
      }
    }
  }
}
