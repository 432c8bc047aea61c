using System.Windows.Forms;
using System.Drawing;

partial class ComparisonResultPanel
{
  #region Private Variables

  /// <summary>
  /// Label control for "Documents to ignore" label.
  /// </summary>
  private Label lbDocuments;

  /// <summary>
  /// Label control for "Folders to ignore" label.
  /// </summary>
  private Label lbFolders;

  /// <summary>
  /// Text box for documents to ignore.
  /// </summary>
  private TextBox txIgnoreDocuments;

  /// <summary>
  /// Text box for folders to ignore.
  /// </summary>
  private TextBox txIgnoreFolders;
  #endregion

  #region InitializeComponent
  /// <summary>
  /// Required method for Designer support - do not modify 
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    this.lbDocuments = new System.Windows.Forms.Label();
    this.lbFolders = new System.Windows.Forms.Label();
    this.txIgnoreDocuments = new System.Windows.Forms.TextBox();
    this.txIgnoreFolders = new System.Windows.Forms.TextBox();
    this.SuspendLayout();
    // 
    // lbDocuments
    // 
    this.lbDocuments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
          | System.Windows.Forms.AnchorStyles.Right)));
    this.lbDocuments.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.lbDocuments.Location = new System.Drawing.Point(10, 8);
    this.lbDocuments.Name = "lbDocuments";
    this.lbDocuments.Size = new System.Drawing.Size(395, 15);
    this.lbDocuments.TabIndex = 1;
    this.lbDocuments.Text = "&Files to ignore\'s extensions (include \'.\', separate with \';\'):";
    // 
    // lbFolders
    // 
    this.lbFolders.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
          | System.Windows.Forms.AnchorStyles.Right)));
    this.lbFolders.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.lbFolders.Location = new System.Drawing.Point(10, 232);
    this.lbFolders.Name = "lbFolders";
    this.lbFolders.Size = new System.Drawing.Size(464, 16);
    this.lbFolders.TabIndex = 3;
    this.lbFolders.Text = "Folders to ig&nore (use path relatives to the base folder, separate with \';\'):";
    // 
    // txIgnoreDocuments
    // 
    this.txIgnoreDocuments.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
          | System.Windows.Forms.AnchorStyles.Left) 
          | System.Windows.Forms.AnchorStyles.Right)));
    this.txIgnoreDocuments.Location = new System.Drawing.Point(8, 24);
    this.txIgnoreDocuments.Multiline = true;
    this.txIgnoreDocuments.Name = "txIgnoreDocuments";
    this.txIgnoreDocuments.ReadOnly = true;
    this.txIgnoreDocuments.ScrollBars = System.Windows.Forms.ScrollBars.Both;
    this.txIgnoreDocuments.Size = new System.Drawing.Size(464, 200);
    this.txIgnoreDocuments.TabIndex = 1;
    this.txIgnoreDocuments.Text = string.Empty;
    this.txIgnoreDocuments.WordWrap = false;
    this.txIgnoreDocuments.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
    // 
    // txIgnoreFolders
    // 
    this.txIgnoreFolders.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
          | System.Windows.Forms.AnchorStyles.Right)));
    this.txIgnoreFolders.Location = new System.Drawing.Point(8, 248);
    this.txIgnoreFolders.Multiline = true;
    this.txIgnoreFolders.Name = "txIgnoreFolders";
    this.txIgnoreFolders.ReadOnly = true;
    this.txIgnoreFolders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
    this.txIgnoreFolders.Size = new System.Drawing.Size(464, 64);
    this.txIgnoreFolders.TabIndex = 2;
    this.txIgnoreFolders.Text = string.Empty;
    this.txIgnoreFolders.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
    // 
    // ComparisonResultPanel
    // 
    this.ClientSize = new System.Drawing.Size(480, 320);
    this.Controls.Add(this.txIgnoreFolders);
    this.Controls.Add(this.txIgnoreDocuments);
    this.Controls.Add(this.lbFolders);
    this.Controls.Add(this.lbDocuments);
    this.Name = "ViewOptions";
    this.ResumeLayout(false);

  }
  #endregion
}
