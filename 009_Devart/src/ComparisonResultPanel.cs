using System.Windows.Forms;

/// <summary>
/// Shows two read-only texts.
/// </summary>
internal sealed partial class ComparisonResultPanel : Control
{
  public ComparisonResultPanel()
  {
    InitializeComponent();
  }

  #region Public Methods

  /// <summary>
  /// Sets specified string in editor controls.
  /// </summary>
  /// <param name="documents">Documents string to set.</param>
  /// <param name="folders">Folders string to set.</param>
  public void SetTexts(string documents, string folders)
  {
    txIgnoreFolders.Text = folders;
    txIgnoreDocuments.Text = documents;
  }
  #endregion

  #region WinForms Event Handlers
  /// <summary>
  /// Both read-only boxes share this handler, so sender is always a TextBox. Ctrl+A selects its
  /// whole text.
  /// </summary>
  private void Control_KeyDown(object sender, KeyEventArgs e)
  {
    if (e.KeyCode == Keys.A && e.Control)
    {
      ((TextBox)sender).SelectAll();
    }
  }
  #endregion
}
