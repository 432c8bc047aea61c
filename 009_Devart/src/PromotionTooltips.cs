/*
 * Decides from values stored under the current user's product registry key when to attach a
 * promotional tooltip to compare panes, and removes the tooltips when they are dismissed or their
 * pane closes. On the first call with no stored reminder date, it only schedules a date 14 to 27
 * days ahead. Later calls increase a start counter, and once the counter is at least 100 and the
 * date has passed, a tooltip host is added to each pane not yet in the map. Closing a tooltip
 * schedules the next reminder, clicking its link turns the feature off, and both remove every
 * shown tooltip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;

/// <summary>
/// Shows the promotion tooltip in compare panes from time to time.
/// </summary>
internal static class PromotionTooltips
{
  /// <summary>
  /// Maps each pane to its one tooltip host, so a pane is never given two and ClearEventHandlers
  /// can find the host to dispose.
  /// </summary>
  private static Dictionary<CompareDocumentPane, ElementHost> map = new Dictionary<CompareDocumentPane, ElementHost>();

  private static bool FeatureEnabled
  {
    get
    {
      // With no stored value the feature is on; a value that bool.TryParse rejects sets result to
      // false.
      bool result = true;
      object val = GetRegValue(SettingsKeys.ValuePrefix + StringResolver.DecodeString(-1947976907));
      if (val != null) {
        bool.TryParse(val.ToString(), out result);
      }

      return result;
    }
  }

  private static void SetFeatureEnabled(bool value)
  {
    SetRegValue(SettingsKeys.ValuePrefix + StringResolver.DecodeString(-1947976907), value);
  }

  private static int AppStartCount
  {
    get
    {
      int result = 0;
      object val = GetRegValue(SettingsKeys.ValuePrefix + StringResolver.DecodeString(-1947976953));
      if (val != null) {
        // An unparsable count becomes 0 because int.TryParse writes the default on failure.
        int.TryParse(val.ToString(), out result);
      }

      return result;
    }
  }

  private static void SetAppStartCount(int value)
  {
    SetRegValue(SettingsKeys.ValuePrefix + StringResolver.DecodeString(-1947976953), value);
  }

  private static DateTime DateOfLastReminder
  {
    get
    {
      // DateTime.MinValue means no reminder is recorded, and a value that fails to parse also ends
      // up as MinValue.
      DateTime result = DateTime.MinValue;
      object val = GetRegValue(SettingsKeys.ValuePrefix + StringResolver.DecodeString(-1947976931));
      if (val != null) {
        DateTime.TryParse(val.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
      }

      return result;
    }
  }

  private static void SetDateOfLastReminder(DateTime value)
  {
    // The sortable "s" format with the invariant culture round-trips through the invariant parse
    // in DateOfLastReminder.
    SetRegValue(SettingsKeys.ValuePrefix + StringResolver.DecodeString(-1947976931), value.ToString("s", CultureInfo.InvariantCulture));
  }

  /// <summary>
  /// Displays message if needed.
  /// </summary>
  /// <param name="editorPane">The compare document pane.</param>   
  public static void ShowTooltip(CompareDocumentPane editorPane)
  {
    if (editorPane == null) {
      throw new ArgumentNullException("editorPane");
    }

    if (!FeatureEnabled) {
      return;
    }

    int appStartCount = AppStartCount;
    DateTime dateOfLastReminder = DateOfLastReminder;

    try {
      // The first call only schedules a reminder and shows nothing, although the counter in the
      // finally block still increases.
      if (dateOfLastReminder == DateTime.MinValue) {
        SetDateOfLastReminder(GetNextReminderDate());

        return;
      }

      // Both conditions are needed: for example, with 120 counted calls and a reminder date 3 days
      // ago, TotalDays is about 3 > 0 and the tooltip appears.
      if (appStartCount >= 100) {
        if ((DateTime.Now - dateOfLastReminder).TotalDays > 0) {
          // An empty ProductName, which SettingsKeys sets in one of its branches, suppresses the
          // tooltip altogether.
          if (!string.IsNullOrEmpty(SettingsKeys.ProductName) && !map.ContainsKey(editorPane)) {
            editorPane.AddPaneClosed(OnClosePaneEvent);
            ElementHost control = CreateControlWithHidingFeature();
            editorPane.Controls.Add(control);
            map.Add(editorPane, control);
          }
        }
      }
    } finally {
      // Runs after every enabled call, including the scheduling-only one, writing the value read
      // before the try plus one.
      SetAppStartCount(appStartCount + 1);
    }
  }

  /// <summary>
  /// Removes all shown tooltips.
  /// </summary>
  public static void RemoveAllTooltips()
  {
    // The keys are copied because ClearEventHandlers removes entries from the map during the loop.
    List<CompareDocumentPane> keys = new List<CompareDocumentPane>(map.Keys);
    foreach (CompareDocumentPane key in keys) {
      ClearEventHandlers(key);
    }

    map.Clear();
  }

  private static DateTime GetNextReminderDate()
  {
    Random rnd;
    int stepDays;

    rnd = new Random((int)DateTime.Now.Ticks);
    // Next(14) yields 0 to 13, so the next reminder falls 14 to 27 days from now.
    stepDays = 14 + rnd.Next(14);

    return DateTime.Now.AddDays(stepDays);
  }

  private static ElementHost CreateControlWithHidingFeature()
  {
    VSGTooltip tooltip = new VSGTooltip();
    tooltip.Closed += OnTooltipClosed;
    tooltip.LinkClicked += OnTooltipLinkClicked;

    ElementHost result = new ElementHost();
    // The host takes the WPF tooltip's size, truncated to whole pixels, and docks at the bottom of
    // the pane.
    result.Size = new Size((int)tooltip.Width, (int)tooltip.Height);
    result.Child = tooltip;
    result.Dock = DockStyle.Bottom;

    return result;
  }

  private static void ClearEventHandlers(CompareDocumentPane editorPane)
  {
    if (editorPane == null) {
      throw new ArgumentNullException("editorPane");
    }

    // Only panes still in the map are cleaned up, so a second call for the same pane does nothing.
    if (map.ContainsKey(editorPane)) {
      editorPane.RemovePaneClosed(OnClosePaneEvent);
      ElementHost control = map[editorPane];
      VSGTooltip tooltip = control.Child as VSGTooltip;
      tooltip.Closed -= OnTooltipClosed;
      control.Dispose();
      map.Remove(editorPane);
    }
  }

  private static void OnClosePaneEvent(object sender, EventArgs e)
  {
    CompareDocumentPane editor = sender as CompareDocumentPane;
    if (editor != null) {
      ClearEventHandlers(editor);
    }
  }

  private static void OnTooltipClosed(object sender, EventArgs e)
  {
    SetDateOfLastReminder(GetNextReminderDate());
    RemoveAllTooltips();
  }

  private static void OnTooltipLinkClicked(object sender, EventArgs e)
  {
    SetFeatureEnabled(false);
    RemoveAllTooltips();
  }

  private static object GetRegValue(string name)
  {
    // Any registry error is swallowed and reads as null, so the properties fall back to their
    // defaults.
    try {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProductPaths.RegistryKey, false)) {
        if (key != null) {
          return key.GetValue(name);
        }
      }
    } catch {
    }

    return null;
  }

  private static void SetRegValue(string name, object value)
  {
    try {
      // Writes go only to an existing key and are silently skipped when it is missing or cannot be
      // opened.
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProductPaths.RegistryKey, true)) {
        if (key != null) {
          key.SetValue(name, value);
        }
      }
    } catch {
    }
  }
}
