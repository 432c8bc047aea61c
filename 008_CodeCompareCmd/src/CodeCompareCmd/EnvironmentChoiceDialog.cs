/*
 * A modal dialog lists running compare handlers so the user can pick one, or choose a standalone
 * comparer instead. The constructor finds each handler's process to build a display title, marks
 * the recommended handler, sorts the list by title and preselects an entry. After OK, the caller
 * reads SelectedHandler and UseStandalone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.Compare;
using Devart.CodeCompare.Ipc;

namespace CodeCompareCmd
{
  /// <summary>
  /// EnvironmentChoiceDialog class.
  /// </summary>
  public class EnvironmentChoiceDialog : Form
  {
    /// <summary>
    /// Pairs a handler with the text shown for it; ToString gives the list box that text.
    /// </summary>
    private sealed class ListItem
    {
      private PipeIdentifier handler;
      private string title;
      
      public ListItem(PipeIdentifier handler, string title)
      {
        this.Handler = handler;
        this.Title = title;
      }

      public PipeIdentifier Handler
      {
        get { return this.handler; }
        private set { this.handler = value; }
      }

      public string Title
      {
        get { return this.title; }
        private set { this.title = value; }
      }

      public override string ToString()
      {
        return this.Title;
      }
    }

    private IContainer components = null;
    private ListBox listBoxEnv;
    private Button buttonCancel;
    private Button buttonOK;
    private RadioButton radioButtonStandalone;
    private RadioButton radioButtonExisting;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="EnvironmentChoiceDialog"/> class.
    /// </summary>
    /// <param name="recommendedHandler">The recommended handler.</param>
    /// <param name="foundHandlers">The found handlers.</param>
    public EnvironmentChoiceDialog(PipeIdentifier recommendedHandler, List<PipeIdentifier> foundHandlers)
    {
      this.InitializeComponent();

      string recommendedTitle;
      ListItem recommendedItem = null;
      List<ListItem> listItems = new List<ListItem>();
      // Handlers whose process can no longer be found are left out of the list.
      foreach (PipeIdentifier handler in foundHandlers)
      {
        Process handlerProcess;
        try
        {
          handlerProcess = Process.GetProcessById(handler.ProcessId);
        }
        catch
        {
          continue;
        }

        // The title falls back from the main window title to a fixed text for a CodeCompareIde
        // process, and then to the plain process name.
        recommendedTitle = handlerProcess.MainWindowTitle;
        if (string.IsNullOrEmpty(recommendedTitle))
        {
          if (handlerProcess.ProcessName.Contains("CodeCompareIde"))
          {
            recommendedTitle = "Up and running instance (Visual Studio solution compare)";
          }
          else
          {
            recommendedTitle = handlerProcess.ProcessName;
          }
        }

        // Only a handler equal to recommendedHandler gets the suffix and is kept for preselection;
        // if several are equal, the last one wins.
        bool isRecommended = handler.Equals(recommendedHandler);
        if (isRecommended)
        {
          recommendedTitle += " (recommended instance)";
        }
        ListItem listItem = new ListItem(handler, recommendedTitle);
        if (isRecommended)
        {
          recommendedItem = listItem;
        }
        listItems.Add(listItem);
      }

      // Sorting happens after the suffix is added, so the suffix counts in the ordering.
      listItems.Sort((item1, item2) => { return item1.Title.CompareTo(item2.Title); });
      this.listBoxEnv.Items.AddRange(listItems.ToArray());

      // If the recommended handler was skipped or never listed, the first sorted item is selected
      // instead; an empty list leaves nothing selected.
      if (recommendedItem != null)
      {
        this.listBoxEnv.SelectedItem = recommendedItem;
      }
      else if (this.listBoxEnv.Items.Count > 0)
      {
        // select first item
        this.listBoxEnv.SelectedIndex = 0;  
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets PipeIdentifier for selected handler.
    /// </summary>
    public PipeIdentifier SelectedHandler
    {
      get
      {
        // The cast expects a ListItem, the only type this dialog adds to the list.
        ListItem listItem = (ListItem)this.listBoxEnv.SelectedItem;
        return listItem.Handler;
      }
    }
    
    /// <summary>
    /// Gets value indicating whether to use standalone comparer.
    /// </summary>
    public bool UseStandalone
    {
      // Existing is checked at start, so this stays false unless the user switches to standalone.
      get { return this.radioButtonStandalone.Checked; }
    }

    #endregion

    #region Methods

    private int GetProcessId(IntPtr handle)
    {
      uint processId = 1;
      UnsafeNativeMethods.GetWindowThreadProcessId(handle, out processId);
      return (int)processId;
    }

    private void EnvironmentChoiceDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      ChmHelpProvider.ShowHelp(this, ChmHelpProvider.EnvironmentChoiceDialog);
    }

    private void EnvironmentChoiceDialog_HelpButtonClicked(object sender, CancelEventArgs e)
    {
      ChmHelpProvider.ShowHelp(this, ChmHelpProvider.EnvironmentChoiceDialog);
    }

    private void buttonOK_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
      this.Close();
    }
    #endregion

    private void listBoxEnv_DoubleClick(object sender, EventArgs e)
    {
      ListBox listBox = (ListBox)sender;
      // Only a double click that lands on an item accepts the dialog; clicks on empty list space
      // are ignored.
      int index = listBox.IndexFromPoint(listBox.PointToClient(Cursor.Position));
      if (index != -1)
      {
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Builds and places the controls; Cancel closes the dialog through its own DialogResult, while
    /// OK and a double click on a list item set DialogResult.OK in code.
    /// </summary>
    private void InitializeComponent()
    {
      this.listBoxEnv = new ListBox();
      this.buttonCancel = new Button();
      this.buttonOK = new Button();
      this.radioButtonStandalone = new RadioButton();
      this.radioButtonExisting = new RadioButton();
      this.SuspendLayout();
      // 
      // listBoxEnv
      // 
      this.listBoxEnv.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.listBoxEnv.FormattingEnabled = true;
      this.listBoxEnv.HorizontalScrollbar = true;
      this.listBoxEnv.Location = new Point(12, 59);
      this.listBoxEnv.Name = StringPool.Strings[586711812];
      this.listBoxEnv.Size = new Size(395, 134);
      this.listBoxEnv.TabIndex = 2;
      this.listBoxEnv.DoubleClick += new EventHandler(this.listBoxEnv_DoubleClick);
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.FlatStyle = FlatStyle.System;
      this.buttonCancel.Location = new Point(332, 208);
      this.buttonCancel.Name = StringPool.Strings[586712043];
      this.buttonCancel.Size = new Size(75, 23);
      this.buttonCancel.TabIndex = 4;
      this.buttonCancel.Text = StringPool.Strings[586712059];
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonOK
      // 
      this.buttonOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
      this.buttonOK.FlatStyle = FlatStyle.System;
      this.buttonOK.Location = new Point(251, 208);
      this.buttonOK.Name = StringPool.Strings[586712054];
      this.buttonOK.Size = new Size(75, 23);
      this.buttonOK.TabIndex = 3;
      this.buttonOK.Text = StringPool.Strings[586712002];
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
      // 
      // radioButtonStandalone
      // 
      this.radioButtonStandalone.AutoSize = true;
      this.radioButtonStandalone.FlatStyle = FlatStyle.System;
      this.radioButtonStandalone.Location = new Point(12, 12);
      this.radioButtonStandalone.Name = StringPool.Strings[586712029];
      this.radioButtonStandalone.Size = new Size(303, 18);
      this.radioButtonStandalone.TabIndex = 0;
      this.radioButtonStandalone.Text = StringPool.Strings[586711971];
      this.radioButtonStandalone.UseVisualStyleBackColor = true;
      // 
      // radioButtonExisting
      // 
      this.radioButtonExisting.AutoSize = true;
      this.radioButtonExisting.Checked = true;
      this.radioButtonExisting.FlatStyle = FlatStyle.System;
      this.radioButtonExisting.Location = new Point(12, 35);
      this.radioButtonExisting.Name = StringPool.Strings[586711649];
      this.radioButtonExisting.Size = new Size(199, 18);
      this.radioButtonExisting.TabIndex = 1;
      this.radioButtonExisting.TabStop = true;
      this.radioButtonExisting.Text = StringPool.Strings[586711678];
      this.radioButtonExisting.UseVisualStyleBackColor = true;
      // 
      // EnvironmentChoiceDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new Size(419, 243);
      this.Controls.Add(this.radioButtonExisting);
      this.Controls.Add(this.radioButtonStandalone);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.listBoxEnv);
      this.Font = new Font(StringPool.Strings[586711593], 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = StringPool.Strings[586711588];
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = StringPool.Strings[586711554];
      this.HelpButtonClicked += new CancelEventHandler(this.EnvironmentChoiceDialog_HelpButtonClicked);
      this.HelpRequested += new HelpEventHandler(this.EnvironmentChoiceDialog_HelpRequested);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
