using System;
using Devart.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Common;
using Devart.Shell.Utils;
using System.Windows.Forms;
using Devart.Shell.Controls;
using System.Diagnostics;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Represents the action of closing the current tab by ESC key.</summary>
	public class CloseCurrentTabAction : IAction
	{
		private readonly IocServiceProvider serviceProvider;

		/// <summary>
		/// Initializes a new instance of the <see cref="CloseCurrentTabAction"/> class.</summary>
		/// <param name="serviceProvider">A IoC container that was used to create this action.</param>
		public CloseCurrentTabAction(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		/// <summary>
		/// Returns true if the action can be executed. It is used to disable actions that is not necessary to call.</summary>
		public bool Enabled
		{
			get
			{
				// Passing false keeps the enabled check free of dialogs and of closing windows.
				if (!CheckConditions(false))
					return false;
				// Escape is left to an open context menu or inline editor instead of closing a
				// tab.
				if (serviceProvider.CanResolve(typeof(Devart.Shell.Compare.IContextMenuService)) && serviceProvider.Resolve<Devart.Shell.Compare.IContextMenuService>().IsContextMenuShown)
					return false;
				if (InlineEditorAccount.IsInlineEditorActive)
					return false;

				// Only enabled while this process's main window is in the foreground.
				return (UnsafeNativeMethods.GetForegroundWindow() == Process.GetCurrentProcess().MainWindowHandle);
			}
		}

		/// <summary>
		/// Gets a text that describes what action does. Used in action list to minimalize the amount of code.</summary>
		public string Description
		{
			get
			{
				return Devart.CodeCompare.Studio.Resources.CloseCurrentTabAction_Description;
			}
		}

		/// <summary>
		/// Executes the action.</summary>
		/// <param name="args">An array of objects that need to use the action. String, if it is called by a shortcut (without parameters).</param>
		/// <returns>True if the action was successfully completed.</returns>
		public bool Execute(params object[] args)
		{
			// With true this may show a dialog or close the main form itself; false then means the
			// work is done or declined.
			if (!CheckConditions(true))
				return false;

			// Nothing closes while a mouse button is held.
			if (Control.MouseButtons == MouseButtons.None)
			{
				// With no active document or a single tab, Escape closes the whole main form
				// rather than the tab.
				if (ServiceManager.Windows.ActiveDocumentWindow == null || ServiceManager.Windows.OpenedTabsCount == 1)
					CloseExistingWindows();
				else
					ServiceManager.Windows.ActiveDocumentWindow.Close();
			}
			return true;
		}

		private bool CheckConditions(bool ShowMsg)
		{
			FileCompareOptionGroup options = ServiceManager.Options.GetOptionGroup(ResourceStrings.LoadString(1148282135)) as FileCompareOptionGroup;
			if (options == null)
				return false;
			ClosingByEscBehavior closingByEscBehavior = (ClosingByEscBehavior)options.GetValue(Compare.Resources.ClosingByEsc);
			if (closingByEscBehavior == ClosingByEscBehavior.None)
				return false;
			// In Auto mode with one tab and a closing behaviour other than Ask or Disabled, the
			// form is closed here without asking, and false stops Execute from closing again.
			if (ShowMsg && closingByEscBehavior == ClosingByEscBehavior.Auto && ServiceManager.Windows.OpenedTabsCount == 1)
			{
				ClosingBehavior closingBehavior;
				CodeCompareOptions codeCompareOptions = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
				closingBehavior = codeCompareOptions.GetClosingBehavior(false);
				if (closingBehavior != ClosingBehavior.Ask && closingBehavior != ClosingBehavior.Disabled)
				{
					CloseExistingWindows();
					return false;
				}
			}

			if (ShowMsg && closingByEscBehavior == ClosingByEscBehavior.Auto)
			{
				if (ServiceManager.Windows.ActiveDocumentWindow != null)
				{
					// Yes stores Close so later presses skip the dialog, OK stores None and stops,
					// Cancel stops once, No proceeds this time only.
					DialogResult rez = CustomMessageBox.Show(Resources.DoYouwantToCloseCurrentWindowOrTab, Devart.CodeCompare.Studio.Resources.MessageHeader, CustomMessageBoxButtons.YesNoOKCancel, Resources.DoNotCloseWindow, Resources.CloseAllTabs, Resources.CloseActiveTab, ChmHelpProvider.CloseWindowByESC, CustomMessageBoxButtons.No, MessageBoxIcon.Question);
					if (rez == DialogResult.Yes)
						options.SetValue(Compare.Resources.ClosingByEsc, ClosingByEscBehavior.Close);
					else
						if (rez == DialogResult.OK)
						{
							options.SetValue(Compare.Resources.ClosingByEsc, ClosingByEscBehavior.None);
							return false;
						}
						else
							if (rez == DialogResult.Cancel)
							{
								return false;
							}
				}

				// Auto with no active document skips the dialog and proceeds to close.
				return true;
			}

			return (closingByEscBehavior != ClosingByEscBehavior.None);
		}

		private void CloseExistingWindows()
		{
			Devart.Shell.IModuleManager moduleManager = Devart.Shell.ServiceManager.GetService<Devart.Shell.IModuleManager>();
			if (moduleManager != null)
			{
				// Closing goes through the loaded module; if the manager or module is unavailable
				// nothing happens.
				IpcStudioModule ipcStudioModule = moduleManager.LoadModule(typeof(IpcStudioModule).GUID) as IpcStudioModule;
				if (ipcStudioModule != null)
					ipcStudioModule.CloseMainForm();
			}
		}
	}
}
