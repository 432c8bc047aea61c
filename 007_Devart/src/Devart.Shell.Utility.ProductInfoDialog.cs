/*
 * Shows a modal product dialog with a logo, the product name and version, a build line, a message,
 * two link buttons and a close button that dismisses the form only after a five-second countdown.
 * ShowOnce blocks re-entry through the static IsShowing flag and opens the dialog only when the
 * low 16 bits of the current build do not exceed latestBuild. Texts come from
 * Strings.LookupString, and most are then Base64-decoded as UTF-8 by DecodeText. FormClosing
 * cancels every close until OnTimerTick sets DialogResult to OK, so the close button starts the
 * timer rather than closing the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Devart.Shell;

internal sealed class ProductInfoDialog : Form
{
	private const ProductImage LogoImage = (ProductImage)0;

	private const ProductInfoString NameString = (ProductInfoString)0;

	private const ProductInfoString ProductPageString = (ProductInfoString)15;

	private readonly IProductInfo productInfo;

	private int elapsedSeconds;

	private IContainer components;

	private PictureBox logoPictureBox;

	private Label productLabel;

	private Label buildLabel;

	private Label messageLabel;

	private Button productPageButton;

	private Button homePageButton;

	private Button closeButton;

	private Timer countdownTimer;

	private Panel contentPanel;

	/// <summary>
	/// Stays set for the whole of ShowOnce, including the modal ShowDialog, so nested or repeated
	/// calls return at once.
	/// </summary>
	internal static bool IsShowing;

	public ProductInfoDialog(IProductInfo productInfo, int build)
	{
		this.productInfo = productInfo;
		InitializeComponent();
		// Keeps only the low 16 bits, so a build of 196866 (0x30102) shows as 258.
		int buildNumber = build & 65535;
		ApplyTexts(buildNumber);
	}

	public static void ShowOnce(IProductInfo productInfo, int latestBuild, int currentBuild)
	{
		if (IsShowing)
		{
			return;
		}
		IsShowing = true;
		try
		{
			int buildNumber = currentBuild & 65535;
			if (buildNumber <= latestBuild)
			{
				using (ProductInfoDialog dialog = new ProductInfoDialog(productInfo, currentBuild))
				{
					dialog.ShowDialog();
				}
			}
		}
		finally
		{
			IsShowing = false;
		}
	}

	private void ApplyTexts(int build)
	{
		Text = DecodeText(Strings.LookupString(1321386317));
		if (productInfo != null)
		{
			logoPictureBox.Image = productInfo.GetImage(LogoImage);
		}
		AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
		int major = assemblyName.Version.Major;
		string version = major.ToString() + Strings.LookupString(1321389101) + assemblyName.Version.Minor.ToString(Strings.LookupString(1321389798));
		if (productInfo != null)
		{
			productLabel.Text = productInfo.GetString(NameString) + Strings.LookupString(1321386338) + version;
		}
		else
		{
			productLabel.Text = DecodeText(Strings.LookupString(1321386358));
		}
		// A zero build number picks a separate text instead of the formatted build line.
		if (build == 0)
		{
			buildLabel.Text = DecodeText(Strings.LookupString(1321387998));
		}
		else
		{
			buildLabel.Text = string.Format(DecodeText(Strings.LookupString(1321386391)), build);
		}
		messageLabel.Text = DecodeText(Strings.LookupString(1321386440));
		productPageButton.Text = DecodeText(Strings.LookupString(1321386729));
		homePageButton.Text = DecodeText(Strings.LookupString(1321386758));
		closeButton.Text = DecodeText(Strings.LookupString(1321386771));
	}

	private string DecodeText(string encoded)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
	}

	private void UpdateCountdown()
	{
		closeButton.Text = string.Format(DecodeText(Strings.LookupString(1321386788)), 5 - elapsedSeconds);
		closeButton.Update();
	}

	private void OnHomePageClick(object sender, EventArgs e)
	{
		Devart.MiscUtils.OpenLinkNewWindow(DecodeText(Strings.LookupString(1321386890)));
	}

	private void OnCloseClick(object sender, EventArgs e)
	{
		closeButton.Enabled = false;
		// The button moves left by its old width before the width doubles, so its right edge stays
		// put while it widens for the countdown text.
		closeButton.Left -= closeButton.Width;
		closeButton.Width *= 2;
		countdownTimer.Start();
		UpdateCountdown();
	}

	private void OnTimerTick(object sender, EventArgs e)
	{
		// UpdateCountdown shows 5 - elapsedSeconds, so the button reads 5, 4, 3, 2 and 1, and the
		// fifth tick sets DialogResult to OK, which lets FormClosing through and ends ShowDialog.
		if (++elapsedSeconds >= 5)
		{
			countdownTimer.Stop();
			DialogResult = DialogResult.OK;
			return;
		}
		UpdateCountdown();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The logo image comes from productInfo and is disposed together with the form.
			if (logoPictureBox.Image != null)
			{
				logoPictureBox.Image.Dispose();
			}
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new Container();
		logoPictureBox = new PictureBox();
		productLabel = new Label();
		buildLabel = new Label();
		messageLabel = new Label();
		productPageButton = new Button();
		homePageButton = new Button();
		closeButton = new Button();
		countdownTimer = new Timer(components);
		contentPanel = new Panel();
		((ISupportInitialize)logoPictureBox).BeginInit();
		contentPanel.SuspendLayout();
		SuspendLayout();
		logoPictureBox.Location = new Point(3, 3);
		logoPictureBox.Name = Strings.LookupString(1321386971);
		logoPictureBox.Size = new Size(48, 48);
		logoPictureBox.TabIndex = 0;
		logoPictureBox.TabStop = false;
		productLabel.AutoSize = true;
		productLabel.FlatStyle = FlatStyle.System;
		productLabel.Font = new Font(Strings.LookupString(1321389267), 13f, FontStyle.Bold, GraphicsUnit.Point, 204);
		productLabel.Location = new Point(57, 3);
		productLabel.Name = Strings.LookupString(1321386985);
		productLabel.Size = new Size(64, 22);
		productLabel.TabIndex = 1;
		productLabel.Text = Strings.LookupString(1321386985);
		buildLabel.AutoSize = true;
		buildLabel.FlatStyle = FlatStyle.System;
		buildLabel.Font = new Font(Strings.LookupString(1321387004), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
		buildLabel.ForeColor = Color.Red;
		buildLabel.Location = new Point(58, 38);
		buildLabel.Name = Strings.LookupString(1321393169);
		buildLabel.Size = new Size(41, 13);
		buildLabel.TabIndex = 2;
		buildLabel.Text = Strings.LookupString(1321393169);
		messageLabel.BackColor = SystemColors.Control;
		messageLabel.FlatStyle = FlatStyle.System;
		messageLabel.Location = new Point(3, 64);
		messageLabel.Name = Strings.LookupString(1321393188);
		messageLabel.Size = new Size(376, 81);
		messageLabel.TabIndex = 3;
		messageLabel.Text = Strings.LookupString(1321393188);
		productPageButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		productPageButton.FlatStyle = FlatStyle.System;
		productPageButton.Location = new Point(3, 148);
		productPageButton.Name = Strings.LookupString(1321393207);
		productPageButton.Size = new Size(75, 23);
		productPageButton.TabIndex = 5;
		productPageButton.Text = Strings.LookupString(1321393207);
		productPageButton.UseVisualStyleBackColor = true;
		productPageButton.Click += (sender, e) =>
		{
			string link = string.Empty;
			if (productInfo != null)
			{
				link = productInfo.GetString(ProductPageString);
			}
			else
			{
				link = DecodeText(Strings.LookupString(1321386817));
			}
			Devart.MiscUtils.OpenLinkNewWindow(link);
		};
		homePageButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		homePageButton.FlatStyle = FlatStyle.System;
		homePageButton.Location = new Point(84, 148);
		homePageButton.Name = Strings.LookupString(1321393209);
		homePageButton.Size = new Size(75, 23);
		homePageButton.TabIndex = 8;
		homePageButton.Text = Strings.LookupString(1321393209);
		homePageButton.UseVisualStyleBackColor = true;
		homePageButton.Click += OnHomePageClick;
		closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		closeButton.FlatStyle = FlatStyle.System;
		closeButton.Location = new Point(305, 148);
		closeButton.Name = Strings.LookupString(1321393227);
		closeButton.Size = new Size(74, 23);
		closeButton.TabIndex = 9;
		closeButton.Text = Strings.LookupString(1321393227);
		closeButton.UseVisualStyleBackColor = true;
		closeButton.Click += OnCloseClick;
		countdownTimer.Interval = 1000;
		countdownTimer.Tick += OnTimerTick;
		contentPanel.Controls.Add(logoPictureBox);
		contentPanel.Controls.Add(closeButton);
		contentPanel.Controls.Add(productLabel);
		contentPanel.Controls.Add(homePageButton);
		contentPanel.Controls.Add(productPageButton);
		contentPanel.Controls.Add(buildLabel);
		contentPanel.Controls.Add(messageLabel);
		contentPanel.Location = new Point(12, 12);
		contentPanel.Name = Strings.LookupString(1321393245);
		contentPanel.Size = new Size(382, 174);
		contentPanel.TabIndex = 10;
		AutoScaleDimensions = new SizeF(96f, 96f);
		AutoScaleMode = AutoScaleMode.Dpi;
		AutoSize = true;
		ClientSize = new Size(406, 189);
		ControlBox = false;
		Controls.Add(contentPanel);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = Strings.LookupString(1321393248);
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterScreen;
		Text = Strings.LookupString(1321393248);
		FormClosing += (sender, e) =>
		{
			e.Cancel = DialogResult != DialogResult.OK;
		};
		((ISupportInitialize)logoPictureBox).EndInit();
		contentPanel.ResumeLayout(false);
		contentPanel.PerformLayout();
		ResumeLayout(false);
	}
}
