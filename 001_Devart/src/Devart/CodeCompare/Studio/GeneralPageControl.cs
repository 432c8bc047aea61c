/*
 * Edits comparison-wide options on a settings page. SetOptions stores clones of the caller's file
 * and code options. UpdateVisuals copies the clones into the combo boxes and check boxes.
 * GetOptions writes the controls back into the clones and then assigns the clones onto the objects
 * the caller passes. SetOptions must run first, because both other methods dereference the clone
 * fields and throw NullReferenceException while those are null. The caller's objects are touched
 * only in GetOptions, so discarding the page leaves them unchanged.
 */
using System;
using System.Windows.Forms;
using Devart.FileCompare;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Studio
{
  /// <summary>
  /// The general settings of comparisons: what closing the window does (standalone, and in Visual
  /// Studio unless hidden), activation from the command line, scroll bars, and the result choice
  /// dialog. Edits go to copies; the caller's options change only through GetOptions.
  /// </summary>
  public class GeneralPageControl : UserControl
  {
    private readonly GroupBox group;
    private readonly ComboBox cbStandaloneClosing;
    private readonly ComboBox cbVsClosing;
    private readonly Label lbVsClosing;
    private readonly CheckBox cbActivateApp;
    private readonly CheckBox cbMoveScrollbars;
    private readonly CheckBox cbPreventResultChoice;
    private FileCompareOptions fileCompareOptions;
    private CodeCompareOptions codeCompareOptions;
    /// <summary>
    /// Only UpdateVisuals reads this flag, so setting it shows no change until UpdateVisuals runs
    /// again.
    /// </summary>
    private bool hideVsSpecificOptions;

    public GeneralPageControl(string caption)
    {
      group = new GroupBox { Text = caption, Dock = DockStyle.Top, Height = 170 };
      var standaloneLabel = new Label { Text = "On closing:", Left = 10, Top = 24, AutoSize = true };
      cbStandaloneClosing = CreateClosingBox(150, 20);
      lbVsClosing = new Label { Text = "On closing in Visual Studio:", Left = 10, Top = 52, AutoSize = true };
      cbVsClosing = CreateClosingBox(150, 48);
      cbActivateApp = new CheckBox { Text = "Activate on comparisons from the command line", Left = 10, Top = 78, AutoSize = true };
      cbMoveScrollbars = new CheckBox { Text = "Move scroll bars together", Left = 10, Top = 104, AutoSize = true };
      cbPreventResultChoice = new CheckBox { Text = "Don't ask which result to keep", Left = 10, Top = 130, AutoSize = true };
      group.Controls.AddRange(new Control[] { standaloneLabel, cbStandaloneClosing, lbVsClosing, cbVsClosing, cbActivateApp, cbMoveScrollbars, cbPreventResultChoice });
      Controls.Add(group);
    }

    /// <summary>
    /// Both closing boxes get the same five behaviours in the same order. DropDownList style
    /// forbids typed text, so SelectedItem is one of these boxed enum values or null.
    /// </summary>
    private static ComboBox CreateClosingBox(int left, int top)
    {
      var box = new ComboBox { Left = left, Top = top, Width = 150, DropDownStyle = ComboBoxStyle.DropDownList };
      foreach (ClosingBehavior behavior in new[] { ClosingBehavior.PromptAndDontRemember, ClosingBehavior.PromptAndRemember, ClosingBehavior.Hide, ClosingBehavior.Close, ClosingBehavior.Tray })
        box.Items.Add(behavior);
      return box;
    }

    public bool HideVsSpecificOptions
    {
      get { return hideVsSpecificOptions; }
      set { hideVsSpecificOptions = value; }
    }

    public void SetOptions(FileCompareOptions fileOptions, CodeCompareOptions codeOptions)
    {
      fileCompareOptions = (FileCompareOptions)fileOptions.Clone();
      codeCompareOptions = (CodeCompareOptions)codeOptions.Clone();
    }

    public void GetOptions(FileCompareOptions fileOptions, CodeCompareOptions codeOptions)
    {
      // The casts unbox SelectedItem, so each box needs an item selected, as UpdateVisuals does
      // when the stored behaviour is one of the five listed. A null selection would throw
      // NullReferenceException here.
      codeCompareOptions.StandaloneClosingBehavior = (ClosingBehavior)cbStandaloneClosing.SelectedItem;
      codeCompareOptions.VSClosingBehavior = (ClosingBehavior)cbVsClosing.SelectedItem;
      codeCompareOptions.ActivateAppFromCmdLine = cbActivateApp.Checked;
      codeCompareOptions.MoveScrollbars = cbMoveScrollbars.Checked;
      fileCompareOptions.PreventShowResultChoiceDialog = cbPreventResultChoice.Checked;
      // Assign runs only after every control value has been written into the clones, so the
      // caller's objects receive the page's values in one call per object.
      fileOptions.Assign(fileCompareOptions);
      codeOptions.Assign(codeCompareOptions);
    }

    /// <summary>
    /// Shows the copies; the Visual Studio row is hidden when asked.
    /// </summary>
    public void UpdateVisuals()
    {
      // The items are boxed enum values, and the combo box finds the stored behaviour among them
      // by value equality.
      cbStandaloneClosing.SelectedItem = codeCompareOptions.StandaloneClosingBehavior;
      cbVsClosing.SelectedItem = codeCompareOptions.VSClosingBehavior;
      cbActivateApp.Checked = codeCompareOptions.ActivateAppFromCmdLine;
      cbMoveScrollbars.Checked = codeCompareOptions.MoveScrollbars;
      cbPreventResultChoice.Checked = fileCompareOptions.PreventShowResultChoiceDialog;
      // The label and the box are hidden together. GetOptions still reads the hidden box, so the
      // value selected above is written back unchanged.
      lbVsClosing.Visible = cbVsClosing.Visible = !hideVsSpecificOptions;
    }
  }
}
