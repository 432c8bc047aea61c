/*
 * Provides the options page for file comparison, built as a WinForms user control whose
 * checkboxes, combo box and track bar edit a private copy of a FileCompareOptions. SetOptions
 * clones the caller's options and pushes them into the controls through UpdateVisuals. Each
 * control's change handler then writes straight back into that copy. GetOptions copies the edited
 * values onto a caller-supplied object. Several features are gated by an ITrialChecker resolved
 * from the global service provider. The isSyncing flag tells those checks whether the change came
 * from the user or from UpdateVisuals.
 */
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
  public class FilePageControl : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Private copy made by SetOptions; every handler writes here, so none of the controls' events
    /// should run before SetOptions has been called.
    /// </summary>
    private FileCompareOptions _fileCompareOptions;
    /// <summary>
    /// True only while UpdateVisuals is pushing values into the controls. Trial checks then pass
    /// false instead of true, so a programmatic refresh is told apart from a user click.
    /// </summary>
    private bool isSyncing;
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.CheckBox cbStructureComparison;
    private System.Windows.Forms.CheckBox cbUseOutlining;
    private System.Windows.Forms.CheckBox cbEnableScrollSynchronization;
    private System.Windows.Forms.CheckBox cbIgnoreSpaces;
    private System.Windows.Forms.CheckBox cbIgnoreComments;
    private System.Windows.Forms.CheckBox cbIgnoreLineBreaks;
    private System.Windows.Forms.CheckBox cbEnableStructureComparison;
    private System.Windows.Forms.CheckBox cbFindSimilarLines;
    private System.Windows.Forms.CheckBox cbUseQuickFind;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.ComboBox comboSymbolComparison;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TrackBar trackSimilarLineQuality;
    private System.Windows.Forms.Label labelFaster;
    private System.Windows.Forms.CheckBox cbIgnoreCase;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.PictureBox pbTrial;
    private System.Windows.Forms.PictureBox pbReadOnly;
    private System.Windows.Forms.PictureBox pbOFD;
    private System.Windows.Forms.PictureBox pbOutlining;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.Panel panel4;
    /// <summary>
    /// Handlers for scroll sync, line breaks, similar lines, symbol comparison and quality are
    /// inline lambdas here, not named methods, so search this method when tracing what writes a
    /// given option.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilePageControl));
      this.cbStructureComparison = new System.Windows.Forms.CheckBox();
      this.cbUseOutlining = new System.Windows.Forms.CheckBox();
      this.cbEnableScrollSynchronization = new System.Windows.Forms.CheckBox();
      this.cbIgnoreSpaces = new System.Windows.Forms.CheckBox();
      this.cbIgnoreComments = new System.Windows.Forms.CheckBox();
      this.cbIgnoreLineBreaks = new System.Windows.Forms.CheckBox();
      this.cbEnableStructureComparison = new System.Windows.Forms.CheckBox();
      this.cbFindSimilarLines = new System.Windows.Forms.CheckBox();
      this.cbUseQuickFind = new System.Windows.Forms.CheckBox();
      this.label6 = new System.Windows.Forms.Label();
      this.comboSymbolComparison = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.trackSimilarLineQuality = new System.Windows.Forms.TrackBar();
      this.labelFaster = new System.Windows.Forms.Label();
      this.cbIgnoreCase = new System.Windows.Forms.CheckBox();
      this.label5 = new System.Windows.Forms.Label();
      this.pbTrial = new System.Windows.Forms.PictureBox();
      this.pbReadOnly = new System.Windows.Forms.PictureBox();
      this.pbOFD = new System.Windows.Forms.PictureBox();
      this.pbOutlining = new System.Windows.Forms.PictureBox();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel3 = new System.Windows.Forms.Panel();
      this.panel4 = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.trackSimilarLineQuality)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbTrial)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbReadOnly)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbOFD)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbOutlining)).BeginInit();
      this.panel2.SuspendLayout();
      this.panel3.SuspendLayout();
      this.panel4.SuspendLayout();
      this.SuspendLayout();
      this.pbTrial.Image = ((System.Drawing.Image)(resources.GetObject("pbTrial.Image")));
      this.pbTrial.Location = new System.Drawing.Point(379, 4);
      this.pbTrial.Name = "pbTrial";
      this.pbTrial.Size = new System.Drawing.Size(16, 16);
      this.pbTrial.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pbTrial.TabIndex = 16;
      this.pbTrial.TabStop = false;
      this.pbTrial.Visible = false;
      this.cbStructureComparison.AutoSize = true;
      this.cbStructureComparison.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbStructureComparison.Location = new System.Drawing.Point(172, 141);
      this.cbStructureComparison.Name = "cbStructureComparison";
      this.cbStructureComparison.Size = new System.Drawing.Size(267, 18);
      this.cbStructureComparison.TabIndex = 16;
      this.cbStructureComparison.Text = "“Useful fragments” mode";
      this.cbStructureComparison.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.cbStructureComparison.UseVisualStyleBackColor = true;
      this.cbStructureComparison.CheckedChanged += new System.EventHandler(this.cbStructureComparison_CheckedChanged);
      // 
      // cbUseOutlining
      // 
      this.cbUseOutlining.AutoSize = true;
      this.cbUseOutlining.Dock = System.Windows.Forms.DockStyle.Left;
      this.cbUseOutlining.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbUseOutlining.Location = new System.Drawing.Point(0, 0);
      this.cbUseOutlining.Margin = new System.Windows.Forms.Padding(0);
      this.cbUseOutlining.Name = "cbUseOutlining";
      this.cbUseOutlining.Size = new System.Drawing.Size(107, 17);
      this.cbUseOutlining.TabIndex = 15;
      this.cbUseOutlining.Text = "Hide unchanged";
      this.cbUseOutlining.UseVisualStyleBackColor = true;
      this.cbUseOutlining.CheckedChanged += new System.EventHandler(this.cbUseOutlining_CheckedChanged);
      // 
      // cbEnableScrollSynchronization
      // 
      this.cbEnableScrollSynchronization.AutoSize = true;
      this.cbEnableScrollSynchronization.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbEnableScrollSynchronization.Location = new System.Drawing.Point(156, 163);
      this.cbEnableScrollSynchronization.Name = "cbEnableScrollSynchronization";
      this.cbEnableScrollSynchronization.Size = new System.Drawing.Size(169, 18);
      this.cbEnableScrollSynchronization.TabIndex = 17;
      this.cbEnableScrollSynchronization.Text = "Synchronize scrolling";
      this.cbEnableScrollSynchronization.UseVisualStyleBackColor = true;
      this.cbEnableScrollSynchronization.CheckedChanged += new System.EventHandler(delegate (object sender, System.EventArgs e)
      {
        this._fileCompareOptions.EnableScrollSynchronization = cbEnableScrollSynchronization.Checked;
      });
      // 
      // cbIgnoreSpaces
      // 
      this.cbIgnoreSpaces.AutoSize = true;
      this.cbIgnoreSpaces.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbIgnoreSpaces.Location = new System.Drawing.Point(3, 6);
      this.cbIgnoreSpaces.Name = "cbIgnoreSpaces";
      this.cbIgnoreSpaces.Size = new System.Drawing.Size(126, 18);
      this.cbIgnoreSpaces.TabIndex = 0;
      this.cbIgnoreSpaces.Text = "Ignore whitespaces";
      this.cbIgnoreSpaces.UseVisualStyleBackColor = true;
      this.cbIgnoreSpaces.CheckedChanged += new System.EventHandler(this.cbIgnoreSpaces_CheckedChanged);
      // 
      // cbIgnoreComments
      // 
      this.cbIgnoreComments.AutoSize = true;
      this.cbIgnoreComments.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbIgnoreComments.Location = new System.Drawing.Point(3, 29);
      this.cbIgnoreComments.Name = "cbIgnoreComments";
      this.cbIgnoreComments.Size = new System.Drawing.Size(115, 18);
      this.cbIgnoreComments.TabIndex = 1;
      this.cbIgnoreComments.Text = "Ignore comments";
      this.cbIgnoreComments.UseVisualStyleBackColor = true;
      this.cbIgnoreComments.CheckedChanged += new System.EventHandler(this.cbIgnoreComments_CheckedChanged);
      // 
      // cbIgnoreLineBreaks
      // 
      this.cbIgnoreLineBreaks.AutoSize = true;
      this.cbIgnoreLineBreaks.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbIgnoreLineBreaks.Location = new System.Drawing.Point(3, 52);
      this.cbIgnoreLineBreaks.Name = "cbIgnoreLineBreaks";
      this.cbIgnoreLineBreaks.Size = new System.Drawing.Size(118, 18);
      this.cbIgnoreLineBreaks.TabIndex = 2;
      this.cbIgnoreLineBreaks.Text = "Ignore line breaks";
      this.cbIgnoreLineBreaks.UseVisualStyleBackColor = true;
      this.cbIgnoreLineBreaks.CheckedChanged += new System.EventHandler(delegate (object sender, System.EventArgs e)
      {
        this._fileCompareOptions.IgnoreNewLines = cbIgnoreLineBreaks.Checked;
      });
      // 
      // cbEnableStructureComparison
      // 
      this.cbEnableStructureComparison.AutoSize = true;
      this.cbEnableStructureComparison.Dock = System.Windows.Forms.DockStyle.Left;
      this.cbEnableStructureComparison.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbEnableStructureComparison.Location = new System.Drawing.Point(0, 0);
      this.cbEnableStructureComparison.Margin = new System.Windows.Forms.Padding(0);
      this.cbEnableStructureComparison.Name = "cbEnableStructureComparison";
      this.cbEnableStructureComparison.Size = new System.Drawing.Size(196, 17);
      this.cbEnableStructureComparison.TabIndex = 13;
      this.cbEnableStructureComparison.Text = "Enable “Useful fragments” mode";
      this.cbEnableStructureComparison.UseVisualStyleBackColor = true;
      this.cbEnableStructureComparison.CheckedChanged += new System.EventHandler(this.cbEnableStructureComparison_CheckedChanged);
      // 
      // cbFindSimilarLines
      // 
      this.cbFindSimilarLines.AutoSize = true;
      this.cbFindSimilarLines.Dock = System.Windows.Forms.DockStyle.Left;
      this.cbFindSimilarLines.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbFindSimilarLines.Location = new System.Drawing.Point(0, 0);
      this.cbFindSimilarLines.Margin = new System.Windows.Forms.Padding(0);
      this.cbFindSimilarLines.Name = "cbFindSimilarLines";
      this.cbFindSimilarLines.Size = new System.Drawing.Size(123, 17);
      this.cbFindSimilarLines.TabIndex = 10;
      this.cbFindSimilarLines.Text = "Find similar strings";
      this.cbFindSimilarLines.UseVisualStyleBackColor = true;
      this.cbFindSimilarLines.CheckedChanged += new System.EventHandler(delegate (object sender, System.EventArgs e)
      {
        ITrialChecker trialChecker = (ITrialChecker)Devart.CodeCompare.GlobalServices.ServiceProvider.Resolve<ITrialChecker>();
        if (cbFindSimilarLines.Checked && !trialChecker.CheckTrial(!isSyncing))
          cbFindSimilarLines.Checked = false;
        _fileCompareOptions.FindSimilarLines = cbFindSimilarLines.Checked;
        cbUseQuickFind.Enabled = cbFindSimilarLines.Checked;
      });
      // 
      // cbUseQuickFind
      // 
      this.cbUseQuickFind.AutoSize = true;
      this.cbUseQuickFind.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbUseQuickFind.Location = new System.Drawing.Point(172, 52);
      this.cbUseQuickFind.Name = "cbUseQuickFind";
      this.cbUseQuickFind.Size = new System.Drawing.Size(87, 18);
      this.cbUseQuickFind.TabIndex = 11;
      this.cbUseQuickFind.Text = "Quick search";
      this.cbUseQuickFind.UseVisualStyleBackColor = true;
      this.cbUseQuickFind.CheckedChanged += new System.EventHandler(this.cbUseQuickFind_CheckedChanged);
      this.label6.AutoSize = true;
      this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.label6.Location = new System.Drawing.Point(156, 5);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(94, 13);
      this.label6.TabIndex = 7;
      this.label6.Text = "Symbol comparison:";
      this.comboSymbolComparison.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboSymbolComparison.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.comboSymbolComparison.FormattingEnabled = true;
      this.comboSymbolComparison.Location = new System.Drawing.Point(253, 2);
      this.comboSymbolComparison.Name = "comboSymbolComparison";
      this.comboSymbolComparison.Size = new System.Drawing.Size(117, 21);
      this.comboSymbolComparison.TabIndex = 8;
      this.comboSymbolComparison.SelectedIndexChanged += new System.EventHandler(delegate (object sender, System.EventArgs e)
      {
        EnumWrapper<SymbolComparisonType> wrapper = comboSymbolComparison.SelectedItem as EnumWrapper<SymbolComparisonType>;
        if (wrapper != null)
          _fileCompareOptions.SymbolComparison = wrapper.Value;
      });
      this.label4.AutoSize = true;
      this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.label4.Location = new System.Drawing.Point(3, 151);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(37, 13);
      this.label4.TabIndex = 4;
      this.label4.Text = "Better";
      this.trackSimilarLineQuality.AutoSize = false;
      this.trackSimilarLineQuality.LargeChange = 1;
      this.trackSimilarLineQuality.Location = new System.Drawing.Point(3, 117);
      this.trackSimilarLineQuality.Minimum = 1;
      this.trackSimilarLineQuality.Name = "trackSimilarLineQuality";
      this.trackSimilarLineQuality.Size = new System.Drawing.Size(137, 31);
      this.trackSimilarLineQuality.TabIndex = 5;
      this.trackSimilarLineQuality.Value = 1;
      this.trackSimilarLineQuality.ValueChanged += new System.EventHandler(delegate (object sender, System.EventArgs e)
      {
        this._fileCompareOptions.ComparisonQuality = trackSimilarLineQuality.Value;
      });
      this.labelFaster.AutoSize = true;
      this.labelFaster.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.labelFaster.Location = new System.Drawing.Point(104, 151);
      this.labelFaster.Name = "labelFaster";
      this.labelFaster.Size = new System.Drawing.Size(41, 13);
      this.labelFaster.TabIndex = 6;
      this.labelFaster.Text = "Faster";
      this.cbIgnoreCase.AutoSize = true;
      this.cbIgnoreCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbIgnoreCase.Location = new System.Drawing.Point(3, 76);
      this.cbIgnoreCase.Name = "cbIgnoreCase";
      this.cbIgnoreCase.Size = new System.Drawing.Size(89, 18);
      this.cbIgnoreCase.TabIndex = 3;
      this.cbIgnoreCase.Text = "Ignore case";
      this.cbIgnoreCase.UseVisualStyleBackColor = true;
      this.cbIgnoreCase.CheckedChanged += new System.EventHandler(this.cbIgnoreCase_CheckedChanged);
      this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
      this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.label5.Location = new System.Drawing.Point(3, 258);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(429, 36);
      this.label5.TabIndex = 15;
      this.label5.Text = "Ignore whitespaces, comments, and line breaks can substantially slow down  file c" +
          "omparison.";
      this.pbReadOnly.Dock = System.Windows.Forms.DockStyle.Left;
      this.pbReadOnly.Image = ((System.Drawing.Image)(resources.GetObject("pbReadOnly.Image")));
      this.pbReadOnly.Location = new System.Drawing.Point(123, 0);
      this.pbReadOnly.Margin = new System.Windows.Forms.Padding(0);
      this.pbReadOnly.Name = "pbReadOnly";
      this.pbReadOnly.Size = new System.Drawing.Size(16, 17);
      this.pbReadOnly.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pbReadOnly.TabIndex = 17;
      this.pbReadOnly.TabStop = false;
      this.pbReadOnly.Visible = false;
      this.pbOFD.Dock = System.Windows.Forms.DockStyle.Left;
      this.pbOFD.Image = ((System.Drawing.Image)(resources.GetObject("pbOFD.Image")));
      this.pbOFD.Location = new System.Drawing.Point(196, 0);
      this.pbOFD.Margin = new System.Windows.Forms.Padding(0);
      this.pbOFD.Name = "pbOFD";
      this.pbOFD.Size = new System.Drawing.Size(16, 17);
      this.pbOFD.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pbOFD.TabIndex = 18;
      this.pbOFD.TabStop = false;
      this.pbOFD.Visible = false;
      this.pbOutlining.Dock = System.Windows.Forms.DockStyle.Left;
      this.pbOutlining.Image = ((System.Drawing.Image)(resources.GetObject("pbOutlining.Image")));
      this.pbOutlining.Location = new System.Drawing.Point(107, 0);
      this.pbOutlining.Margin = new System.Windows.Forms.Padding(0);
      this.pbOutlining.Name = "pbOutlining";
      this.pbOutlining.Size = new System.Drawing.Size(16, 17);
      this.pbOutlining.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.pbOutlining.TabIndex = 19;
      this.pbOutlining.TabStop = false;
      this.pbOutlining.Visible = false;
      this.panel2.AutoSize = true;
      this.panel2.Controls.Add(this.pbReadOnly);
      this.panel2.Controls.Add(this.cbFindSimilarLines);
      this.panel2.Location = new System.Drawing.Point(156, 29);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(156, 17);
      this.panel2.TabIndex = 9;
      this.panel3.AutoSize = true;
      this.panel3.Controls.Add(this.pbOFD);
      this.panel3.Controls.Add(this.cbEnableStructureComparison);
      this.panel3.Location = new System.Drawing.Point(156, 75);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(225, 17);
      this.panel3.TabIndex = 12;
      this.panel4.AutoSize = true;
      this.panel4.Controls.Add(this.pbOutlining);
      this.panel4.Controls.Add(this.cbUseOutlining);
      this.panel4.Location = new System.Drawing.Point(156, 117);
      this.panel4.Name = "panel4";
      this.panel4.Size = new System.Drawing.Size(140, 17);
      this.panel4.TabIndex = 14;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.panel4);
      this.Controls.Add(this.panel3);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.pbTrial);
      this.Controls.Add(this.cbIgnoreSpaces);
      this.Controls.Add(this.cbIgnoreComments);
      this.Controls.Add(this.cbIgnoreLineBreaks);
      this.Controls.Add(this.cbIgnoreCase);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.trackSimilarLineQuality);
      this.Controls.Add(this.labelFaster);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.comboSymbolComparison);
      this.Controls.Add(this.cbUseQuickFind);
      this.Controls.Add(this.cbEnableScrollSynchronization);
      this.Controls.Add(this.cbStructureComparison);
      this.Controls.Add(this.label5);
      this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.Name = "FilePageControl";
      this.Size = new System.Drawing.Size(439, 294);
      ((System.ComponentModel.ISupportInitialize)(this.trackSimilarLineQuality)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbTrial)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbReadOnly)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbOFD)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pbOutlining)).EndInit();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      this.panel4.ResumeLayout(false);
      this.panel4.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    public FilePageControl()
    {
      // InitializeComboBoxes must run after InitializeComponent, because it fills
      // comboSymbolComparison, which only exists once the designer code has created it.
      InitializeComponent();
      InitializeComboBoxes();
      // The designer leaves these four picture boxes hidden; the constructor always shows them.
      pbTrial.Visible = true;
      pbReadOnly.Visible = true;
      pbOFD.Visible = true;
      pbOutlining.Visible = true;
    }
    public void SetOptions(FileCompareOptions fileCompareOptions)
    {
      // Cloning means edits on this page leave the caller's object untouched until GetOptions is
      // called.
      _fileCompareOptions = (FileCompareOptions)fileCompareOptions.Clone();
      UpdateVisuals();
    }
    public void GetOptions(FileCompareOptions fileCompareOptions)
    {
      // BeginUpdate/EndUpdate bracket the copy, and the finally block guarantees EndUpdate runs
      // even if an assignment throws.
      fileCompareOptions.BeginUpdate();
      try
      {
        fileCompareOptions.AssignTextCompareOptions(_fileCompareOptions);
        // EnableStructureComparison is copied on its own line, apart from
        // AssignTextCompareOptions.
        fileCompareOptions.EnableStructureComparison = _fileCompareOptions.EnableStructureComparison;
      }
      finally
      {
        fileCompareOptions.EndUpdate();
      }
    }
    public void UpdateVisuals()
    {
      // Nothing to show before SetOptions has supplied options.
      if (_fileCompareOptions == null)
        return;
      isSyncing = true;
      try
      {
        cbEnableScrollSynchronization.Checked = _fileCompareOptions.EnableScrollSynchronization;
        cbIgnoreComments.Checked = _fileCompareOptions.IgnoreComments;
        cbIgnoreSpaces.Checked = _fileCompareOptions.IgnoreSpaces;
        cbIgnoreLineBreaks.Checked = _fileCompareOptions.IgnoreNewLines;
        cbIgnoreCase.Checked = _fileCompareOptions.IgnoreCase;
        bool enableStructureComparison = _fileCompareOptions.EnableStructureComparison;
        bool findSimilarLines = _fileCompareOptions.FindSimilarLines;
        bool useOutlining = _fileCompareOptions.UseOutlining;
        bool smartCollapseAfterOpening = _fileCompareOptions.SmartCollapseAfterOpening;
        SymbolComparisonType symbolComparison = _fileCompareOptions.SymbolComparison;
        ITrialChecker trialChecker = (ITrialChecker)Devart.CodeCompare.GlobalServices.ServiceProvider.Resolve<ITrialChecker>();
        // If the check fails, the gated options are shown as off and symbol comparison is forced
        // to Ignore and locked. The CheckedChanged handlers then write these forced values back
        // into _fileCompareOptions whenever a checked state actually changes.
        if (!trialChecker.CheckTrial(false))
        {
          enableStructureComparison = false;
          findSimilarLines = false;
          useOutlining = false;
          smartCollapseAfterOpening = false;
          symbolComparison = SymbolComparisonType.Ignore;
          comboSymbolComparison.Enabled = false;
        }
        cbEnableStructureComparison.Checked = enableStructureComparison;
        // The chained assignment enables the smart-collapse checkbox only while outlining is on.
        cbUseOutlining.Checked = cbStructureComparison.Enabled = useOutlining;
        cbStructureComparison.Checked = smartCollapseAfterOpening;
        // The combo holds its own wrapper instances, so this selects an item only if EnumWrapper
        // equality compares the wrapped value.
        comboSymbolComparison.SelectedItem = new EnumWrapper<SymbolComparisonType>(symbolComparison);
        cbFindSimilarLines.Checked = findSimilarLines;
        cbUseQuickFind.Enabled = findSimilarLines;
        cbUseQuickFind.Checked = _fileCompareOptions.UseQuickSimilarFinding;
        // The track bar's Minimum is 1 and its Maximum is left at the TrackBar default, so a
        // stored quality outside that range makes this setter throw.
        trackSimilarLineQuality.Value = _fileCompareOptions.ComparisonQuality;
      }
      finally
      {
        isSyncing = false;
      }
    }
    private void InitializeComboBoxes()
    {
      // Item order fixes the drop-down order: ContextInformation, Ignore, Lines.
      InitializeComboBox(comboSymbolComparison, new object[3]
      {
        new EnumWrapper<SymbolComparisonType>(SymbolComparisonType.ContextInformation),
        new EnumWrapper<SymbolComparisonType>(SymbolComparisonType.Ignore),
        new EnumWrapper<SymbolComparisonType>(SymbolComparisonType.Lines)
      });
    }
    private void InitializeComboBox(System.Windows.Forms.ComboBox comboBox, object[] items)
    {
      // BeginUpdate/EndUpdate stop the combo from repainting after each Add.
      comboBox.BeginUpdate();
      comboBox.Items.Clear();
      foreach (object item in items)
        comboBox.Items.Add(item);
      comboBox.EndUpdate();
    }
    private void cbStructureComparison_CheckedChanged(object sender, System.EventArgs e)
    {
      _fileCompareOptions.SmartCollapseAfterOpening = cbStructureComparison.Checked;
    }
    private void cbUseOutlining_CheckedChanged(object sender, System.EventArgs e)
    {
      ITrialChecker trialChecker = (ITrialChecker)Devart.CodeCompare.GlobalServices.ServiceProvider.Resolve<ITrialChecker>();
      // Unchecking here re-enters this handler with Checked false; both passes end by storing
      // false.
      if (cbUseOutlining.Checked && !trialChecker.CheckTrial(!isSyncing))
        cbUseOutlining.Checked = false;
      // The chained assignment stores the outcome in the options and also enables or disables the
      // smart-collapse checkbox.
      _fileCompareOptions.UseOutlining = cbStructureComparison.Enabled = cbUseOutlining.Checked;
    }
    private void cbIgnoreCase_CheckedChanged(object sender, System.EventArgs e)
    {
      _fileCompareOptions.IgnoreCase = cbIgnoreCase.Checked;
    }
    private void cbEnableStructureComparison_CheckedChanged(object sender, System.EventArgs e)
    {
      ITrialChecker trialChecker = (ITrialChecker)Devart.CodeCompare.GlobalServices.ServiceProvider.Resolve<ITrialChecker>();
      // A refused check reverts the box, so the stored option can only become true when the check
      // passes.
      if (cbEnableStructureComparison.Checked && !trialChecker.CheckTrial(!isSyncing))
        cbEnableStructureComparison.Checked = false;
      _fileCompareOptions.EnableStructureComparison = cbEnableStructureComparison.Checked;
    }
    private void cbIgnoreComments_CheckedChanged(object sender, System.EventArgs e)
    {
      _fileCompareOptions.IgnoreComments = cbIgnoreComments.Checked;
    }
    private void cbIgnoreSpaces_CheckedChanged(object sender, System.EventArgs e)
    {
      _fileCompareOptions.IgnoreSpaces = cbIgnoreSpaces.Checked;
    }
    private void cbUseQuickFind_CheckedChanged(object sender, System.EventArgs e)
    {
      _fileCompareOptions.UseQuickSimilarFinding = cbUseQuickFind.Checked;
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
