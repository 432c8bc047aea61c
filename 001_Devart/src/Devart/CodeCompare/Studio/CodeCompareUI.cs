/*
 * Builds the Code Compare command surface in one pass through a single static method that keeps no
 * state of its own. It adds commands to the command service, registers two UI contexts, creates
 * toolbars and popup bars, places controls on those bars, and finally ties bars and the tool
 * window to the contexts for automatic visibility. The steps are joined only by repeated string
 * keys: a control names its command with the same ResourceStrings key and ShellStrings value used
 * in AddCommand, and names its bar with the key passed to AddCommandBar. Every later step names
 * something an earlier step created, so the four phases keep this order.
 */
using System;
using Devart.Shell;

namespace Devart.CodeCompare.Studio
{

  /// <summary>
  /// Setups CodeCompare UI.
  /// </summary>
  /// <remarks>
  /// Registers commands, UI contexts, toolbars and menus
  /// and sets their automatic visibility.
  /// </remarks>
  public static class CodeCompareUI
  {
    #region Public methods

    /// <summary>
    /// Setups Code Compare UI.
    /// For internal use only.
    /// </summary>

    public static void SetupUI()
    {
      // The three services are read once from ServiceManager and held in locals for the whole
      // method, so every registration below goes to the same service instances. Nothing is checked
      // for null, so the method relies on ServiceManager already exposing all three when it is
      // called.
      ICommandService commands = ServiceManager.Commands;
      ICommandBarService commandBars = ServiceManager.CommandBars;
      IUIContextsService uIContextsService = ServiceManager.UIContexts;

      // Each AddCommand call passes the same seven arguments in order: a ResourceStrings key, two
      // ShellStrings values, a display text, a tooltip, a number, and a CommandBehaviour. This
      // first block pairs GetResourceStringA with GetResourceStringH. Key 1148281089 is placed
      // twice below, at position 10 on the bar created with ToolbarStandard and at position 410 on
      // bar 1148276704, both times with GetResourceStringA.
      commands.AddCommand(ResourceStrings.LoadString(1148281089),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.NewFileCompareCmdText,
        CodeCompareSR.NewFileCompareCmdToolTip,
        10000,
        CommandBehaviour.None);

      // Where other commands pass a number in the 10000 range, this one passes -1, as do many
      // later commands. The key is placed once below, on bar 1148276704 at position 420, between
      // the two commands on either side of it in this block.
      commands.AddCommand(ResourceStrings.LoadString(1148281133),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.CreateFromExistingCmdText,
        CodeCompareSR.CreateFromExistingCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);

      // Key 1148281140 is placed on the standard toolbar at position 110 and on bar 1148276704 at
      // position 430. That gives the same relative order as here, after the two commands above it.
      commands.AddCommand(ResourceStrings.LoadString(1148281140),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.NewFolderCompareCmdText,
        CodeCompareSR.NewFolderCompareCmdToolTip,
        10013,
        CommandBehaviour.None);

      // The only control that uses this key puts it on bar 1148276569 at position 530, after three
      // controls whose keys are not added by any AddCommand call in this method.
      commands.AddCommand(ResourceStrings.LoadString(1148281028),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.ViewStructureNavigatorCmdText,
        CodeCompareSR.ViewStructureNavigatorCmdToolTip,
        10014,
        CommandBehaviour.None);

      // This command appears twice below: as the first item, at position 10, on the bar created
      // with ToolbarCodeCompare, and at position 210 on the changes popup that is shown with the
      // GetResourceStringD context.
      commands.AddCommand(ResourceStrings.LoadString(1148273822),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.SmartCollapseCmdText,
        CodeCompareSR.SmartCollapseCmdToolTip,
        10035,
        CommandBehaviour.BeginGroup);

      // Key 1148273842 is placed on three bars: the standard toolbar at 310 with BeginGroup, popup
      // 1148276001 at 10, and popup 1148275912 at 110. Those two popups are tied to different
      // contexts at the end of the method, so this command is placed under both.
      commands.AddCommand(ResourceStrings.LoadString(1148273842),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.StartRefreshCmdText,
        CodeCompareSR.StartRefreshCmdToolTip,
        10024,
        CommandBehaviour.BeginGroup);

      // No AddBarControl call in this method uses this key, so this method adds the command
      // without placing it on any bar.
      commands.AddCommand(ResourceStrings.LoadString(1148280989),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.CloseCurrentTabCmdText,
        CodeCompareSR.CloseCurrentTabToolTip,
        -1, 
        CommandBehaviour.None);

      // Swap left/right is placed on the standard toolbar at 410 and on both compare popups
      // (1148276001 at 110, 1148275912 at 210). The two swaps that involve a centre pane,
      // registered next, are placed only on 1148276001.
      commands.AddCommand(ResourceStrings.LoadString(1148273831),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.SwapLeftRightCmdText,
        CodeCompareSR.SwapLeftRightCmdToolTip,
        10002,
        CommandBehaviour.BeginGroup);
      // Placed on popup 1148276001 at 120, directly after swap left/right at 110. Like the
      // right/centre swap that follows, it passes -1 rather than a number in the 10000 range.
      commands.AddCommand(ResourceStrings.LoadString(1148273755),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.SwapLeftCenterCmdText,
        CodeCompareSR.SwapLeftCenterCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273742),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.SwapRightCenterCmdText,
        CodeCompareSR.SwapRightCenterCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      // The number pairs here are reused by the copy commands registered with GetResourceStringC
      // further down: 10029 for to-left, 10028 for to-right, 10031 for all-to-left, and 10030 for
      // all-to-right. Each file-side replace command therefore shares its number with the matching
      // folder-side copy command.
      commands.AddCommand(ResourceStrings.LoadString(1148273764),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.ReplaceToLeftCmdText,
        CodeCompareSR.ReplaceToLeftCmdToolTip,
        10029,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273688),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.ReplaceToRightCmdText,
        CodeCompareSR.ReplaceToRightCmdToolTip,
        10028,
        CommandBehaviour.BeginGroup);
      // On the CodeCompare toolbar and on popup 1148275938 these four are placed right before
      // left: replace-to-right at 310/510, replace-to-left at 320/520, all-to-right at 410/610,
      // all-to-left at 420/620. That is the reverse of the left-first order in which they are
      // registered here.
      commands.AddCommand(ResourceStrings.LoadString(1148273679),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.ReplaceAllToLeftCmdText,
        CodeCompareSR.ReplaceAllToLeftCmdToolTip,
        10031,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273700),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.ReplaceAllToRightCmdText,
        CodeCompareSR.ReplaceAllToRightCmdToolTip,
        10030,
        CommandBehaviour.BeginGroup);
      // The three open-file commands use CheckAsRadio and the consecutive numbers 10009, 10010 and
      // 10011. The two open-folder commands further down reuse 10009 and 10010 with CheckAsRadio
      // as well. On bar 1148276704 the file commands sit at 500, 501 and 502, and the folder
      // commands also sit at 500 and 501, with GetResourceStringC in place of GetResourceStringA.
      commands.AddCommand(ResourceStrings.LoadString(1148274652),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.OpenFirstFileCmdText,
        CodeCompareSR.OpenFirstFileCmdToolTip,
        10009,
        CommandBehaviour.CheckAsRadio);
      commands.AddCommand(ResourceStrings.LoadString(1148274672),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.OpenSecondFileCmdText,
        CodeCompareSR.OpenSecondFileCmdToolTip,
        10010,
        CommandBehaviour.CheckAsRadio);
      commands.AddCommand(ResourceStrings.LoadString(1148274663),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.OpenThirdFileCmdText,
        CodeCompareSR.OpenThirdFileCmdToolTip,
        10011,
        CommandBehaviour.CheckAsRadio);

      // Key 1148281011 is placed once, on bar 1148275929 at position 1000 with BeginGroup. That is
      // the largest position value passed to AddBarControl in this method.
      commands.AddCommand(ResourceStrings.LoadString(1148281011),
        ShellStrings.GetResourceStringA(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.GoProCmdText,
        CodeCompareSR.GoProCmdToolTip,
        10032,
        CommandBehaviour.None);

      // From here the second and third AddCommand arguments switch to GetResourceStringB and
      // GetResourceStringWithSuffixA. The six activate commands that follow all pass -1 and
      // BeginGroup. No AddBarControl call in this method uses their keys.
      commands.AddCommand(ResourceStrings.LoadString(1148274587),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ActivateFirstCmdText,
        CodeCompareSR.ActivateFirstCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274575),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ActivateSecondCmdText,
        CodeCompareSR.ActivateSecondCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274594),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ActivateThirdCmdText,
        CodeCompareSR.ActivateThirdCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);

      // The path-activation keys 1148274518 and 1148274510 are registered again further down, with
      // GetResourceStringC, so each appears in two AddCommand calls that differ only in the two
      // ShellStrings arguments.
      commands.AddCommand(ResourceStrings.LoadString(1148274518),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ActivateFirstPathCmdText,
        CodeCompareSR.ActivateFirstPathCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274510),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ActivateSecondPathCmdText,
        CodeCompareSR.ActivateSecondPathCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274537),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ActivateThirdPathCmdText,
        CodeCompareSR.ActivateThirdPathCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      // Next/previous change under GetResourceStringB carry 10003 and 10004. They are placed on
      // the CodeCompare toolbar at 110/120 and on popup 1148275938 at 310/320. The
      // GetResourceStringC versions further down reuse the same text and numbers but have their
      // own keys.
      commands.AddCommand(ResourceStrings.LoadString(1148274433),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.NextChangeCmdText,
        CodeCompareSR.NextChangeCmdToolTip,
        10003,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274480),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.PreviousChangeCmdText,
        CodeCompareSR.PreviousChangeCmdToolTip,
        10004,
        CommandBehaviour.BeginGroup);
      // Synchronize scrollbars is placed on popup 1148276001 at 650. That is after the
      // compare-text submenu, which that popup holds at 620.
      commands.AddCommand(ResourceStrings.LoadString(1148274471),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.SynchronizeScrollbarsCmdText,
        CodeCompareSR.SynchronizeScrollbarsCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      // Structure comparison, number 10034, is placed twice: on the CodeCompare toolbar at 520,
      // right after the language combo box at 510, and on popup 1148276001 at 510.
      commands.AddCommand(ResourceStrings.LoadString(1148274371),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.StructureComparisonCmdText,
        CodeCompareSR.StructureComparisonCmdToolTip,
        10034,
        CommandBehaviour.BeginGroup);
      // The three symbol comparison modes are registered in the order symbols, lines, words. In
      // submenu 1148275783 they sit as lines at 620, symbols at 630 and words at 640, so the
      // submenu does not follow registration order.
      commands.AddCommand(ResourceStrings.LoadString(1148274429),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.SymbolComparisonBySymbolsCmdText,
        CodeCompareSR.SymbolComparisonBySymbolsCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274333),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.SymbolComparisonByLinesCmdText,
        CodeCompareSR.SymbolComparisonByLinesCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274363),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.SymbolComparisonByWordsCmdText,
        CodeCompareSR.SymbolComparisonByWordsCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      // This is the only AddCommand that combines two flags, SubMenu and BeginGroup, with a
      // bitwise OR. The same key is placed with AddBarComboBox on the CodeCompare toolbar, and its
      // language entries go into popup 1148275793, created with SubMenuLanguageBar_DisplayName.
      commands.AddCommand(ResourceStrings.LoadString(1148274265),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseLanguageCmdText,
        CodeCompareSR.ChooseLanguageCmdToolTip,
        -1,
        CommandBehaviour.SubMenu | CommandBehaviour.BeginGroup);
      // The twelve language commands from here to XML all pass -1 and CommandBehaviour.None. Each
      // maps to one position in popup 1148275793, from 310 for C# up to 321 for XML, in the same
      // order as registered here.
      commands.AddCommand(ResourceStrings.LoadString(1148274252),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseCSharpLanguageCmdText,
        CodeCompareSR.ChooseCSharpCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148274281),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseCppCmdText,
        CodeCompareSR.ChooseCppCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148274177),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseCSSCmdText,
        CodeCompareSR.ChooseCSSCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148274233),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseHTMLCmdText,
        CodeCompareSR.ChooseHTMLCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273104),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseJavaCmdText,
        CodeCompareSR.ChooseJavaCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273099),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseJavaScriptCmdText,
        CodeCompareSR.ChooseJavaScriptCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273128),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChoosePascalCmdText,
        CodeCompareSR.ChoosePascalCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273029),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChoosePHPCmdText,
        CodeCompareSR.ChoosePHPCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273085),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseSQLCmdText,
        CodeCompareSR.ChooseSQLCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148272981),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseTextCmdText,
        CodeCompareSR.ChooseTextCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148272972),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseVisualBasicCmdText,
        CodeCompareSR.ChooseVisualBasicCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273004),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.ChooseXMLCmdText,
        CodeCompareSR.ChooseXMLCmdToolTip,
        -1,
        CommandBehaviour.None);

      // The four insert commands and remove-current-block all use -1 and BeginGroup. No
      // AddBarControl call in this method uses their keys.
      commands.AddCommand(ResourceStrings.LoadString(1148272900),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.InsertBeforeToLeftCmdText,
        CodeCompareSR.InsertBeforeToLeftCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148272959),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.InsertBeforeToRightCmdText,
        CodeCompareSR.InsertBeforeToRightCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148272857),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.InsertAfterToLeftCmdText,
        CodeCompareSR.InsertAfterToLeftCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148272881),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.InsertAfterToRightCmdText,
        CodeCompareSR.InsertAfterToRightCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148272872),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.RemoveCurrentBlockCmdText,
        CodeCompareSR.RemoveCurrentBlockCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);

      // This view mode and the one after it carry 10036 and 10037. Together with the three
      // two-pane modes (10018 to 10020), use-base-file (10022) and horizontal layout (10025), they
      // form the seven items placed on both the layout toolbar and the layout popup.
      commands.AddCommand(ResourceStrings.LoadString(1148272771),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.LeftCenterRightViewModeCmdText,
        CodeCompareSR.LeftCenterRightViewModeCmdToolTip,
        10036,
        CommandBehaviour.BeginGroup);

      commands.AddCommand(ResourceStrings.LoadString(1148272801),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.LeftRightBottomViewModeCmdText,
        CodeCompareSR.LeftRightBottomViewModeCmdToolTip,
        10037,
        CommandBehaviour.BeginGroup);

      // Similar lines detection passes None, not BeginGroup. Its control is the last of the
      // ignore/detection items on popup 1148276001, at 250 after the four ignore options at 210 to
      // 240.
      commands.AddCommand(ResourceStrings.LoadString(1148272735),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.SimilarLinesDetectionCmdText,
        CodeCompareSR.SimilarLinesDetectionCmdToolTip,
        10033,
        CommandBehaviour.None);
      // The three two-pane modes are placed in a different order from their registration:
      // left/right at 10, centre/right at 20, left/centre at 30. This holds on both the layout
      // toolbar and the layout popup.
      commands.AddCommand(ResourceStrings.LoadString(1148272758),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.CenterRightViewModeCmdText,
        CodeCompareSR.CenterRightViewModeCmdToolTip,
        10018,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148272656),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.LeftCenterViewModeCmdText,
        CodeCompareSR.LeftCenterViewModeCmdToolTip,
        10019,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148272651),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.LeftRightViewModeCmdText,
        CodeCompareSR.LeftRightViewModeCmdToolTip,
        10020,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148272675),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.UseBaseFileCmdText,
        CodeCompareSR.UseBaseFileCmdToolTip,
        10022,
        CommandBehaviour.BeginGroup);

      // Horizontal layout closes the layout group at position 120 on both layout bars.
      // Next/previous conflict (10026/10027) go on the CodeCompare toolbar at 210/220 and on popup
      // 1148275938 at 410/420.
      commands.AddCommand(ResourceStrings.LoadString(1148273621),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.HorizontalLayoutCmdText,
        CodeCompareSR.HorizontalLayoutCmdToolTip,
        10025,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273610),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.NextConflictCmdText,
        CodeCompareSR.NextConflictCmdToolTip,
        10026,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273663),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.PreviousConflictCmdText,
        CodeCompareSR.PreviousConflictCmdToolTip,
        10027,
        CommandBehaviour.BeginGroup);
      // Of the four ignore options, only ignore-whitespaces carries a number (10005), and only it
      // is placed on the CodeCompare toolbar, at 20. All four appear on popup 1148276001 at 210
      // through 240.
      commands.AddCommand(ResourceStrings.LoadString(1148273556),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.IgnoreWhitespacesCmdText,
        CodeCompareSR.IgnoreWhitespacesToolTip,
        10005,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273548),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.IgnoreCommentsCmdText,
        CodeCompareSR.IgnoreCommentsCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273571),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.IgnoreLineBreaksCmdText,
        CodeCompareSR.IgnoreLineBreaksCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273496),
        ShellStrings.GetResourceStringB(),
        ShellStrings.GetResourceStringWithSuffixA(),
        CodeCompareSR.IgnoreCaseCmdText,
        CodeCompareSR.IgnoreCaseCmdToolTip,
        -1,
        CommandBehaviour.None);


      // From here GetResourceStringC is paired with GetResourceStringWithSuffixB. The first four
      // calls reuse the keys and text of the first and second activate and activate-path commands
      // registered under GetResourceStringB. There is no third-pane counterpart in this block.
      commands.AddCommand(ResourceStrings.LoadString(1148274587),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.ActivateFirstCmdText,
        CodeCompareSR.ActivateFirstCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274575),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.ActivateSecondCmdText,
        CodeCompareSR.ActivateSecondCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);

      commands.AddCommand(ResourceStrings.LoadString(1148274518),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.ActivateFirstPathCmdText,
        CodeCompareSR.ActivateFirstPathCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148274510),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.ActivateSecondPathCmdText,
        CodeCompareSR.ActivateSecondPathCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);

      // Copy path, delete and open-in-explorer pass -1 and None. No AddBarControl call in this
      // method uses their keys.
      commands.AddCommand(ResourceStrings.LoadString(1148273483),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.CopyPathCmdText,
        CodeCompareSR.CopyPathCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273528),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.DeleteCmdText,
        CodeCompareSR.DeleteCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273511),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.OpenInExplorerCmdText,
        CodeCompareSR.OpenInExplorerCmdToolTip,
        -1,
        CommandBehaviour.None);

      // Refresh selected uses CheckAsRadio, the only command in this block that does. It is placed
      // on popup 1148275912 at 130, after start-refresh at 110.
      commands.AddCommand(ResourceStrings.LoadString(1148273434),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.RefreshSelectedCmdText,
        CodeCompareSR.RefreshSelectedCmdToolTip,
        -1,
        CommandBehaviour.CheckAsRadio);
      commands.AddCommand(ResourceStrings.LoadString(1148273456),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.RenameCmdText,
        CodeCompareSR.RenameCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273471),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.CreateFolderCmdText,
        CodeCompareSR.CreateFolderCmdToolTip,
        -1,
        CommandBehaviour.None);

      // Only collapse-all carries a number (10006), and only it is placed on the folder compare
      // toolbar, at 410. Both expand-all and collapse-all appear on popup 1148275912 at 220 and
      // 230.
      commands.AddCommand(ResourceStrings.LoadString(1148273360),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.ExpandAllCmdText,
        CodeCompareSR.ExpandAllCmdToolTip,
        -1,
        CommandBehaviour.None);
      commands.AddCommand(ResourceStrings.LoadString(1148273344),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.CollapseAllCmdText,
        CodeCompareSR.CollapseAllCmdToolTip,
        10006,
        CommandBehaviour.None);


      // These copy commands pair GetResourceStringC with GetResourceStringH, the same third
      // argument as the first block. On the folder compare toolbar copy-to-right sits at 210
      // before copy-to-left at 230. On popup 1148275841 it is 310 then 320.
      commands.AddCommand(ResourceStrings.LoadString(1148273394),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.CopyToLeftCmdText,
        CodeCompareSR.CopyToLeftCmdToolTip,
        10029,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273381),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.CopyToRightCmdText,
        CodeCompareSR.CopyToRightCmdToolTip,
        10028,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273303),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.CopyAllToLeftCmdText,
        CodeCompareSR.CopyAllToLeftCmdToolTip,
        10031,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273291),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.CopyAllToRightCmdText,
        CodeCompareSR.CopyAllToRightCmdToolTip,
        10030,
        CommandBehaviour.BeginGroup);
      // Next/previous change for this block use keys 1148273342 and 1148273237, which differ from
      // the GetResourceStringB keys. The folder compare toolbar (110/120) and popup 1148275841
      // (210/220) use these keys, so each bar reaches its own copy of the command.
      commands.AddCommand(ResourceStrings.LoadString(1148273342),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.NextChangeCmdText,
        CodeCompareSR.NextChangeCmdToolTip,
        10003,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273237),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.PreviousChangeCmdText,
        CodeCompareSR.PreviousChangeCmdToolTip,
        10004,
        CommandBehaviour.BeginGroup);
      // Both hide-identical toggles are placed only on popup 1148275841, at 110 and 120, ahead of
      // the navigation items at 210.
      commands.AddCommand(ResourceStrings.LoadString(1148273228),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.HideIdenticalFilesCmdText,
        CodeCompareSR.HideIdenticalFilesCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);
      commands.AddCommand(ResourceStrings.LoadString(1148273261),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.HideIdenticalFoldersCmdText,
        CodeCompareSR.HideIdenticalFoldersCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);


      // Copy to folder carries 10001 and is placed on popup 1148275841 at 330. That puts it after
      // the copy-to-right (310) and copy-to-left (320) items.
      commands.AddCommand(ResourceStrings.LoadString(1148273164),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.CopyToFolderCmdText,
        CodeCompareSR.CopyToFolderCmdToolTip,
        10001,
        CommandBehaviour.BeginGroup);


      // The three column toggles go into submenu 1148275838 with name at 301, size at 310 and date
      // at 320. Name comes first there even though it is registered last.
      commands.AddCommand(ResourceStrings.LoadString(1148273185),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.ShowSizeColumnCmdText,
        CodeCompareSR.ShowSizeColumnCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);

      commands.AddCommand(ResourceStrings.LoadString(1148276180),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.ShowDateColumnCmdText,
        CodeCompareSR.ShowDateColumnCmdToolTip,
        -1,
        CommandBehaviour.BeginGroup);

      commands.AddCommand(ResourceStrings.LoadString(1148276171),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.ShowNameColumnCmdText,
        CodeCompareSR.ShowNameColumnCmdToolTip,
        -1,
        CommandBehaviour.None);


      // The four select commands are placed on popup 1148275841 at 510 through 540, in the same
      // order they are registered.
      commands.AddCommand(ResourceStrings.LoadString(1148276222),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.SelectAddedCmdText,
        CodeCompareSR.SelectAddedCmdToolTip,
        -1,
        CommandBehaviour.None);

      commands.AddCommand(ResourceStrings.LoadString(1148276112),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.SelectRemovedCmdText,
        CodeCompareSR.SelectRemovedCmdToolTip,
        -1,
        CommandBehaviour.None);

      commands.AddCommand(ResourceStrings.LoadString(1148276100),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.SelectModifiedCmdText,
        CodeCompareSR.SelectModifiedCmdToolTip,
        -1,
        CommandBehaviour.None);

      commands.AddCommand(ResourceStrings.LoadString(1148276155),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringH(),
        CodeCompareSR.InvertSelectionCmdText,
        CodeCompareSR.InvertSelectionCmdToolTip,
        -1,
        CommandBehaviour.None);

      // Select all switches back to GetResourceStringWithSuffixB as its third argument. No
      // AddBarControl call in this method uses its key.
      commands.AddCommand(ResourceStrings.LoadString(1148276049),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.SelectAllCmdText,
        CodeCompareSR.SelectAllCmdToolTip,
        -1,
        CommandBehaviour.None);

      // The open-folder commands close the command block. Their keys are placed on bar 1148276704
      // at 500 and 501.
      commands.AddCommand(ResourceStrings.LoadString(1148276033),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.OpenFirstFolderCmdText,
        CodeCompareSR.OpenFirstFolderCmdToolTip,
        10009,
        CommandBehaviour.CheckAsRadio);
      commands.AddCommand(ResourceStrings.LoadString(1148276087),
        ShellStrings.GetResourceStringC(),
        ShellStrings.GetResourceStringWithSuffixB(),
        CodeCompareSR.OpenSecondFolderCmdText,
        CodeCompareSR.OpenSecondFolderCmdToolTip,
        10010,
        CommandBehaviour.CheckAsRadio);


      // Two contexts are registered, GetResourceStringD with GetPrimaryGuid and GetResourceStringE
      // with GetSecondaryGuid. These same two ShellStrings values are the only context names
      // passed to the visibility calls at the end, so the registration comes first.
      uIContextsService.RegisterUIContext(ShellStrings.GetResourceStringD(), ShellStrings.GetPrimaryGuid());
      uIContextsService.RegisterUIContext(ShellStrings.GetResourceStringE(), ShellStrings.GetSecondaryGuid());

      #region Toolbars

      // The standard toolbar is the only one of the four toolbars that passes true in the sixth
      // argument. All four pass null as the fourth argument and Guid.Empty last. Its key
      // 1148287536 is the bar named by the file-open, refresh and swap controls below. No
      // SetCommandBarAutoVisibility call names it.
      commandBars.AddCommandBar(CommandBarType.Toolbar,
        ResourceStrings.LoadString(1148287536),
        CodeCompareSR.ToolbarStandard, null, 10, true, null, 
        null, System.Guid.Empty);

      // The other toolbars pass 20, 25 and 30 where the standard toolbar passes 10. Their keys are
      // reused below as the target bars for the CodeCompare, layout and folder compare controls.
      commandBars.AddCommandBar(CommandBarType.Toolbar,
        ResourceStrings.LoadString(1148276076),
        CodeCompareSR.ToolbarCodeCompare, null, 20, false, null, null, System.Guid.Empty);
      commandBars.AddCommandBar(CommandBarType.Toolbar,
        ResourceStrings.LoadString(1148275998),
        CodeCompareSR.ToolbarLayout, null, 25, false, null, null, System.Guid.Empty);
      commandBars.AddCommandBar(CommandBarType.Toolbar,
        ResourceStrings.LoadString(1148275981),
        CodeCompareSR.ToolbarFolderCompare, null, 30, false, null, null, System.Guid.Empty);

      // The four popups created here all name key 1148275929 as their fourth argument. They come
      // in pairs that share a display name and number: 1148276001 and 1148275912 share
      // CompareBar_DisplayName and 550, while 1148275938 and 1148275841 share
      // ChangesBar_DisplayName and 560. Within each pair, the two popups are tied to different
      // contexts at the end of the method.
      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148276001),
        CodeCompareSR.CompareBar_DisplayName,
        ResourceStrings.LoadString(1148275929),
        550, false, null, null, System.Guid.Empty);
      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148275912),
        CodeCompareSR.CompareBar_DisplayName,
        ResourceStrings.LoadString(1148275929),
        550, false, null, null, System.Guid.Empty);

      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148275938),
        CodeCompareSR.ChangesBar_DisplayName,
        ResourceStrings.LoadString(1148275929),
        560, false, null, null, System.Guid.Empty);
      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148275841),
        CodeCompareSR.ChangesBar_DisplayName,
        ResourceStrings.LoadString(1148275929),
        560, false, null, null, System.Guid.Empty);

      // The layout popup also hangs off key 1148275929, with 565. It receives the same seven items
      // as the layout toolbar, at identical position values.
      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148275902),
        CodeCompareSR.MenuLayout_DisplayName,
        ResourceStrings.LoadString(1148275929),
        565, false, null, null, System.Guid.Empty);

      // These four popups name another popup created above as their fourth argument. Language and
      // compare-text name 1148276001, columns names 1148275912, and synchronize names 1148275841.
      // Unlike the popups above, all four pass true in the sixth argument.
      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148275793),
        CodeCompareSR.SubMenuLanguageBar_DisplayName,
        ResourceStrings.LoadString(1148276001), 500, true, null, null, System.Guid.Empty);

      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148275783),
        CodeCompareSR.SubMenuCompareTextBar_DisplayName,
        ResourceStrings.LoadString(1148276001), 620, true, null, null, System.Guid.Empty);

      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148275838),
        CodeCompareSR.SubMenuColumnsBar_DisplayName,
        ResourceStrings.LoadString(1148275912), 300, true, null, null, System.Guid.Empty);
      commandBars.AddCommandBar(CommandBarType.Popup,
        ResourceStrings.LoadString(1148275733),
        CodeCompareSR.SubMenuSynchronizeBar_DisplayName,
        ResourceStrings.LoadString(1148275841),
        340, true, null, null, System.Guid.Empty);

      #endregion Toolbars

      #region Controls

      // Every AddBarControl call passes a control type, the key of a command, the same
      // ShellStrings value (A, B or C) that command was registered with, the key of a target bar,
      // a number, and either a flag or null. For example, this call uses key 1148281011 and
      // GetResourceStringA, the same pair as the AddCommand call above that uses GoProCmdText.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148281011),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148275929),
        1000,
        CommandBarItemFlags.BeginGroup);

      // Standard toolbar items are numbered 10, 110, 120, 210, 220, 310, 410 and 420. Only the
      // items at 10 and 310 pass CommandBarItemFlags.BeginGroup, and the others pass null.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148281089),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148287536),
        10,
        CommandBarItemFlags.BeginGroup);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148281140),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148287536),
        110, null);

      // This control and several later ones pass LoadString(1148281068) as the third argument, not
      // a ShellStrings value. The key in the second argument is not among those passed to
      // AddCommand in this method.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148275724),
        ResourceStrings.LoadString(1148281068),
        ResourceStrings.LoadString(1148287536),
        120, null);

      // For DynamicMRUFilesGroup the last argument is another LoadString key, not a flag or null.
      // The two groups sit at 210 and 220 on the standard toolbar, each with its own trailing key.
      commandBars.AddBarControl(CommandBarControlType.DynamicMRUFilesGroup,
        ResourceStrings.LoadString(1148275769),
        ResourceStrings.LoadString(1148281068),
        ResourceStrings.LoadString(1148287536),
        210,
        ResourceStrings.LoadString(1148275746));

      commandBars.AddBarControl(CommandBarControlType.DynamicMRUFilesGroup,
        ResourceStrings.LoadString(1148276694),
        ResourceStrings.LoadString(1148281068),
        ResourceStrings.LoadString(1148287536),
        220,
        ResourceStrings.LoadString(1148276675));

      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273842),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148287536),
        310,
        CommandBarItemFlags.BeginGroup);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273831),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148287536),
        410, null);

      // This standard toolbar item at 420 follows swap left/right at 410. Like the control at 120,
      // it passes LoadString(1148281068) as the third argument.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276727),
        ResourceStrings.LoadString(1148281068),
        ResourceStrings.LoadString(1148287536),
        420, null);

      // CodeCompare toolbar items run 10, 20, 110, 120, 210, 220, 310, 320, 410, 420, then the
      // combo box at 510 and structure comparison at 520. Within each group of two, the tens digit
      // steps by one.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273822),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276076),
        10, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273556),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276076),
        20, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274433),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276076),
        110, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274480),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276076),
        120, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273610),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276076),
        210, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273663),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276076),
        220, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273688),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276076),
        310, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273764),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276076),
        320, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273700),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276076),
        410, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273679),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276076),
        420, null);
      // The language selector goes in through AddBarComboBox, not AddBarControl. After the
      // position 510 it passes 80 and true. Its key is the SubMenu command registered above with
      // GetResourceStringB.
      commandBars.AddBarComboBox(CommandBarControlType.ComboBox,
        ResourceStrings.LoadString(1148274265),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276076),
        510,
        80,
        true);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274371),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276076),
        520, null);

      // Folder compare toolbar items use the GetResourceStringC commands: next/previous change at
      // 110/120, copy right/left at 210/230, copy all right/left at 310/320, and collapse all at
      // 410.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273342),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275981),
        110, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273237),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275981),
        120, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273381),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275981),
        210, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273394),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275981),
        230, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273291),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275981),
        310, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273303),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275981),
        320, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273344),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275981),
        410, null);

      // Layout toolbar items are numbered 10, 20, 30, 40, 50, 110 and 120. The layout popup
      // repeats this list and these numbers exactly.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272651),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275998),
        10, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272758),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275998),
        20, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272656),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275998),
        30, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272771),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275998),
        40, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272801),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275998),
        50, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272675),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275998),
        110, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273621),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275998),
        120, null);

      // Bar 1148276704 holds the three new/create items at 410 to 430, then the open-file items at
      // 500 to 502. The open-folder items that follow reuse 500 and 501.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148281089),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276704),
        410, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148281133),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276704),
        420, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148281140),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276704),
        430, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274652),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276704),
        500, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274672),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276704),
        501, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274663),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276704),
        502, null);


      // These two controls share bar 1148276704 and the positions 500 and 501 with the first two
      // open-file controls. They differ from them in the command key and in passing
      // GetResourceStringC instead of GetResourceStringA.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276033),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148276704),
        500, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276087),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148276704),
        501, null);

      // Both items on bar 1148276627 pass LoadString(1148281068) as the third argument, at 3020
      // and 3030. These are the largest position values after the 1000 used for key 1148281011.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148281087),
        ResourceStrings.LoadString(1148281068),
        ResourceStrings.LoadString(1148276627),
        3020, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276610),
        ResourceStrings.LoadString(1148281068),
        ResourceStrings.LoadString(1148276627),
        3030, null);

      // Bar 1148276569 receives three items that pass LoadString(1148276646) as the third
      // argument, at 410 to 430. It then gets the structure navigator command at 530 and one more
      // item at 550.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276663),
        ResourceStrings.LoadString(1148276646),
        ResourceStrings.LoadString(1148276569),
        410, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276552),
        ResourceStrings.LoadString(1148276646),
        ResourceStrings.LoadString(1148276569),
        420, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276601),
        ResourceStrings.LoadString(1148276646),
        ResourceStrings.LoadString(1148276569),
        430, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148281028),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276569),
        530, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276591),
        ResourceStrings.LoadString(1148281068),
        ResourceStrings.LoadString(1148276569),
        550, null);

      // Popup 1148276001 is filled in four groups. Refresh and the three swaps are at 10 to 130,
      // ignore options and similar lines at 210 to 250, and structure comparison at 510.
      // Synchronize scrollbars at 650 comes after the compare-text submenu, which that popup holds
      // at 620.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273842),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276001),
        10, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273831),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276001),
        110, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273755),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276001),
        120, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273742),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148276001),
        130, null);

      // The four ignore items are numbered 210, 220, 230 and 240 in the same order as their
      // AddCommand calls. Similar lines detection follows at 250.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273556),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276001),
        210, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273548),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276001),
        220, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273571),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276001),
        230, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273496),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276001),
        240, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272735),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276001),
        250, null);

      // The twelve language items fill submenu 1148275793 at consecutive numbers. C# is 310, C++
      // 311, and so on up to XML at 321, one per language command registered earlier.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274252),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        310, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274281),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        311, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274177),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        312, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274233),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        313, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273104),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        314, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273099),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        315, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273128),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        316, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273029),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        317, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273085),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        318, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272981),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        319, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272972),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        320, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273004),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275793),
        321, null);

      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274371),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276001),
        510, null);
      // Submenu 1148275783 gets the three symbol comparison modes at 620, 630 and 640, with lines
      // first.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274333),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275783),
        620, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274429),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275783),
        630, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274363),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275783),
        640, null);

      // This item names popup 1148276001 directly rather than one of its submenus.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274471),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148276001),
        650, null);

      // Folder compare popup 1148275912 mixes commands registered with GetResourceStringA and
      // GetResourceStringC. Refresh and swap come from the first block, while refresh-selected,
      // expand-all and collapse-all come from the third.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273842),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148275912),
        110, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273434),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275912),
        130, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273831),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148275912),
        210, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273360),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275912),
        220, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273344),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275912),
        230, null);

      // Columns submenu 1148275838 receives the three column toggles, with name first at 301.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276171),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275838),
        301, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273185),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275838),
        310, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276180),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275838),
        320, null);

      // Popup 1148275938, the changes popup tied to the GetResourceStringD context, holds smart
      // collapse at 210, next/previous change at 310/320, and next/previous conflict at 410/420.
      // The four replace commands follow at 510 to 620.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273822),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148275938),
        210, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274433),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275938),
        310, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148274480),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275938),
        320, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273610),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275938),
        410, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273663),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275938),
        420, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273688),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148275938),
        510, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273764),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148275938),
        520, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273700),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148275938),
        610, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273679),
        ShellStrings.GetResourceStringA(),
        ResourceStrings.LoadString(1148275938),
        620, null);

      // Popup 1148275841, the changes popup tied to the GetResourceStringE context, uses the
      // GetResourceStringC commands: hide-identical toggles, change navigation, copy commands and
      // copy-to-folder. The select items are added to it after the synchronize submenu items.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273228),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        110, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273261),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        120, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273342),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        210, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273237),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        220, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273381),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        310, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273394),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        320, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273164),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        330, null);

      // The synchronize submenu 1148275733 holds only the two copy-all commands, with right at 410
      // before left at 420.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273291),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275733),
        410, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273303),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275733),
        420, null);

      // These select items are added to popup 1148275841 at 510 to 540, after the copy-to-folder
      // item at 330.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276222),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        510, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276112),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        520, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276100),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        530, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148276155),
        ShellStrings.GetResourceStringC(),
        ResourceStrings.LoadString(1148275841),
        540, null);

      // This repeats the layout toolbar's seven items on the layout popup 1148275902, with the
      // same keys, ShellStrings values and position numbers.
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272651),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275902),
        10, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272758),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275902),
        20, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272656),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275902),
        30, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272771),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275902),
        40, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272801),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275902),
        50, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148272675),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275902),
        110, null);
      commandBars.AddBarControl(CommandBarControlType.StandardMenuItem,
        ResourceStrings.LoadString(1148273621),
        ShellStrings.GetResourceStringB(),
        ResourceStrings.LoadString(1148275902),
        120, null);

      #endregion Controls

      #region BarVisibility

      // bar visibility
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148276001), ShellStrings.GetResourceStringD());
      // Bars are split between the two registered contexts. 1148276001, 1148276076, 1148275998,
      // 1148282199, 1148275938 and 1148275902 use GetResourceStringD. 1148275912, 1148275981 and
      // 1148275841 use GetResourceStringE. Each same-named popup pair from above ends up with one
      // popup under each context.
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148275912), ShellStrings.GetResourceStringE());
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148275981), ShellStrings.GetResourceStringE());
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148275841), ShellStrings.GetResourceStringE());
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148276076), ShellStrings.GetResourceStringD());
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148275998), ShellStrings.GetResourceStringD());
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148282199), ShellStrings.GetResourceStringD());
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148275938), ShellStrings.GetResourceStringD());
      // After this last bar call, the tool window for ApplicationIdentity.ApplicationId is also
      // tied to the GetResourceStringD context.
      uIContextsService.SetCommandBarAutoVisibility(ResourceStrings.LoadString(1148275902), ShellStrings.GetResourceStringD());

      // tool window visibility
      uIContextsService.SetToolWindowAutoVisibility(ApplicationIdentity.ApplicationId, ShellStrings.GetResourceStringD());

      #endregion BarVisibility
    }
    #endregion Public methods
  }

}
