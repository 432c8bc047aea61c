/*
 * Watches which window frame is active and, when a compare view or one of its child frames gains
 * focus, turns on a command UI context, applies the pane's outlining option to each document
 * frame's text view, and swaps certain IDE settings for compare-specific values. Frame changes
 * arrive from SelectionMonitor. Outlining is reapplied on every change, while font size and
 * category settings are synced only when focus moves into or out of a compare frame. The user's
 * own values are kept in user-settings registry keys so they can be put back on leaving.
 * overriddenSettings records which value names are currently overridden.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.IoC;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.Shell.Compare;
using Devart.Common;
using Devart.Shell.TextCompare;

internal sealed class CompareFrameCoordinator : IDisposable
{
	/// <summary>
	/// Default passed to RegistryKey.GetValue so that an absent value can be told apart from a
	/// stored one.
	/// </summary>
	private const int MissingValue = -123;

	/// <summary>
	/// Shared by all instances; filled on first use by GetCategoryNames and never refreshed
	/// afterwards.
	/// </summary>
	private static string[] categoryNames;
	private int vsMajorVersion;
	private readonly SelectionMonitor selectionMonitor;
	private uint uiContextCookie;
	/// <summary>
	/// Updated on each non-null frame change; it gates the override branch in SyncSetting and the
	/// work done by the option-changed and outlining handlers.
	/// </summary>
	private bool isCompareFrameActive;
	private IOutliningManagerService outliningManagerService;
	private IVsEditorAdaptersFactoryService editorAdaptersFactory;
	private ComparePane currentPane;
	/// <summary>
	/// Keys are registry value names whose property currently holds a compare value; only the
	/// presence of a key matters, and the stored value is always null.
	/// </summary>
	private Dictionary<string, string> overriddenSettings = new Dictionary<string, string>();

	public CompareFrameCoordinator(IocServiceProvider serviceProvider)
	{
		selectionMonitor = ((IocContainer)serviceProvider).Resolve<SelectionMonitor>();
		selectionMonitor.AddFrameChangedHandler(new EventHandler<FrameChangedEventArgs>(OnFrameChanged));
		IComponentModel componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
		editorAdaptersFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
		outliningManagerService = componentModel.GetService<IOutliningManagerService>();
		// Major version of the host executable; SyncFontSize touches the extra font keys only when
		// it is above 10.
		vsMajorVersion = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName).FileMajorPart;
		// A failure to subscribe to option changes is reported but does not stop construction.
		try
		{
			((CompareOptionsBase)GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>()).OptionChanged += new CompareOptionsChangeEventHandler(OnOptionChanged);
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(ex);
		}
	}

	/// <summary>
	/// Lists the subkey names of a configuration registry key, skipping empty names, three excluded
	/// names and any name containing a given substring; the result is built once and cached in
	/// categoryNames.
	/// </summary>
	private static string[] GetCategoryNames()
	{
		if (categoryNames == null)
		{
			string[] excluded = new string[3];
			excluded[0] = StringResolver.DecodeString(-1947991934);
			excluded[1] = StringResolver.DecodeString(-1947991915);
			excluded[2] = StringResolver.DecodeString(-1947986684);
			List<string> names = new List<string>();
			using (RegistryKey key = VsUtils.OpenConfigurationRegistryKey(StringResolver.DecodeString(-1947991839)))
			{
				foreach (string name in key.GetSubKeyNames())
				{
					if (!string.IsNullOrEmpty(name) && Array.IndexOf<string>(excluded, name) < 0 && !name.Contains(StringResolver.DecodeString(-1947991865)))
					{
						names.Add(name);
					}
				}
			}
			categoryNames = names.ToArray();
		}
		return categoryNames;
	}

	private void OnFrameChanged(object sender, FrameChangedEventArgs e)
	{
		OnActiveFrameChanged(e.OldFrame, e.NewFrame);
	}

	private void OnActiveFrameChanged(IVsWindowFrame oldFrame, IVsWindowFrame newFrame)
	{
		ComparePane pane = null;
		try
		{
			// A null frame only clears the UI context; isCompareFrameActive keeps its value, and
			// the finally block detaches from the current pane because pane stays null.
			if (newFrame == null)
			{
				SetUIContext(false);
				return;
			}
			bool wasActive = isCompareFrameActive;
			isCompareFrameActive = newFrame != null && VsDocumentUtils.IsCodeCompareOrChildFrame(newFrame);
			if (isCompareFrameActive)
			{
				pane = GetPane(newFrame);
			}
			SetUIContext(isCompareFrameActive);
			ApplyOutliningToCurrentFrame();
			// Outlining is applied on every change, but settings are synced only on a transition:
			// compare to compare returns here, while compare to a code editor restores the user's
			// values.
			if (wasActive == isCompareFrameActive)
			{
				return;
			}
			SyncFontSize();
			SyncCategorySettings();
		}
		finally
		{
			// Runs even after the early returns, so the options-changed subscription follows the
			// pane of the newest frame, or none when that frame is not a compare frame.
			if (pane != currentPane)
			{
				if (currentPane != null)
				{
					currentPane.RemoveOptionsChangedHandler(new EventHandler(OnPaneOptionsChanged));
				}
				currentPane = pane;
				if (currentPane != null)
				{
					currentPane.AddOptionsChangedHandler(new EventHandler(OnPaneOptionsChanged));
				}
			}
		}
	}

	private ComparePane GetPane(IVsWindowFrame frame)
	{
		// A child frame is mapped to its parent document frame, because the ComparePane is the
		// view of that parent.
		if (VsDocumentUtils.IsCodeCompareChildFrame(frame))
		{
			frame = VsDocumentUtils.GetDocumentParentFrame(frame);
		}
		return VsDocumentUtils.GetDocumentView<ComparePane>(frame);
	}

	private void OnOptionChanged(object sender, EventArgs e)
	{
		if (isCompareFrameActive)
		{
			SyncFontSize();
		}
	}

	private void OnPaneOptionsChanged(object sender, EventArgs e)
	{
		ApplyOutliningToCurrentFrame();
	}

	/// <summary>
	/// Enables or disables outlining in the frame's primary text view according to the pane's
	/// UseOutlining option; it returns quietly when the pane, its options, frame support, the view,
	/// the WPF view or the outlining manager is missing.
	/// </summary>
	public void ApplyOutlining(ComparePane pane, IVsWindowFrame frame)
	{
		if (pane == null || pane.GetCompareOptions() == null)
		{
			return;
		}
		bool useOutlining = ((TextCompareOptions)pane.GetCompareOptions()).UseOutlining;
		if (!VsDocumentUtils.IsFrameSupported(frame))
		{
			return;
		}
		IVsTextView textView;
		VsDocumentUtils.GetCodeWindow(frame).GetPrimaryView(out textView);
		if (textView != null)
		{
			IWpfTextView wpfTextView = editorAdaptersFactory.GetWpfTextView(textView);
			if (wpfTextView != null)
			{
				IOutliningManager outliningManager = outliningManagerService.GetOutliningManager(wpfTextView);
				if (outliningManager != null)
				{
					outliningManager.Enabled = useOutlining;
				}
			}
		}
	}

	private void SetUIContext(bool active)
	{
		if (selectionMonitor.GetMonitorSelection() == null)
		{
			return;
		}
		try
		{
			// The cookie is fetched once and reused; if the lookup fails it stays 0 and the
			// context is not set on this call.
			if (uiContextCookie == 0u)
			{
				Guid contextGuid = Guids.TertiaryGuid;
				ErrorHandler.ThrowOnFailure(selectionMonitor.GetMonitorSelection().GetCmdUIContextCookie(ref contextGuid, out uiContextCookie));
			}
		}
		catch (Exception ex)
		{
			VsOperationFailedProvider.HandleException(StringResolver.DecodeString(-1947991850), ex);
		}
		if (uiContextCookie != 0u)
		{
			try
			{
				selectionMonitor.GetMonitorSelection().SetCmdUIContext(uiContextCookie, active ? 1 : 0);
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(StringResolver.DecodeString(-1947975874), ex);
			}
		}
	}

	private void SyncFontSize()
	{
		// Gets the saved user font size, or -1 when the font property is unavailable; that value
		// is then copied into four more keys, but only where those keys already hold a value.
		int fontSize = SyncSetting<short>(StringResolver.DecodeString(-1947975834), StringResolver.DecodeString(-1947975774), GetFontSizeProperty(), GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().FontSize);
		if (vsMajorVersion > 10 && fontSize > 0)
		{
			UpdateUserSetting(StringResolver.DecodeString(-1947975754), StringResolver.DecodeString(-1947975774), fontSize);
			UpdateUserSetting(StringResolver.DecodeString(-1947975694), StringResolver.DecodeString(-1947975774), fontSize);
			UpdateUserSetting(StringResolver.DecodeString(-1947976146), StringResolver.DecodeString(-1947975774), fontSize);
			UpdateUserSetting(StringResolver.DecodeString(-1947976086), StringResolver.DecodeString(-1947975774), fontSize);
		}
	}

	private void SyncCategorySettings()
	{
		foreach (string category in GetCategoryNames())
		{
			// Passes false as the compare value, so each category property is switched off while a
			// compare frame is active and restored afterwards.
			SyncSetting<bool>(StringResolver.DecodeString(-1947976026) + category, StringResolver.DecodeString(-1947976006), GetCategoryProperty(category), false);
		}
	}

	private void ApplyOutliningToCurrentFrame()
	{
		IVsWindowFrame frame = selectionMonitor.GetCurrentFrame();
		// Does nothing unless a compare frame is active; every document frame of the pane gets the
		// same outlining option.
		if (frame != null && isCompareFrameActive)
		{
			ComparePane pane = GetPane(frame);
			if (pane != null)
			{
				foreach (IVsWindowFrame documentFrame in pane.GetDocumentFrames())
				{
					ApplyOutlining(pane, documentFrame);
				}
			}
		}
	}

	/// <summary>
	/// Writes value only when the key already holds a value under valueName that differs from it;
	/// an absent value is never created, and a failing write is ignored.
	/// </summary>
	private void UpdateUserSetting(string keyPath, string valueName, int value)
	{
		int currentValue = MissingValue;
		RegistryKey key = VsUtils.OpenUserSettingsRegistryKey(keyPath, true);
		try
		{
			if (key != null)
			{
				// A stored value of a non-int type makes this cast throw, and the outer catch
				// traces it.
				currentValue = (int)key.GetValue(valueName, MissingValue);
			}
			if (currentValue != MissingValue)
			{
				try
				{
					if (currentValue != value)
					{
						key.SetValue(valueName, value);
					}
				}
				catch
				{
				}
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
		}
		if (key != null)
		{
			key.Close();
		}
	}

	/// <summary>
	/// Keeps the user's own value of an IDE property in the registry and swaps in compareValue
	/// while a compare frame is active. Returns the saved value, MissingValue when none could be
	/// found, or -1 when the property is null.
	/// </summary>
	private int SyncSetting<TValue>(string keyPath, string valueName, EnvDTE.Property property, TValue? compareValue) where TValue : struct
	{
		if (property == null)
		{
			return -1;
		}
		RegistryKey key;
		int savedValue = MissingValue;
		key = VsUtils.OpenUserSettingsRegistryKey(keyPath, true);
		try
		{
			if (key != null)
			{
				savedValue = (int)key.GetValue(valueName, MissingValue);
			}
			// The first time through, the property's current value is taken as the user's value,
			// and the key is created if it did not exist so that the value can be stored.
			if (savedValue == MissingValue && property.Value != null)
			{
				savedValue = ToRegistryValue<TValue>(property.Value);
				RegistryKey rootKey;
				string rootPath;
				if (key == null && VsUtils.GetUserSettingsRegistry(out rootKey, out rootPath))
				{
					key = rootKey.CreateSubKey(RegistryHelper.Combine(rootPath, keyPath), RegistryKeyPermissionCheck.ReadWriteSubTree);
				}
			}
			// A null compareValue falls through to the restore branch even while a compare frame
			// is active.
			if (isCompareFrameActive && compareValue.HasValue)
			{
				property.Value = compareValue.Value;
				overriddenSettings[valueName] = null;
				try
				{
					// Skipped when the user's value equals the compare value; a saved font size of
					// 10 with a compare size of 10 leaves the registry untouched.
					if (key != null && savedValue != ToRegistryValue<TValue>(compareValue.Value))
					{
						key.SetValue(valueName, savedValue);
					}
				}
				catch
				{
				}
			}
			else
			{
				object originalValue = FromRegistryValue<TValue>(savedValue);
				if (originalValue != null)
				{
					// Reassigns the property when its value differs, or when this name was
					// overridden earlier, so the value is pushed back even if it reads the same.
					if (!originalValue.Equals(property.Value) || overriddenSettings.ContainsKey(valueName))
					{
						property.Value = originalValue;
					}
				}
				overriddenSettings.Remove(valueName);
			}
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
		}
		if (key != null)
		{
			key.Close();
		}
		return savedValue;
	}

	/// <summary>
	/// Converts a property value to the int form stored in the registry: a short widens unchanged,
	/// true becomes -1 and false becomes 0.
	/// </summary>
	private int ToRegistryValue<T>(object value)
	{
		if (typeof(T) == typeof(short))
		{
			return (short)value;
		}
		if (typeof(T) == typeof(bool))
		{
			if (!(bool)value)
			{
				return 0;
			}
			return -1;
		}
		return (int)value;
	}

	/// <summary>
	/// Reverses ToRegistryValue. For bool, any nonzero int reads back as true. A short is narrowed
	/// with Convert.ToInt16, which throws for out-of-range values; SyncSetting traces that
	/// exception.
	/// </summary>
	private object FromRegistryValue<T>(int value)
	{
		if (typeof(T) == typeof(short))
		{
			return Convert.ToInt16(value);
		}
		if (typeof(T) == typeof(bool))
		{
			return value != 0;
		}
		return value;
	}

	private EnvDTE.Property GetFontSizeProperty()
	{
		return VsPropertyProvider.GetProperty(StringResolver.DecodeString(-1947986360), StringResolver.DecodeString(-1947986339), StringResolver.DecodeString(-1947976054));
	}

	private EnvDTE.Property GetCategoryProperty(string category)
	{
		return VsPropertyProvider.GetProperty(StringResolver.DecodeString(-1947986339), category, StringResolver.DecodeString(-1947987796));
	}

	public void Dispose()
	{
		// Unsubscribes from SelectionMonitor so that no further frame changes reach this instance.
		selectionMonitor.RemoveFrameChangedHandler(new EventHandler<FrameChangedEventArgs>(OnFrameChanged));
	}
}
