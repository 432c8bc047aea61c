/*
 * Builds and shows a modal About dialog from a set of product values. A caller fills
 * AboutFormInitParameters directly, or gets it from FromProductInfo, and then calls Show. The
 * constructor creates the designer controls and swaps in localized resource text. It then formats
 * the title and version. Depending on which values are present, it shows, hides or moves the
 * optional rows: localization, build status, forum link, and the licensed-to and machine-info rows
 * driven by Reserved1. Clicking a link passes that link's stored target either to a helper or to
 * the shell.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart
{
  /// <summary>
  /// Displays information about the application.
  /// </summary>
  public class AboutForm : Form
  {
    #region Private fields
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Button btOk;
    private System.Windows.Forms.Label lbVersion;
    private System.Windows.Forms.Label lbBuildDate;
    private System.Windows.Forms.Label lbWeb;
    private System.Windows.Forms.LinkLabel lbWebLink;
    private System.Windows.Forms.Label lbSupport;
    private System.Windows.Forms.LinkLabel lbSupportLink;
    private System.Windows.Forms.LinkLabel lbForumLink;
    private System.Windows.Forms.LinkLabel lbAdditionalInfo;
    private System.Windows.Forms.Label lbWarning;
    private System.Windows.Forms.Label lbStatus;
    private System.Windows.Forms.Label lbCurrentMachineInfo;
    private System.Windows.Forms.Label lbLicensedTo;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.PictureBox pbLogo;
    private Label lbName;
    #endregion

    #region Ctors
    /// <summary>
    /// The steps run in a fixed order. InitializeComponent creates the controls, and
    /// SetLocalization overwrites their designer text with resource strings. Only after that are
    /// the title and the version label used as format strings, so their resource text must contain
    /// a {0} placeholder.
    /// </summary>
    private AboutForm(ref AboutFormInitParameters parameters)
    {
      InitializeComponent();
      SetLocalization();
      SetFonts();
      Text = string.Format(Text, parameters.ProductTitle);

      this.lbName.Text = parameters.ProductFullName;

      // A localization credit line is created at run time only when a localization string is
      // given. It is placed at (92, 48) on the version row and gets its font after it has been
      // added to the form.
      if (!string.IsNullOrEmpty(parameters.Localization))
      {
        Label lbLocalization = new Label();
        lbLocalization.AutoSize = true;
        lbLocalization.ForeColor = Color.RoyalBlue;
        lbLocalization.TabStop = false;
        lbLocalization.Text = "Localization: " + parameters.Localization;

        SuspendLayout();
        lbLocalization.Location = new System.Drawing.Point(92, 48);
        Controls.Add(lbLocalization);
        ResumeLayout(false);
        MiscUtils.FixFPU();

        lbLocalization.Font = FontHelper.CreateFont("Tahoma", 10);
      }

      lbWebLink.Text = parameters.ProductPageTitle;
      // The link spans the whole label text and stores the product page as LinkData, which
      // LinkClicked reads back when the label is clicked.
      lbWebLink.Links.Add(0, lbWebLink.Text.Length, parameters.ProductPage);

      lbSupportLink.Text = parameters.SupportTitle;
      lbSupportLink.Links.Add(0, lbSupportLink.Text.Length, parameters.Support);

      if (!string.IsNullOrEmpty(parameters.ForumAddress))
      {
        lbForumLink.Links.Add(0, lbForumLink.Text.Length, parameters.ForumAddress);
        lbForumLink.Visible = true;
      }

      if (!string.IsNullOrEmpty(parameters.Status))
      {
        lbStatus.Visible = true;
        lbStatus.Text = parameters.Status;
      }

      Version ver = parameters.ProductVersion;
      string fullVersionStr = string.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
      if (ver.Revision != 0)
        fullVersionStr += ".0" + ver.Revision;

      lbVersion.Text = String.Format(lbVersion.Text, fullVersionStr);

      SuspendLayout();

      if (!string.IsNullOrEmpty(parameters.Status))
      {
        // With a status, the status label first takes the version label's position. The next line
        // then moves it 10 pixels to the right of the version text on the same row. Without a
        // status it stays hidden, so the move has no visible effect.
        lbStatus.Location = lbVersion.Location;
      }

      lbStatus.Left = lbVersion.Right + 10;

      // With large system fonts, the warning text gains 16 pixels by moving its top up while its
      // bottom edge stays put, and the form is widened by 20 pixels.
      if (MiscUtils.SystemHasLargeFonts)
      {
        lbWarning.Top -= 16;
        lbWarning.Height += 16;
        Width += 20;
      }
      ResumeLayout(false);

      // The machine-info, licensed-to and additional-info rows appear only when Reserved1 is
      // non-zero. Otherwise AccessInfoHide closes the gap they would leave. All three texts come
      // from resource strings looked up through StringResourceAttribute.
      if (parameters.Reserved1 != 0)
      {
        string str = new StringResourceAttribute(typeof(SR), System.Text.Encoding.UTF8.GetString(Convert.FromBase64String("AHwBAAAA"))).GetValue();

        // The resource text receives Reserved2 as {0} and Reserved1 as {1}. Through
        // FromProductInfo, a packed status of 0x00020007 gives Reserved1 2 and Reserved2 7.
        lbCurrentMachineInfo.Text = string.Format(str, parameters.Reserved2, parameters.Reserved1);
        lbCurrentMachineInfo.Visible = true;

        lbLicensedTo.Text = new StringResourceAttribute(typeof(SR), System.Text.Encoding.UTF8.GetString(Convert.FromBase64String("ZAcBAAAA"))).GetValue();
        lbLicensedTo.Visible = true;

        string accessAdditionalInfo = new StringResourceAttribute(typeof(SR), System.Text.Encoding.UTF8.GetString(Convert.FromBase64String("BwQBAAAA"))).GetValue();
        lbAdditionalInfo.Text = accessAdditionalInfo;
        lbAdditionalInfo.Links.Add(0, lbAdditionalInfo.Text.Length, parameters.AdditionalInfo);
        lbAdditionalInfo.Visible = true;

        SuspendLayout();
        // Both labels start at (96, 72). The machine-info label is moved to 10 pixels past the
        // right edge of the licensed-to text, so the two share one row.
        lbCurrentMachineInfo.Location = new Point(lbLicensedTo.Right + 10, lbLicensedTo.Top);
        ResumeLayout(false);
      }
      else
        AccessInfoHide();

      if (string.IsNullOrEmpty(parameters.Copyright))
        lbBuildDate.Text = new StringResourceAttribute(typeof(SR), System.Text.Encoding.UTF8.GetString(Convert.FromBase64String("QwMFAAAA"))).GetValue();
      else
        lbBuildDate.Text = parameters.Copyright;

      pbLogo.Image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.CodeCompare.Resources.Dbl.Info.gif"));
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Shows About Dialog
    /// </summary>
    public static void Show(ref AboutFormInitParameters parameters)
    {
      AboutForm dialog = new AboutForm(ref parameters);
      dialog.ShowDialog();
    }
    #endregion

    #region IDisposable Members
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    /// <summary>
    /// Setting Handled before the base call keeps the help request from being passed on to a parent
    /// control after HelpRequested subscribers have run.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs hlpevent)
    {
      hlpevent.Handled = true;
      base.OnHelpRequested(hlpevent);
    }

    /// <summary>
    /// Moves the build-date, web, support and forum rows up by 24 pixels into the space of the
    /// hidden licence row. For example, the build date goes from y = 96 to y = 72, the row the
    /// licence labels would use.
    /// </summary>
    private void AccessInfoHide()
    {
      SuspendLayout();
      lbBuildDate.Top -= 24;
      lbWeb.Top -= 24;
      lbWebLink.Top -= 24;
      lbSupport.Top -= 24;
      lbSupportLink.Top -= 24;
      lbForumLink.Top -= 24;
      ResumeLayout(false);
    }

    private void SetFonts()
    {
      this.Font = MiscUtils.FontTahoma;
      MiscUtils.FixFPU();
      Font fontTahomaNormal = new Font("Tahoma", 8, FontStyle.Regular, GraphicsUnit.Point);
      lbVersion.Font = fontTahomaNormal;
      lbBuildDate.Font = fontTahomaNormal;
      lbWeb.Font = fontTahomaNormal;
      lbSupport.Font = fontTahomaNormal;
      MiscUtils.FixFPU();
      lbWarning.Font = new Font("Tahoma", 7, FontStyle.Regular, GraphicsUnit.Point);
      lbStatus.Font = MiscUtils.FontTahomaBold;
      MiscUtils.FixFPU();
      lbName.Font = FontHelper.CreateFont("Tahoma", 14.25f);
      MiscUtils.FixFPU();
    }

    private void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      MiscUtils.OpenLinkNewWindow(e.Link.LinkData.ToString());
      e.Link.Visited = true;
    }

    /// <summary>
    /// Only the support link uses this handler. Its LinkData string goes to Process.Start with
    /// UseShellExecute, so the shell chooses the program registered for that target. If
    /// Process.Start throws, the link is left unmarked.
    /// </summary>
    private void LinkClicked2(object sender, LinkLabelLinkClickedEventArgs e)
    {
      ProcessStartInfo psi = new ProcessStartInfo(e.Link.LinkData.ToString());
      psi.UseShellExecute = true;

      Process.Start(psi);
      e.Link.Visited = true;
    }

    private void InitializeComponent()
    {
      this.lbName = new System.Windows.Forms.Label();
      this.btOk = new System.Windows.Forms.Button();
      this.lbVersion = new System.Windows.Forms.Label();
      this.lbBuildDate = new System.Windows.Forms.Label();
      this.lbWeb = new System.Windows.Forms.Label();
      this.lbWebLink = new System.Windows.Forms.LinkLabel();
      this.lbWarning = new System.Windows.Forms.Label();
      this.lbSupport = new System.Windows.Forms.Label();
      this.lbSupportLink = new System.Windows.Forms.LinkLabel();
      this.lbForumLink = new System.Windows.Forms.LinkLabel();
      this.lbAdditionalInfo = new System.Windows.Forms.LinkLabel();
      this.lbStatus = new System.Windows.Forms.Label();
      this.lbLicensedTo = new System.Windows.Forms.Label();
      this.lbCurrentMachineInfo = new System.Windows.Forms.Label();
      this.pbLogo = new System.Windows.Forms.PictureBox();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      //
      // lbName
      //
      this.lbName.AutoSize = true;
      this.lbName.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbName.ForeColor = System.Drawing.Color.RoyalBlue;
      this.lbName.Location = new System.Drawing.Point(80, 16);
      this.lbName.Size = new System.Drawing.Size(149, 22);
      this.lbName.TabIndex = 0;
      this.lbName.Text = "Devart Code Compare";
      //
      // btOk
      //
      this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btOk.Location = new System.Drawing.Point(405, 296);
      this.btOk.Size = new System.Drawing.Size(75, 25);
      this.btOk.TabIndex = 2;
      this.btOk.Text = "OK";
      //
      // lbVersion
      //
      this.lbVersion.AutoSize = true;
      this.lbVersion.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbVersion.Location = new System.Drawing.Point(96, 48);
      this.lbVersion.Size = new System.Drawing.Size(68, 13);
      this.lbVersion.TabIndex = 1;
      this.lbVersion.Text = "Version {0}";
      //
      // lbBuildDate
      //
      this.lbBuildDate.AutoSize = true;
      this.lbBuildDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbBuildDate.Location = new System.Drawing.Point(96, 96);
      this.lbBuildDate.Size = new System.Drawing.Size(270, 13);
      this.lbBuildDate.TabIndex = 1;
      //
      // lbWeb
      //
      this.lbWeb.AutoSize = true;
      this.lbWeb.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbWeb.Location = new System.Drawing.Point(96, 120);
      this.lbWeb.Size = new System.Drawing.Size(32, 16);
      this.lbWeb.TabIndex = 1;
      this.lbWeb.Text = "Web:";
      //
      // lbWebLink
      //
      this.lbWebLink.AutoSize = true;
      this.lbWebLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbWebLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.lbWebLink.Location = new System.Drawing.Point(160, 120);
      this.lbWebLink.Size = new System.Drawing.Size(133, 14);
      this.lbWebLink.TabIndex = 3;
      this.lbWebLink.TabStop = true;
      this.lbWebLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
      //
      // lbWarning
      //
      this.lbWarning.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbWarning.Location = new System.Drawing.Point(80, 226);
      this.lbWarning.Size = new System.Drawing.Size(390, 56);
      this.lbWarning.TabIndex = 1;
      this.lbWarning.Text = "This computer program is protected by copyright law and international treaties. U" +
    "nauthorized reproduction or distribution of this program, or any portion of it, " +
    "may result in severe civil and criminal penalties, and will be prosecuted to the" +
    " maximum extent possible under the law.";
      //
      // lbSupport
      //
      this.lbSupport.AutoSize = true;
      this.lbSupport.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbSupport.Location = new System.Drawing.Point(96, 144);
      this.lbSupport.Size = new System.Drawing.Size(40, 16);
      this.lbSupport.TabIndex = 1;
      this.lbSupport.Text = "Email:";
      //
      // lbSupportLink
      //
      this.lbSupportLink.AutoSize = true;
      this.lbSupportLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbSupportLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.lbSupportLink.Location = new System.Drawing.Point(160, 144);
      this.lbSupportLink.Size = new System.Drawing.Size(110, 14);
      this.lbSupportLink.TabIndex = 3;
      this.lbSupportLink.TabStop = true;
      this.lbSupportLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked2);
      //
      // lbForumLink
      //
      this.lbForumLink.AutoSize = true;
      this.lbForumLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbForumLink.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.lbForumLink.Location = new System.Drawing.Point(160, 168);
      this.lbForumLink.Size = new System.Drawing.Size(110, 14);
      this.lbForumLink.TabIndex = 3;
      this.lbForumLink.TabStop = true;
      this.lbForumLink.Visible = false;
      this.lbForumLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
      this.lbForumLink.Text = "forum.devart.com";
      //
      // lbAdditionalInfo
      //
      this.lbAdditionalInfo.AutoSize = true;
      this.lbAdditionalInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbAdditionalInfo.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.lbAdditionalInfo.Location = new System.Drawing.Point(160, 192);
      this.lbAdditionalInfo.Size = new System.Drawing.Size(110, 14);
      this.lbAdditionalInfo.TabIndex = 3;
      this.lbAdditionalInfo.TabStop = true;
      this.lbAdditionalInfo.Visible = false;
      this.lbAdditionalInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
      //
      // lbStatus
      //
      this.lbStatus.AutoSize = true;
      this.lbStatus.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbStatus.ForeColor = System.Drawing.Color.Red;
      this.lbStatus.Location = new System.Drawing.Point(187, 48);
      this.lbStatus.Size = new System.Drawing.Size(30, 14);
      this.lbStatus.TabIndex = 20;
      this.lbStatus.Visible = false;
      //
      // lbLicensedTo
      //
      this.lbLicensedTo.AutoSize = true;
      this.lbLicensedTo.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbLicensedTo.Location = new System.Drawing.Point(96, 72);
      this.lbLicensedTo.Size = new System.Drawing.Size(75, 14);
      this.lbLicensedTo.TabIndex = 21;
      this.lbLicensedTo.Visible = false;
      //
      // lbCurrentMachineInfo
      //
      this.lbCurrentMachineInfo.AutoSize = true;
      this.lbCurrentMachineInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbCurrentMachineInfo.ForeColor = System.Drawing.Color.Red;
      this.lbCurrentMachineInfo.Location = new System.Drawing.Point(96, 72);
      this.lbCurrentMachineInfo.Size = new System.Drawing.Size(75, 14);
      this.lbCurrentMachineInfo.TabIndex = 22;
      this.lbCurrentMachineInfo.Visible = false;
      //
      // pbLogo
      //
      this.pbLogo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pbLogo.Location = new System.Drawing.Point(8, 8);
      this.pbLogo.Size = new System.Drawing.Size(60, 266);
      this.pbLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbLogo.TabIndex = 23;
      this.pbLogo.TabStop = false;
      //
      // label1
      //
      this.label1.Location = new System.Drawing.Point(8, 284);
      this.label1.Size = new System.Drawing.Size(472, 2);
      //
      // AboutForm
      //
      this.AcceptButton = this.btOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.btOk;
      this.ClientSize = new System.Drawing.Size(490, 332);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.pbLogo);
      this.Controls.Add(this.lbCurrentMachineInfo);
      this.Controls.Add(this.btOk);
      this.Controls.Add(this.lbStatus);
      this.Controls.Add(this.lbWebLink);
      this.Controls.Add(this.lbName);
      this.Controls.Add(this.lbVersion);
      this.Controls.Add(this.lbLicensedTo);
      this.Controls.Add(this.lbWeb);
      this.Controls.Add(this.lbSupportLink);
      this.Controls.Add(this.lbSupport);
      this.Controls.Add(this.lbForumLink);
      this.Controls.Add(this.lbAdditionalInfo);
      this.Controls.Add(this.lbWarning);
      this.Controls.Add(this.lbBuildDate);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Text = "About {0}";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Replaces designer texts with resource strings. The constructor uses the version and title
    /// strings as format templates right after this call.
    /// </summary>
    private void SetLocalization()
    {
      lbName.Text = SR.AboutForm_lbName_Text;
      btOk.Text = SR.AboutForm_btOk_Text;
      lbVersion.Text = SR.AboutForm_lbVersion_Text;
      lbWeb.Text = SR.AboutForm_lbWeb_Text;
      lbWarning.Text = SR.AboutForm_lbWarning_Text;
      lbSupport.Text = SR.AboutForm_lbSupport_Text;
      lbForumLink.Text = SR.AboutForm_lbForumAddress_Text;

      Text = SR.AboutForm_this_Text;
    }
  }

  public struct AboutFormInitParameters
  {
    public string ProductTitle;
    public string ProductFullName;
    public string Edition;
    public string Localization;
    public string Status;
    public Version ProductVersion;
    public string ForumAddress;
    public string ProductPageTitle;
    public string ProductPage;
    public string SupportTitle;
    public string Support;
    public int Reserved1;
    public int Reserved2;
    public string AdditionalInfo;
    public string Copyright;
    public Image Image;

    public static AboutFormInitParameters FromProductInfo(IProductInfo productInfo)
    {
      AboutFormInitParameters result = new AboutFormInitParameters();

      result.ProductTitle = productInfo.GetString(ProductInfoString.Title);
      result.ProductFullName = result.ProductTitle;
      result.ProductVersion = productInfo.Version;
      result.Status = MiscUtils.BuildTypeToString(productInfo.BuildType, false);
      result.Edition = productInfo.GetString(ProductInfoString.Edition);
      result.ForumAddress = productInfo.GetString(ProductInfoString.ForumAddress);
      result.ProductPageTitle = productInfo.GetString(ProductInfoString.ProductPageTitle);
      result.ProductPage = productInfo.GetString(ProductInfoString.ProductPage);
      result.SupportTitle = productInfo.GetString(ProductInfoString.SupportEmailTitle);
      result.Support = productInfo.GetString(ProductInfoString.SupportEmail);
      ILaysenseInfo laysenseInfo = productInfo as ILaysenseInfo;
      if (laysenseInfo != null)
      {
        int status = laysenseInfo.LaysenseStatus;
        if (status != 0)
        {
          // The high 16 bits go to Reserved1 and the low 16 bits to Reserved2. A status such as
          // 0x0000FFFF gives Reserved1 0, so the About form still hides the licence rows.
          result.Reserved1 = status >> 16;
          result.Reserved2 = status & 0xffff;
          result.AdditionalInfo = productInfo.GetString(ProductInfoString.UpgradeLink);
        }
      }
      result.Copyright = productInfo.GetString(ProductInfoString.Copyright);
      result.Image = productInfo.GetImage(ProductImage.ProductInfo);

      return result;
    }
  }
}
