using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Devart.CodeCompare.Studio {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class CodeCompareSR {
        // Fields
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        // Methods
        internal CodeCompareSR() {
        }

        // Properties
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager manager = new ResourceManager(ResourceStrings.LoadString(1148281670), typeof(CodeCompareSR).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string ActivateFirstCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281700), resourceCulture);
            }
        }

        internal static string ActivateFirstCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281601), resourceCulture);
            }
        }

        internal static string ActivateFirstPathCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281663), resourceCulture);
            }
        }

        internal static string ActivateFirstPathCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281564), resourceCulture);
            }
        }

        internal static string ActivateSecondCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281598), resourceCulture);
            }
        }

        internal static string ActivateSecondCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281498), resourceCulture);
            }
        }

        internal static string ActivateSecondPathCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281531), resourceCulture);
            }
        }

        internal static string ActivateSecondPathCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281435), resourceCulture);
            }
        }

        internal static string ActivateThirdCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281468), resourceCulture);
            }
        }

        internal static string ActivateThirdCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281369), resourceCulture);
            }
        }

        internal static string ActivateThirdPathCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281399), resourceCulture);
            }
        }

        internal static string ActivateThirdPathCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284372), resourceCulture);
            }
        }

        internal static string CenterRightViewModeCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284406), resourceCulture);
            }
        }

        internal static string CenterRightViewModeCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284313), resourceCulture);
            }
        }

        internal static string ChangesBar_DisplayName {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284349), resourceCulture);
            }
        }

        internal static string ChooseCppCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284248), resourceCulture);
            }
        }

        internal static string ChooseCppCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284273), resourceCulture);
            }
        }

        internal static string ChooseCSharpCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284267), resourceCulture);
            }
        }

        internal static string ChooseCSharpLanguageCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284166), resourceCulture);
            }
        }

        internal static string ChooseCSSCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284200), resourceCulture);
            }
        }

        internal static string ChooseCSSCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284097), resourceCulture);
            }
        }

        internal static string ChooseHTMLCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284155), resourceCulture);
            }
        }

        internal static string ChooseHTMLCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284051), resourceCulture);
            }
        }

        internal static string ChooseJavaCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284044), resourceCulture);
            }
        }

        internal static string ChooseJavaCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284068), resourceCulture);
            }
        }

        internal static string ChooseJavaScriptCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283969), resourceCulture);
            }
        }

        internal static string ChooseJavaScriptCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284031), resourceCulture);
            }
        }

        internal static string ChooseLanguageCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283934), resourceCulture);
            }
        }

        internal static string ChooseLanguageCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283962), resourceCulture);
            }
        }

        internal static string ChoosePascalCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284891), resourceCulture);
            }
        }

        internal static string ChoosePascalCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284917), resourceCulture);
            }
        }

        internal static string ChoosePHPCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284816), resourceCulture);
            }
        }

        internal static string ChoosePHPCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284809), resourceCulture);
            }
        }

        internal static string ChooseSQLCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284835), resourceCulture);
            }
        }

        internal static string ChooseSQLCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284760), resourceCulture);
            }
        }

        internal static string ChooseTextCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284786), resourceCulture);
            }
        }

        internal static string ChooseTextCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284778), resourceCulture);
            }
        }

        internal static string ChooseVisualBasicCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284679), resourceCulture);
            }
        }

        internal static string ChooseVisualBasicCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284708), resourceCulture);
            }
        }

        internal static string ChooseXMLCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284614), resourceCulture);
            }
        }

        internal static string ChooseXMLCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284671), resourceCulture);
            }
        }

        internal static string CloseCurrentTabCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284569), resourceCulture);
            }
        }

        internal static string CloseCurrentTabToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284596), resourceCulture);
            }
        }

        internal static string CollapseAllCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284499), resourceCulture);
            }
        }

        internal static string CollapseAllCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284490), resourceCulture);
            }
        }

        internal static string ColorsOptions {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284518), resourceCulture);
            }
        }

        internal static string CompareBar_DisplayName {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284442), resourceCulture);
            }
        }

        internal static string ContextFolderCompare {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284473), resourceCulture);
            }
        }

        internal static string CopyAllToLeftCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283346), resourceCulture);
            }
        }

        internal static string CopyAllToLeftCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283343), resourceCulture);
            }
        }

        internal static string CopyAllToRightCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283373), resourceCulture);
            }
        }

        internal static string CopyAllToRightCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283273), resourceCulture);
            }
        }

        internal static string CopyPathCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283302), resourceCulture);
            }
        }

        internal static string CopyPathCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283228), resourceCulture);
            }
        }

        internal static string CopyToFolderCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283255), resourceCulture);
            }
        }

        internal static string CopyToFolderCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283153), resourceCulture);
            }
        }

        internal static string CopyToLeftCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283148), resourceCulture);
            }
        }

        internal static string CopyToLeftCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283172), resourceCulture);
            }
        }

        internal static string CopyToRightCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283073), resourceCulture);
            }
        }

        internal static string CopyToRightCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283128), resourceCulture);
            }
        }

        internal static string CreateFolderCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283028), resourceCulture);
            }
        }

        internal static string CreateFolderCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283022), resourceCulture);
            }
        }

        internal static string CreateFromExistingCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283053), resourceCulture);
            }
        }

        internal static string CreateFromExistingCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148282957), resourceCulture);
            }
        }

        internal static string DeleteCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148282990), resourceCulture);
            }
        }

        internal static string DeleteCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148282882), resourceCulture);
            }
        }

        internal static string EmptyStructureNavigatorToolWindow {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148282939), resourceCulture);
            }
        }

        internal static string ExpandAllCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283843), resourceCulture);
            }
        }

        internal static string ExpandAllCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283896), resourceCulture);
            }
        }

        internal static string FileCompareFileFilter {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283794), resourceCulture);
            }
        }

        internal static string FileCompareMoniker {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283790), resourceCulture);
            }
        }

        internal static string FileOptions {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283817), resourceCulture);
            }
        }

        internal static string FolderCompareFileFilter {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283739), resourceCulture);
            }
        }

        internal static string FolderCompareMoniker {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283769), resourceCulture);
            }
        }

        internal static string FolderComparison {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281209), resourceCulture);
            }
        }

        internal static string FolderFilter {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281156), resourceCulture);
            }
        }

        internal static string FolderMisc {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148281198), resourceCulture);
            }
        }

        internal static string FolderOptions {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283666), resourceCulture);
            }
        }

        internal static string FullRefreshCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283654), resourceCulture);
            }
        }

        internal static string FullRefreshCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283681), resourceCulture);
            }
        }

        internal static string GoProCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283613), resourceCulture);
            }
        }

        internal static string GoProCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283598), resourceCulture);
            }
        }

        internal static string HideIdenticalFilesCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283620), resourceCulture);
            }
        }

        internal static string HideIdenticalFilesCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283524), resourceCulture);
            }
        }

        internal static string HideIdenticalFoldersCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283561), resourceCulture);
            }
        }

        internal static string HideIdenticalFoldersCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283467), resourceCulture);
            }
        }

        internal static string HorizontalLayoutCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283502), resourceCulture);
            }
        }

        internal static string HorizontalLayoutCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283404), resourceCulture);
            }
        }

        internal static string IgnoreCaseCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148283439), resourceCulture);
            }
        }

        internal static string IgnoreCaseCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286407), resourceCulture);
            }
        }

        internal static string IgnoreCommentsCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286432), resourceCulture);
            }
        }

        internal static string IgnoreCommentsCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286364), resourceCulture);
            }
        }

        internal static string IgnoreLineBreaksCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286397), resourceCulture);
            }
        }

        internal static string IgnoreLineBreaksCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286299), resourceCulture);
            }
        }

        internal static string IgnoreWhitespacesCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286330), resourceCulture);
            }
        }

        internal static string IgnoreWhitespacesToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286235), resourceCulture);
            }
        }

        internal static string InsertAfterToLeftCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286264), resourceCulture);
            }
        }

        internal static string InsertAfterToLeftCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286169), resourceCulture);
            }
        }

        internal static string InsertAfterToRightCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286203), resourceCulture);
            }
        }

        internal static string InsertAfterToRightCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286107), resourceCulture);
            }
        }

        internal static string InsertBeforeToLeftCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286140), resourceCulture);
            }
        }

        internal static string InsertBeforeToLeftCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286044), resourceCulture);
            }
        }

        internal static string InsertBeforeToRightCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286049), resourceCulture);
            }
        }

        internal static string InsertBeforeToRightCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285952), resourceCulture);
            }
        }

        internal static string InvertSelectionCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285988), resourceCulture);
            }
        }

        internal static string InvertSelectionCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286915), resourceCulture);
            }
        }

        internal static string LeftCenterRightViewModeCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286947), resourceCulture);
            }
        }

        internal static string LeftCenterRightViewModeCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286854), resourceCulture);
            }
        }

        internal static string LeftCenterViewModeCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286894), resourceCulture);
            }
        }

        internal static string LeftCenterViewModeCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286798), resourceCulture);
            }
        }

        internal static string LeftRightBottomViewModeCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286739), resourceCulture);
            }
        }

        internal static string LeftRightBottomViewModeCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286774), resourceCulture);
            }
        }

        internal static string LeftRightViewModeCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286686), resourceCulture);
            }
        }

        internal static string LeftRightViewModeCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286719), resourceCulture);
            }
        }

        internal static string MenuLayout_DisplayName {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286593), resourceCulture);
            }
        }

        internal static string MsgFileAlreadyOpened {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286652), resourceCulture);
            }
        }

        internal static string MsgFliesAreTheSame {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286553), resourceCulture);
            }
        }

        internal static string NewFileCompareCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286576), resourceCulture);
            }
        }

        internal static string NewFileCompareCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286572), resourceCulture);
            }
        }

        internal static string NewFolderCompareCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286477), resourceCulture);
            }
        }

        internal static string NewFolderCompareCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148286507), resourceCulture);
            }
        }

        internal static string NextChangeCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285386), resourceCulture);
            }
        }

        internal static string NextChangeCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285410), resourceCulture);
            }
        }

        internal static string NextConflictCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285343), resourceCulture);
            }
        }

        internal static string NextConflictCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285369), resourceCulture);
            }
        }

        internal static string Office2003SkinCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285268), resourceCulture);
            }
        }

        internal static string Office2003SkinCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285296), resourceCulture);
            }
        }

        internal static string Office2010BlackSkinCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285201), resourceCulture);
            }
        }

        internal static string Office2010BlackSkinCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285232), resourceCulture);
            }
        }

        internal static string Office2010BlueSkinCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285140), resourceCulture);
            }
        }

        internal static string Office2010BlueSkinCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285172), resourceCulture);
            }
        }

        internal static string Office2010SilverSkinCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285081), resourceCulture);
            }
        }

        internal static string Office2010SilverSkinCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285115), resourceCulture);
            }
        }

        internal static string OpenFirstFileCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285022), resourceCulture);
            }
        }

        internal static string OpenFirstFileCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285051), resourceCulture);
            }
        }

        internal static string OpenFirstFolderCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284953), resourceCulture);
            }
        }

        internal static string OpenFirstFolderCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148284980), resourceCulture);
            }
        }

        internal static string OpenInExplorerCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285908), resourceCulture);
            }
        }

        internal static string OpenInExplorerCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285936), resourceCulture);
            }
        }

        internal static string OpenSecondFileCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285841), resourceCulture);
            }
        }

        internal static string OpenSecondFileCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285837), resourceCulture);
            }
        }

        internal static string OpenSecondFolderCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285866), resourceCulture);
            }
        }

        internal static string OpenSecondFolderCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285768), resourceCulture);
            }
        }

        internal static string OpenThirdFileCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285803), resourceCulture);
            }
        }

        internal static string OpenThirdFileCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285700), resourceCulture);
            }
        }

        internal static string Options {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285730), resourceCulture);
            }
        }

        internal static string PreviousChangeCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285648), resourceCulture);
            }
        }

        internal static string PreviousChangeCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285644), resourceCulture);
            }
        }

        internal static string PreviousConflictCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285677), resourceCulture);
            }
        }

        internal static string PreviousConflictCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285579), resourceCulture);
            }
        }

        internal static string RefreshSelectedCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285610), resourceCulture);
            }
        }

        internal static string RefreshSelectedCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285513), resourceCulture);
            }
        }

        internal static string RemoveCurrentBlockCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285545), resourceCulture);
            }
        }

        internal static string RemoveCurrentBlockCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285449), resourceCulture);
            }
        }

        internal static string RenameCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148285482), resourceCulture);
            }
        }

        internal static string RenameCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288478), resourceCulture);
            }
        }

        internal static string ReplaceAllToLeftCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288503), resourceCulture);
            }
        }

        internal static string ReplaceAllToLeftCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288405), resourceCulture);
            }
        }

        internal static string ReplaceAllToRightCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288436), resourceCulture);
            }
        }

        internal static string ReplaceAllToRightCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288341), resourceCulture);
            }
        }

        internal static string ReplaceToLeftCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288375), resourceCulture);
            }
        }

        internal static string ReplaceToLeftCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288272), resourceCulture);
            }
        }

        internal static string ReplaceToRightCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288270), resourceCulture);
            }
        }

        internal static string ReplaceToRightCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288298), resourceCulture);
            }
        }

        internal static string SelectAddedCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288203), resourceCulture);
            }
        }

        internal static string SelectAddedCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288226), resourceCulture);
            }
        }

        internal static string SelectAllCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288158), resourceCulture);
            }
        }

        internal static string SelectAllCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288183), resourceCulture);
            }
        }

        internal static string SelectModifiedCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288081), resourceCulture);
            }
        }

        internal static string SelectModifiedCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288077), resourceCulture);
            }
        }

        internal static string SelectRemovedCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288106), resourceCulture);
            }
        }

        internal static string SelectRemovedCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288007), resourceCulture);
            }
        }

        internal static string SevenSkinCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288037), resourceCulture);
            }
        }

        internal static string SevenSkinCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288986), resourceCulture);
            }
        }

        internal static string ShortcutSchemeBDS {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148289012), resourceCulture);
            }
        }

        internal static string ShortcutSchemeDefault {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148289004), resourceCulture);
            }
        }

        internal static string ShortcutSchemeVC6 {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288904), resourceCulture);
            }
        }

        internal static string ShowDateColumnCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288928), resourceCulture);
            }
        }

        internal static string ShowDateColumnCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288860), resourceCulture);
            }
        }

        internal static string ShowNameColumnCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288893), resourceCulture);
            }
        }

        internal static string ShowNameColumnCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288793), resourceCulture);
            }
        }

        internal static string ShowSizeColumnCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288822), resourceCulture);
            }
        }

        internal static string ShowSizeColumnCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288722), resourceCulture);
            }
        }

        internal static string SimilarLinesDetectionCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288755), resourceCulture);
            }
        }

        internal static string SimilarLinesDetectionCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288660), resourceCulture);
            }
        }

        internal static string SkinsBar_DisplayName {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288698), resourceCulture);
            }
        }

        internal static string SmartCollapseCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288599), resourceCulture);
            }
        }

        internal static string SmartCollapseCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288624), resourceCulture);
            }
        }

        internal static string SNHideIdenticalMembersCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288622), resourceCulture);
            }
        }

        internal static string SNHideIdenticalMembersCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148288562), resourceCulture);
            }
        }

        internal static string SNSortByTypeAndAlphabeticalCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287451), resourceCulture);
            }
        }

        internal static string SNSortByTypeAndAlphabeticalCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287458), resourceCulture);
            }
        }

        internal static string StartRefreshCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287374), resourceCulture);
            }
        }

        internal static string StartRefreshCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287400), resourceCulture);
            }
        }

        internal static string StructureComparisonCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287303), resourceCulture);
            }
        }

        internal static string StructureComparisonCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287334), resourceCulture);
            }
        }

        internal static string StructureNavigatorCaption {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287242), resourceCulture);
            }
        }

        internal static string SubMenuColumnsBar_DisplayName {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287274), resourceCulture);
            }
        }

        internal static string SubMenuCompareTextBar_DisplayName {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287182), resourceCulture);
            }
        }

        internal static string SubMenuLanguageBar_DisplayName {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287126), resourceCulture);
            }
        }

        internal static string SubMenuSynchronizeBar_DisplayName {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287165), resourceCulture);
            }
        }

        internal static string SwapLeftCenterCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287045), resourceCulture);
            }
        }

        internal static string SwapLeftCenterCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287073), resourceCulture);
            }
        }

        internal static string SwapLeftRightCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287006), resourceCulture);
            }
        }

        internal static string SwapLeftRightCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287035), resourceCulture);
            }
        }

        internal static string SwapRightCenterCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287961), resourceCulture);
            }
        }

        internal static string SwapRightCenterCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287988), resourceCulture);
            }
        }

        internal static string SymbolComparisonByLinesCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287892), resourceCulture);
            }
        }

        internal static string SymbolComparisonByLinesCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287931), resourceCulture);
            }
        }

        internal static string SymbolComparisonBySymbolsCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287811), resourceCulture);
            }
        }

        internal static string SymbolComparisonBySymbolsCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287848), resourceCulture);
            }
        }

        internal static string SymbolComparisonByWordsCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287794), resourceCulture);
            }
        }

        internal static string SymbolComparisonByWordsCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287705), resourceCulture);
            }
        }

        internal static string SynchronizeScrollbarsCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287713), resourceCulture);
            }
        }

        internal static string SynchronizeScrollbarsCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287618), resourceCulture);
            }
        }

        internal static string TextEditorAdvancedOptions {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287656), resourceCulture);
            }
        }

        internal static string ToolbarCodeCompare {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287560), resourceCulture);
            }
        }

        internal static string ToolbarFolderCompare {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287587), resourceCulture);
            }
        }

        internal static string ToolbarLayout {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287516), resourceCulture);
            }
        }

        internal static string ToolbarStandard {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287536), resourceCulture);
            }
        }

        internal static string UseBaseFileCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148287526), resourceCulture);
            }
        }

        internal static string UseBaseFileCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148274113), resourceCulture);
            }
        }

        internal static string UserSettings_CodeCompareCaption {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148274173), resourceCulture);
            }
        }

        internal static string UserSettings_CodeCompareDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148274051), resourceCulture);
            }
        }

        internal static string UserSettings_CompareCaption {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148274093), resourceCulture);
            }
        }

        internal static string UserSettings_CompareDescription {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148273999), resourceCulture);
            }
        }

        internal static string ViewStructureNavigatorCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148273941), resourceCulture);
            }
        }

        internal static string ViewStructureNavigatorCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148273977), resourceCulture);
            }
        }

        internal static string Vs2008SkinCmdText {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148273886), resourceCulture);
            }
        }

        internal static string Vs2008SkinCmdToolTip {
            get {
                return ResourceManager.GetString(ResourceStrings.LoadString(1148273910), resourceCulture);
            }
        }
    }
}
