/*
 * Form with two editable multiline text boxes and OK and Cancel buttons; callers read the upper
 * and lower texts through GetTopText and GetBottomText. The OK button yields DialogResult.Yes, not
 * OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class TextInputDialog : Form
{
  private System.ComponentModel.Container components = null;
  private Label lbDocuments;
  private Label lbFolders;
  private Button bnOk;
  private Button bnCancel;
  private TextBox txIgnoreDocuments;
  private TextBox txIgnoreFolders;
  public TextInputDialog()
  {
    InitializeComponent();
  }

  public string GetTopText()
  {
    return this.txIgnoreDocuments.Text.Replace("\r\n", Environment.NewLine);
  }

  public string GetBottomText()
  {
    return this.txIgnoreFolders.Text.Replace("\r\n", Environment.NewLine);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    this.lbDocuments = new System.Windows.Forms.Label();
    this.lbFolders = new System.Windows.Forms.Label();
    this.bnOk = new System.Windows.Forms.Button();
    this.bnCancel = new System.Windows.Forms.Button();
    this.txIgnoreDocuments = new System.Windows.Forms.TextBox();
    this.txIgnoreFolders = new System.Windows.Forms.TextBox();
    this.SuspendLayout();
    // 
    // lbDocuments
    // 
    this.lbDocuments.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.lbDocuments.Location = new System.Drawing.Point(8, 9);
    this.lbDocuments.Name = "lbDocuments";
    this.lbDocuments.Size = new System.Drawing.Size(380, 16);
    this.lbDocuments.TabIndex = 5;
    this.lbDocuments.Text = "&Files to ignore\'s extensions (include \'.\', separate with \';\'):";
    // 
    // lbFolders
    // 
    this.lbFolders.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
    this.lbFolders.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.lbFolders.Location = new System.Drawing.Point(8, 176);
    this.lbFolders.Name = "lbFolders";
    this.lbFolders.Size = new System.Drawing.Size(380, 16);
    this.lbFolders.TabIndex = 7;
    this.lbFolders.Text = "Folders to ig&nore (use path relatives to the base folder, separate with \';\'):";
    // 
    // bnOk
    // 
    this.bnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
    this.bnOk.DialogResult = System.Windows.Forms.DialogResult.Yes;
    this.bnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.bnOk.Location = new System.Drawing.Point(176, 358);
    this.bnOk.Name = "bnOk";
    this.bnOk.Size = new System.Drawing.Size(80, 25);
    this.bnOk.TabIndex = 3;
    this.bnOk.Text = "&OK";
    // 
    // bnCancel
    // 
    this.bnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
    this.bnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    this.bnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.bnCancel.Location = new System.Drawing.Point(264, 358);
    this.bnCancel.Name = "bnCancel";
    this.bnCancel.Size = new System.Drawing.Size(80, 25);
    this.bnCancel.TabIndex = 4;
    this.bnCancel.Text = "Cance&l";
    // 
    // txIgnoreDocuments
    // 
    this.txIgnoreDocuments.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
    this.txIgnoreDocuments.Location = new System.Drawing.Point(8, 25);
    this.txIgnoreDocuments.Multiline = true;
    this.txIgnoreDocuments.Name = "txIgnoreDocuments";
    this.txIgnoreDocuments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
    this.txIgnoreDocuments.Size = new System.Drawing.Size(336, 144);
    this.txIgnoreDocuments.TabIndex = 1;
    // 
    // txIgnoreFolders
    // 
    this.txIgnoreFolders.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
    this.txIgnoreFolders.Location = new System.Drawing.Point(8, 192);
    this.txIgnoreFolders.Multiline = true;
    this.txIgnoreFolders.Name = "txIgnoreFolders";
    this.txIgnoreFolders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
    this.txIgnoreFolders.Size = new System.Drawing.Size(336, 152);
    this.txIgnoreFolders.TabIndex = 2;
    // 
    // TextInputDialog
    // 
    this.CancelButton = this.bnCancel;
    this.ClientSize = new System.Drawing.Size(352, 389);
    this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                this.txIgnoreFolders,
                                                                this.txIgnoreDocuments,
                                                                this.lbFolders,
                                                                this.lbDocuments,
                                                                this.bnCancel,
                                                                this.bnOk});
    this.MinimumSize = new System.Drawing.Size(360, 416);
    this.ShowIcon = false;
    this.Name = "CodeViewOptionsDialog";
    this.Text = "Folder Compare Options";
    this.ResumeLayout(false);
  } 
}
