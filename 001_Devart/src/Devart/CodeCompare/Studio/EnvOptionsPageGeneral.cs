/*
 * Options page for the general settings: shell integration, the standalone-window choice, quick
 * binary comparison, update checks, the status bar, closing with Esc, the default language and the
 * skin. LoadToOptionsControl fills both combo boxes and sets every control from a
 * FileCompareOptionGroup. ApplyChanges writes the values back before calling the base. Two
 * settings are enums kept in fields rather than read from their check boxes, and the check box
 * handlers update those fields. If the group isn't a FileCompareOptionGroup, the controls stay at
 * their defaults and nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.CodeCompare.Ipc;

using Devart.Shell;
using Devart.Shell.Utils;

using Devart.CodeCompare.Studio;
using Devart.Shell.Controls;

using Devart.IoC;
using System.Linq;

namespace Devart.CodeCompare.Studio
{
	public class EnvOptionsPageGeneral : ShellOptionsPageBase
	{
		private FileCompareOptionGroup shellOptionsGroup;

		private Label lbSettings;
		private LineControl lbSettingsPan;
		private CheckBox chkUseShellExtension;
		private CheckBox chkAlwaysUseStandalone;
		private CheckBox chkCheckUpdatesOnStartup;
		private CheckBox chkShowStatusBar;
		private CheckBox chkCloseWindowsWithEsc;
		private Label lbDefaultLanguage;
		private CheckBox chkUseBinaryQuickComparisonBeforeOpen;
		private ComboBox cbDefaultLanguage;
		private Label lbSkin;
		private ComboBox cbSkin;
		/// <summary>
		/// Held separately because the box shows only None versus not None, while the option stores
		/// the full enum value.
		/// </summary>
		private ClosingByEscBehavior closingByEscBehavior;
		/// <summary>
		/// Held separately; the box only tells AlwaysUseStandalone apart from the other values.
		/// </summary>
		private EnvironmentChoiceBehavior environmentChoiceBehavior;
		
		public EnvOptionsPageGeneral( string optionsGroupId ) : base( optionsGroupId )
		{
			InitializeComponent();
		}

        /// <summary>
        /// Maps the skin names in cbSkin to their VisualStyle values; its four keys are the only
        /// choices the page offers.
        /// </summary>
        private Dictionary<string, VisualStyle> DescriptionToVisualStyle =
            new Dictionary<string, VisualStyle>
                {
                    {StudioConsts.OptionGeneralVisualStyle_Office2007Blue, VisualStyle.Office2007Blue},
                    {StudioConsts.OptionGeneralVisualStyle_Office2007Silver, VisualStyle.Office2007Silver},
                    {StudioConsts.OptionGeneralVisualStyle_Office2007Black, VisualStyle.Office2007Black},
                    {StudioConsts.OptionGeneralVisualStyle_Office2010Blue, VisualStyle.Office2010Blue}
                };

		protected sealed override void LoadToOptionsControl( IOptionGroup optionGroup )
		{
			shellOptionsGroup = optionGroup as FileCompareOptionGroup;
			cbDefaultLanguage.Items.AddRange( LanguageRegistry.GetLanguageNames() );
            cbSkin.Items.AddRange( DescriptionToVisualStyle.Keys.ToArray() );

			if ( shellOptionsGroup != null )
			{
				chkUseShellExtension.Checked = (bool)shellOptionsGroup.GetValue( StudioConsts.OptionsUseShellExtensionId );

				environmentChoiceBehavior = (EnvironmentChoiceBehavior)shellOptionsGroup.GetValue( StudioConsts.OptionsEnvironmentChoiceBehavior );
				chkAlwaysUseStandalone.Checked = ( environmentChoiceBehavior == EnvironmentChoiceBehavior.AlwaysUseStandalone );

				chkUseBinaryQuickComparisonBeforeOpen.Checked = (bool)shellOptionsGroup.GetValue( StudioConsts.OptionsUseBinaryQuickComparisonBeforeOpenId );
				chkCheckUpdatesOnStartup.Checked = (bool)shellOptionsGroup.GetValue( StudioConsts.OptionsCheckForUpdatesOnStartupId );
				chkShowStatusBar.Checked = (bool)shellOptionsGroup.GetValue( StudioConsts.OptionsShowFileCompareStatusBarId );
				closingByEscBehavior = (ClosingByEscBehavior)shellOptionsGroup.GetValue( StudioConsts.ClosingByEscBehaviorKey );
				// Any value other than None shows as checked.
				chkCloseWindowsWithEsc.Checked = ( closingByEscBehavior != ClosingByEscBehavior.None ) ;

				cbDefaultLanguage.SelectedItem = (string)shellOptionsGroup.GetValue( StudioConsts.OptionsDefaultLanguageId );

                // A reverse lookup by value; a stored style not in the map gives null and leaves
                // no skin selected.
                cbSkin.SelectedItem = DescriptionToVisualStyle.Keys.FirstOrDefault(key => DescriptionToVisualStyle[key] == (VisualStyle)shellOptionsGroup.GetValue(StudioConsts.OptionsVisualStyleId));
			}
		}

		/// <summary>
		/// The two enum options are saved from their fields, so a stored value the page cannot show
		/// survives unless its box is toggled.
		/// </summary>
		public override void ApplyChanges()
		{
			if ( shellOptionsGroup != null)
			{
				shellOptionsGroup.SetValue( StudioConsts.OptionsUseShellExtensionId, chkUseShellExtension.Checked );
				shellOptionsGroup.SetValue( StudioConsts.OptionsEnvironmentChoiceBehavior, environmentChoiceBehavior );
				shellOptionsGroup.SetValue( StudioConsts.OptionsUseBinaryQuickComparisonBeforeOpenId, chkUseBinaryQuickComparisonBeforeOpen.Checked );
				shellOptionsGroup.SetValue( StudioConsts.OptionsCheckForUpdatesOnStartupId, chkCheckUpdatesOnStartup.Checked );
				shellOptionsGroup.SetValue( StudioConsts.OptionsShowFileCompareStatusBarId, chkShowStatusBar.Checked );
				shellOptionsGroup.SetValue( StudioConsts.ClosingByEscBehaviorKey, closingByEscBehavior );
				shellOptionsGroup.SetValue( StudioConsts.OptionsDefaultLanguageId, cbDefaultLanguage.SelectedItem );

			    VisualStyle visualStyle;
			    // With no skin selected, or an unknown name, the visual style option keeps its
			    // stored value.
			    if (cbSkin.SelectedItem != null && DescriptionToVisualStyle.TryGetValue(cbSkin.SelectedItem.ToString(), out visualStyle))
			    {
			        shellOptionsGroup.SetValue(StudioConsts.OptionsVisualStyleId, visualStyle);
			    }
			}
			base.ApplyChanges ();
		}

		public override string HelpKeyword
		{
			get
			{
				return HelpKeywords.OptionsHelpKey;
			}
		}

		
		/// <summary>
		/// Checked is set in LoadToOptionsControl as well as by the user; while loading is true the
		/// field keeps the value read from the group. Otherwise checking stores AllWindows and
		/// unchecking stores None.
		/// </summary>
		private void CloseWindowsWithEscCheckedChanged(object sender, System.EventArgs e)
		{
			if (!loading)
			{
				closingByEscBehavior = chkCloseWindowsWithEsc.Checked ? ClosingByEscBehavior.AllWindows : ClosingByEscBehavior.None;
			}
		}

		/// <summary>
		/// Under the same loading check, checked maps to AlwaysUseStandalone and unchecked to
		/// CurrentComparison.
		/// </summary>
		private void AlwaysUseStandaloneCheckedChanged(object sender, System.EventArgs e)
		{
			if (!loading)
			{
				environmentChoiceBehavior = chkAlwaysUseStandalone.Checked ? EnvironmentChoiceBehavior.AlwaysUseStandalone : EnvironmentChoiceBehavior.CurrentComparison;
			}

		}

		/// <summary>
		/// Only the Esc and standalone boxes have CheckedChanged handlers; ApplyChanges reads the
		/// other controls directly.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbSettings = new System.Windows.Forms.Label();
			this.lbSettingsPan = new Devart.Shell.Controls.LineControl();
			this.chkUseShellExtension = new System.Windows.Forms.CheckBox();
			this.chkAlwaysUseStandalone = new System.Windows.Forms.CheckBox();
			this.chkCheckUpdatesOnStartup = new System.Windows.Forms.CheckBox();
			this.chkShowStatusBar = new System.Windows.Forms.CheckBox();
			this.chkCloseWindowsWithEsc = new System.Windows.Forms.CheckBox();
			this.lbDefaultLanguage = new System.Windows.Forms.Label();
			this.cbDefaultLanguage = new System.Windows.Forms.ComboBox();
			this.chkUseBinaryQuickComparisonBeforeOpen = new System.Windows.Forms.CheckBox();
			this.lbSkin = new System.Windows.Forms.Label();
			this.cbSkin = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// lbSettings
			// 
			this.lbSettings.AutoSize = true;
			this.lbSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbSettings.Location = new System.Drawing.Point(8, 0);
			this.lbSettings.Name = "lbSettings";
			this.lbSettings.TabIndex = 0;
			this.lbSettings.Text = "Settings";
			// 
			// lbSettingsPan
			// 
			this.lbSettingsPan.Location = new System.Drawing.Point(10, 6);
			this.lbSettingsPan.Name = "lbSettingsPan";
			this.lbSettingsPan.Size = new System.Drawing.Size(421, 2);
			this.lbSettingsPan.Vertical = false;
			// 
			// chkUseShellExtension
			// 
			this.chkUseShellExtension.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseShellExtension.AutoSize = false;
			this.chkUseShellExtension.Location = new System.Drawing.Point(16, 16);
			this.chkUseShellExtension.Name = "chkUseShellExtension";
			this.chkUseShellExtension.Size = new System.Drawing.Size(400, 18);
			this.chkUseShellExtension.TabIndex = 0;
			this.chkUseShellExtension.Text = "Run CodeCompare when Compare menu commands are invoked";
			// 
			// chkAlwaysUseStandalone
			// 
			this.chkAlwaysUseStandalone.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkAlwaysUseStandalone.AutoSize = false;
			this.chkAlwaysUseStandalone.Location = new System.Drawing.Point(16, 40);
			this.chkAlwaysUseStandalone.Name = "chkAlwaysUseStandalone";
			this.chkAlwaysUseStandalone.Size = new System.Drawing.Size(400, 18);
			this.chkAlwaysUseStandalone.TabIndex = 1;
			this.chkAlwaysUseStandalone.Text = "Always create a new window when comparing files or folders";
			this.chkAlwaysUseStandalone.CheckedChanged += new System.EventHandler(this.AlwaysUseStandaloneCheckedChanged);
			// 
			// chkUseBinaryQuickComparisonBeforeOpen
			// 
			this.chkUseBinaryQuickComparisonBeforeOpen.AutoSize = true;
			this.chkUseBinaryQuickComparisonBeforeOpen.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkUseBinaryQuickComparisonBeforeOpen.Location = new System.Drawing.Point(16, 64);
			this.chkUseBinaryQuickComparisonBeforeOpen.Name = "chkUseBinaryQuickComparisonBeforeOpen";
			this.chkUseBinaryQuickComparisonBeforeOpen.Size = new System.Drawing.Size(228, 18);
			this.chkUseBinaryQuickComparisonBeforeOpen.TabIndex = 2;
			this.chkUseBinaryQuickComparisonBeforeOpen.Text = "Use binary comparison to analyze unknown files";
			this.chkUseBinaryQuickComparisonBeforeOpen.UseVisualStyleBackColor = true;
			// 
			// chkCheckUpdatesOnStartup
			// 
			this.chkCheckUpdatesOnStartup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkCheckUpdatesOnStartup.Location = new System.Drawing.Point(16, 88);
			this.chkCheckUpdatesOnStartup.Name = "chkCheckUpdatesOnStartup";
			this.chkCheckUpdatesOnStartup.Size = new System.Drawing.Size(300, 18);
			this.chkCheckUpdatesOnStartup.TabIndex = 3;
			this.chkCheckUpdatesOnStartup.Text = "Automatically check for updates every day";
			// 
			// chkShowStatusBar
			// 
			this.chkShowStatusBar.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowStatusBar.Location = new System.Drawing.Point(16, 112);
			this.chkShowStatusBar.Name = "chkShowStatusBar";
			this.chkShowStatusBar.Size = new System.Drawing.Size(300, 18);
			this.chkShowStatusBar.TabIndex = 4;
			this.chkShowStatusBar.Text = "Display status bar in compare window";
			// 
			// chkCloseWindowsWithEsc
			// 
			this.chkCloseWindowsWithEsc.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkCloseWindowsWithEsc.Location = new System.Drawing.Point(16, 136);
			this.chkCloseWindowsWithEsc.Name = "chkCloseWindowsWithEsc";
			this.chkCloseWindowsWithEsc.Size = new System.Drawing.Size(300, 18);
			this.chkCloseWindowsWithEsc.TabIndex = 5;
			this.chkCloseWindowsWithEsc.Text = "Pressing Esc closes all windows";
			this.chkCloseWindowsWithEsc.CheckedChanged += new System.EventHandler(this.CloseWindowsWithEscCheckedChanged);
			// 
			// lbDefaultLanguage
			// 
			this.lbDefaultLanguage.AutoSize = true;
			this.lbDefaultLanguage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbDefaultLanguage.Location = new System.Drawing.Point(13, 160);
			this.lbDefaultLanguage.Name = "lbDefaultLanguage";
			this.lbDefaultLanguage.Size = new System.Drawing.Size(91, 13);
			this.lbDefaultLanguage.TabIndex = 6;
			this.lbDefaultLanguage.Text = "Default Language";
			// 
			// cbDefaultLanguage
			// 
			this.cbDefaultLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDefaultLanguage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDefaultLanguage.FormattingEnabled = true;
			this.cbDefaultLanguage.Location = new System.Drawing.Point(16, 179);
			this.cbDefaultLanguage.Name = "cbDefaultLanguage";
			this.cbDefaultLanguage.Size = new System.Drawing.Size(110, 21);
			this.cbDefaultLanguage.TabIndex = 7;
			// 
			// lbSkin
			// 
			this.lbSkin.AutoSize = true;
			this.lbSkin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbSkin.Location = new System.Drawing.Point(13, 206);
			this.lbSkin.Name = "lbSkin";
			this.lbSkin.Size = new System.Drawing.Size(91, 13);
			this.lbSkin.TabIndex = 8;
			this.lbSkin.Text = "Skin";
			// 
			// cbSkin
			// 
			this.cbSkin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSkin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSkin.FormattingEnabled = true;
			this.cbSkin.Location = new System.Drawing.Point(16, 225);
			this.cbSkin.Name = "cbSkin";
			this.cbSkin.Size = new System.Drawing.Size(110, 21);
			this.cbSkin.TabIndex = 9;
			// 
			// EnvOptionsPageGeneral
			// 
			this.Controls.Add(this.chkUseBinaryQuickComparisonBeforeOpen);
			this.Controls.Add(this.lbSettings);
			this.Controls.Add(this.lbSettingsPan);
			this.Controls.Add(this.chkUseShellExtension);
			this.Controls.Add(this.chkAlwaysUseStandalone);
			this.Controls.Add(this.chkCheckUpdatesOnStartup);
			this.Controls.Add(this.chkShowStatusBar);
			this.Controls.Add(this.chkCloseWindowsWithEsc);
			this.Controls.Add(this.lbDefaultLanguage);
			this.Controls.Add(this.cbDefaultLanguage);
			this.Controls.Add(this.lbSkin);
			this.Controls.Add(this.cbSkin);
			this.Name = "EnvOptionsPageGeneral";
			this.Size = new System.Drawing.Size(434, 313);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
