/*
 * Builds a modal dialog that asks which opened file to keep as the comparison result. The
 * constructor adds one radio button per opened file, enables only those also in the changed list,
 * and checks the first enabled one. The buttons are kept in choices with the file in each Tag, so
 * ChoosedComparedFile reads the answer from the checked button after the dialog closes. The check
 * box state is only exposed through PreventShowResultChoiceDilog, and what it does is left to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Devart.FileCompare
{
  /// <summary>
  /// Asked when a comparison of tracked files (temporary, version-control or content items) closes
  /// with some of them changed: which file is the result. The changed files can be chosen; the
  /// others are listed for reference.
  /// </summary>
  public class ResultChoiceForm : Form
  {
    private readonly List<RadioButton> choices = new List<RadioButton>();
    private readonly CheckBox cbPreventShow;

    public ResultChoiceForm(List<ComparedFile> openedFiles, List<ComparedFile> changedFiles)
    {
      Text = "Comparison Result";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      Padding = new Padding(10);

      var layout = new FlowLayoutPanel();
      layout.FlowDirection = FlowDirection.TopDown;
      layout.AutoSize = true;
      layout.WrapContents = false;
      layout.Dock = DockStyle.Fill;

      var label = new Label();
      label.AutoSize = true;
      label.Text = "The following files were changed. Choose the file to use as the result:";
      label.Margin = new Padding(0, 0, 0, 8);
      layout.Controls.Add(label);

      foreach (ComparedFile file in openedFiles)
      {
        // List.Contains uses ComparedFile's Equals to decide whether an opened file counts as
        // changed.
        bool changed = changedFiles.Contains(file);
        var choice = new RadioButton();
        choice.AutoSize = true;
        choice.Text = GetName(file) + (changed ? string.Empty : " (not changed)");
        choice.Enabled = changed;
        choice.Tag = file;
        choices.Add(choice);
        // All buttons share one parent panel, so WinForms lets only one of them be checked at a
        // time.
        layout.Controls.Add(choice);
      }
      // When no opened file is changed, no button gets checked and ChoosedComparedFile returns
      // null.
      foreach (RadioButton choice in choices)
      {
        if (choice.Enabled)
        {
          choice.Checked = true;
          break;
        }
      }

      cbPreventShow = new CheckBox();
      cbPreventShow.AutoSize = true;
      cbPreventShow.Text = "Do not show this dialog when only one file is changed";
      cbPreventShow.Margin = new Padding(0, 8, 0, 8);
      layout.Controls.Add(cbPreventShow);

      var buttons = new FlowLayoutPanel();
      buttons.FlowDirection = FlowDirection.RightToLeft;
      buttons.AutoSize = true;
      buttons.Anchor = AnchorStyles.Right;
      var cancel = new Button();
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      var ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      // The RightToLeft flow puts Cancel, added first, on the right, with OK to its left.
      buttons.Controls.Add(cancel);
      buttons.Controls.Add(ok);
      layout.Controls.Add(buttons);

      // Because each button sets DialogResult, ShowDialog returns on either one. Enter triggers OK
      // and Esc triggers Cancel.
      AcceptButton = ok;
      CancelButton = cancel;
      Controls.Add(layout);
    }

    /// <summary>
    /// The file chosen as the result; null when none could be chosen.
    /// </summary>
    public ComparedFile ChoosedComparedFile
    {
      get
      {
        foreach (RadioButton choice in choices)
        {
          if (choice.Checked)
          {
            return (ComparedFile)choice.Tag;
          }
        }
        return null;
      }
    }

    public bool PreventShowResultChoiceDilog
    {
      get { return cbPreventShow.Checked; }
      set { cbPreventShow.Checked = value; }
    }

    private static string GetName(ComparedFile file)
    {
      // The title wins; otherwise the last part of the path is used, so C:\a\b.cs gives b.cs. With
      // neither, the button text is empty.
      if (!string.IsNullOrEmpty(file.Title))
      {
        return file.Title;
      }
      return string.IsNullOrEmpty(file.File) ? string.Empty : Path.GetFileName(file.File);
    }
  }
}
