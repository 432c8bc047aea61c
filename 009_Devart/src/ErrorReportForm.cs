/*
 * Builds and fills an error dialog. The constructor picks the header and message text by whether
 * the error is fatal, sets the restart option and icon, and turns part of the details label text
 * into a clickable link. The dialog ends with Yes or No from the two buttons, or Cancel on Escape,
 * and callers then read the two check boxes through IsRestartChecked and IsSendReportChecked.
 * Clicking the link opens the supplied ReportDialog, owned by this form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

internal sealed class ErrorReportForm : Form
{
    private ReportDialog reportDialog;
    private Button yesButton;
    private Button noButton;
    private Label headerLabel;
    private Label improveTitleLabel;
    private Label improveLabel;
    private PictureBox iconPictureBox;
    private CheckBox restartCheckBox;
    private Label messageLabel;
    private LinkLabel detailsLinkLabel;
    private Label headerBackgroundLabel;
    private Devart.Shell.Controls.LineControl separatorLine;
    private CheckBox sendReportCheckBox;
    private Container components;

    public ErrorReportForm(string applicationName, string caption, ReportDialog reportDialog, bool isFatal, bool restart, Image icon)
    {
        InitializeComponent();
        headerLabel.Font = Devart.MiscUtils.FontTahomaBold;
        improveTitleLabel.Font = Devart.MiscUtils.FontTahomaBold;
        this.reportDialog = reportDialog;

        // A fatal error gets the fatal header and the apology text; any other error gets the plain
        // header and the restart warning. Both headers are formatted with caption.
        if (isFatal)
        {
            headerLabel.Text = string.Format(CultureInfo.CurrentCulture, Devart.StringsRes.ErrorReportForm_FatalErrorHeader, caption);
            messageLabel.Text = Devart.StringsRes.ErrorReportForm_Apologize;
        }
        else
        {
            headerLabel.Text = string.Format(CultureInfo.CurrentCulture, Devart.StringsRes.ErrorReportForm_ErrorHeader, caption);
            messageLabel.Text = Devart.StringsRes.ErrorReportForm_RestartWarning;
        }

        restartCheckBox.Text = string.Format(Devart.StringsRes.ErrorReportForm_Restart, applicationName);
        restartCheckBox.Checked = restart;
        improveLabel.Text = string.Format(CultureInfo.CurrentCulture, Devart.StringsRes.ErrorReportForm_Improve, caption);

        // Must follow InitializeComponent, which sets the label text that this method parses.
        SetUpDetailsLink();

        this.Text = caption;
        iconPictureBox.Image = icon;
    }

    /// <summary>
    /// Finds a start marker, removes it, finds an end marker in the shortened text, removes that
    /// too, and links the span between them. For example, start at 10 and end found at 17 gives a
    /// 7-character link from index 10. The removed lengths are fixed at 3 and 4, so they must match
    /// the markers' lengths. If either marker is missing, the text stays partly or wholly unchanged
    /// and no link is added.
    /// </summary>
    private void SetUpDetailsLink()
    {
        int linkStart = detailsLinkLabel.Text.IndexOf(StringResolver.DecodeString(-1947978182), StringComparison.InvariantCultureIgnoreCase);
        if (linkStart < 0)
            return;

        detailsLinkLabel.Text = detailsLinkLabel.Text.Remove(linkStart, 3);
        int linkEnd = detailsLinkLabel.Text.IndexOf(StringResolver.DecodeString(-1947978236), StringComparison.InvariantCultureIgnoreCase);
        if (linkEnd < 0)
            return;

        detailsLinkLabel.Text = detailsLinkLabel.Text.Remove(linkEnd, 4);
        detailsLinkLabel.Links.Add(linkStart, linkEnd - linkStart);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    public bool IsRestartChecked()
    {
        return restartCheckBox.Checked;
    }

    public bool IsSendReportChecked()
    {
        return sendReportCheckBox.Checked;
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        if (keyData == Keys.Escape)
        {
            // Escape closes with Cancel. With ControlBox off there is no title-bar close button,
            // so this is the only way out besides Yes and No.
            DialogResult = DialogResult.Cancel;
            return true;
        }
        return base.ProcessDialogKey(keyData);
    }

    private void InitializeComponent()
    {
        this.iconPictureBox = new PictureBox();
        this.yesButton = new Button();
        this.noButton = new Button();
        this.headerLabel = new Label();
        this.messageLabel = new Label();
        this.restartCheckBox = new CheckBox();
        this.improveTitleLabel = new Label();
        this.improveLabel = new Label();
        this.detailsLinkLabel = new LinkLabel();
        this.headerBackgroundLabel = new Label();
        this.separatorLine = new Devart.Shell.Controls.LineControl();
        this.sendReportCheckBox = new CheckBox();
        ((ISupportInitialize)this.iconPictureBox).BeginInit();
        this.SuspendLayout();
        //
        // iconPictureBox
        //
        this.iconPictureBox.BackColor = SystemColors.Window;
        this.iconPictureBox.Location = new Point(352, 8);
        this.iconPictureBox.Name = StringResolver.DecodeString(-1947978225);
        this.iconPictureBox.Size = new Size(48, 48);
        this.iconPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
        this.iconPictureBox.TabIndex = 0;
        this.iconPictureBox.TabStop = false;
        //
        // yesButton
        //
        this.yesButton.DialogResult = DialogResult.Yes;
        this.yesButton.FlatStyle = FlatStyle.System;
        this.yesButton.Location = new Point(160, 240);
        this.yesButton.Name = StringResolver.DecodeString(-1947978211);
        this.yesButton.Size = new Size(115, 25);
        this.yesButton.TabIndex = 3;
        this.yesButton.Text = StringResolver.DecodeString(-1947978134);
        //
        // noButton
        //
        this.noButton.DialogResult = DialogResult.No;
        this.noButton.FlatStyle = FlatStyle.System;
        this.noButton.Location = new Point(285, 240);
        this.noButton.Name = StringResolver.DecodeString(-1947978173);
        this.noButton.Size = new Size(115, 25);
        this.noButton.TabIndex = 4;
        this.noButton.Text = StringResolver.DecodeString(-1947978156);
        //
        // headerLabel
        //
        this.headerLabel.BackColor = SystemColors.Window;
        this.headerLabel.FlatStyle = FlatStyle.System;
        this.headerLabel.Location = new Point(15, 8);
        this.headerLabel.Name = StringResolver.DecodeString(-1947978074);
        this.headerLabel.Size = new Size(313, 48);
        this.headerLabel.TabIndex = 4;
        this.headerLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // messageLabel
        //
        this.messageLabel.FlatStyle = FlatStyle.System;
        this.messageLabel.Location = new Point(22, 72);
        this.messageLabel.Name = StringResolver.DecodeString(-1947978059);
        this.messageLabel.Size = new Size(378, 30);
        this.messageLabel.TabIndex = 5;
        //
        // restartCheckBox
        //
        this.restartCheckBox.FlatStyle = FlatStyle.System;
        this.restartCheckBox.Location = new Point(22, 107);
        this.restartCheckBox.Name = StringResolver.DecodeString(-1947978106);
        this.restartCheckBox.Size = new Size(266, 23);
        this.restartCheckBox.TabIndex = 0;
        //
        // improveTitleLabel
        //
        this.improveTitleLabel.AutoSize = true;
        this.improveTitleLabel.FlatStyle = FlatStyle.System;
        this.improveTitleLabel.Location = new Point(22, 135);
        this.improveTitleLabel.Name = StringResolver.DecodeString(-1947978089);
        this.improveTitleLabel.Size = new Size(182, 13);
        this.improveTitleLabel.TabIndex = 7;
        this.improveTitleLabel.Text = StringResolver.DecodeString(-1947978012);
        //
        // improveLabel
        //
        this.improveLabel.FlatStyle = FlatStyle.System;
        this.improveLabel.Location = new Point(22, 152);
        this.improveLabel.Name = StringResolver.DecodeString(-1947978031);
        this.improveLabel.Size = new Size(362, 26);
        this.improveLabel.TabIndex = 8;
        //
        // detailsLinkLabel
        //
        this.detailsLinkLabel.AutoSize = true;
        this.detailsLinkLabel.FlatStyle = FlatStyle.System;
        this.detailsLinkLabel.Location = new Point(22, 216);
        this.detailsLinkLabel.Name = StringResolver.DecodeString(-1947978463);
        this.detailsLinkLabel.Size = new Size(312, 13);
        this.detailsLinkLabel.TabIndex = 2;
        this.detailsLinkLabel.TabStop = true;
        this.detailsLinkLabel.Text = StringResolver.DecodeString(-1947978445);
        this.detailsLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.DetailsLinkLabel_LinkClicked);
        //
        // headerBackgroundLabel
        //
        this.headerBackgroundLabel.BackColor = SystemColors.Window;
        this.headerBackgroundLabel.FlatStyle = FlatStyle.System;
        this.headerBackgroundLabel.Location = new Point(0, 0);
        this.headerBackgroundLabel.Name = StringResolver.DecodeString(-1947978375);
        this.headerBackgroundLabel.Size = new Size(416, 60);
        this.headerBackgroundLabel.TabIndex = 11;
        //
        // separatorLine
        //
        this.separatorLine.BackColor = SystemColors.Window;
        this.separatorLine.BorderStyle = BorderStyle.Fixed3D;
        this.separatorLine.FlatStyle = FlatStyle.System;
        this.separatorLine.Location = new Point(0, 60);
        this.separatorLine.Name = StringResolver.DecodeString(-1947978423);
        this.separatorLine.Size = new Size(416, 2);
        this.separatorLine.TabIndex = 2;
        this.separatorLine.Vertical = false;
        //
        // sendReportCheckBox
        //
        this.sendReportCheckBox.Checked = true;
        this.sendReportCheckBox.CheckState = CheckState.Checked;
        this.sendReportCheckBox.FlatStyle = FlatStyle.System;
        this.sendReportCheckBox.Location = new Point(22, 184);
        this.sendReportCheckBox.Name = StringResolver.DecodeString(-1947978408);
        this.sendReportCheckBox.Size = new Size(266, 23);
        this.sendReportCheckBox.TabIndex = 1;
        this.sendReportCheckBox.Text = StringResolver.DecodeString(-1947978326);
        //
        // ErrorReportForm
        //
        this.AcceptButton = this.noButton;
        this.AutoScaleDimensions = new SizeF(96f, 96f);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.ClientSize = new Size(410, 271);
        this.ControlBox = false;
        this.Controls.Add(this.sendReportCheckBox);
        this.Controls.Add(this.separatorLine);
        this.Controls.Add(this.detailsLinkLabel);
        this.Controls.Add(this.improveLabel);
        this.Controls.Add(this.improveTitleLabel);
        this.Controls.Add(this.restartCheckBox);
        this.Controls.Add(this.messageLabel);
        this.Controls.Add(this.headerLabel);
        this.Controls.Add(this.noButton);
        this.Controls.Add(this.yesButton);
        this.Controls.Add(this.iconPictureBox);
        this.Controls.Add(this.headerBackgroundLabel);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringResolver.DecodeString(-1947978352);
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Closing += new CancelEventHandler(this.ErrorReportForm_Closing);
        this.Load += new EventHandler(this.ErrorReportForm_Load);
        ((ISupportInitialize)this.iconPictureBox).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private void ErrorReportForm_Closing(object sender, CancelEventArgs e)
    {
        reportDialog = null;
    }

    private void ErrorReportForm_Load(object sender, EventArgs e)
    {
        // Focus starts on the restart box rather than on a button, and AcceptButton makes Enter
        // choose No.
        this.ActiveControl = restartCheckBox;
    }

    private void DetailsLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        reportDialog.ShowDialog(this);
    }
}
