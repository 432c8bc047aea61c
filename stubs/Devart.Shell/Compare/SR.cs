// Stand-in for the shell framework's string resources SR (Devart.Shell.Compare), written from its
// callers (007 About box and closing prompt, 006 folder comparison): the keys they read, with
// short plain values; the About box's take the texts of its own designer code.
namespace Devart.Shell.Compare
{
  public static class SR
  {
    public static string AboutForm_this_Text { get { return "About {0}"; } }
    public static string AboutForm_lbName_Text { get { return "Devart Code Compare"; } }
    public static string AboutForm_lbVersion_Text { get { return "Version {0}"; } }
    public static string AboutForm_lbWeb_Text { get { return "Web:"; } }
    public static string AboutForm_lbSupport_Text { get { return "Email:"; } }
    public static string AboutForm_lbForumAddress_Text { get { return "forum.devart.com"; } }
    public static string AboutForm_btOk_Text { get { return "OK"; } }
    public static string AboutForm_lbWarning_Text
    {
      get
      {
        return "This computer program is protected by copyright law and international treaties. " +
          "Unauthorized reproduction or distribution of this program, or any portion of it, may result in " +
          "severe civil and criminal penalties, and will be prosecuted to the maximum extent possible under the law.";
      }
    }

    public static string Messages_CloseCaption { get { return "Close"; } }
    public static string CM_remember { get { return "Remember my choice"; } }

    public static string Cmd_CopyPath { get { return "Copy Path"; } }
    public static string Cmd_CopyToLeft { get { return "Copy to Left"; } }
    public static string Cmd_CopyToRight { get { return "Copy to Right"; } }
    public static string Cmd_Delete { get { return "Delete"; } }
    public static string Cmd_Folder_CopyPathDescr { get { return "Copy the full path of the selected item"; } }
    public static string Cmd_Folder_CopyToFolder { get { return "Copy to Folder..."; } }
    public static string Cmd_Folder_CopyToFolderDescr { get { return "Copy the selected items to a folder"; } }
    public static string Cmd_Folder_CreateFolder { get { return "Create Folder"; } }
    public static string Cmd_Folder_CreateFolderDescr { get { return "Create a folder"; } }
    public static string Cmd_Folder_DeleteDescr { get { return "Delete the selected items"; } }
    public static string Cmd_Tree_ExpandAll { get { return "Expand All"; } }
    public static string Cmd_Tree_ExpandAllDescr { get { return "Expand all folders"; } }

    public static string Compare_Normal { get { return "Ready"; } }
    public static string Compare_ComparingInfoText { get { return "Comparing..."; } }
    public static string Compare_EmptyFolderTitle { get { return "(none)"; } }

    public static string MsgDelete_OneConfirm { get { return "Delete the {0} \"{1}\"?"; } }
    public static string MsgDelete_MultiConfirm { get { return "Delete the selected items?"; } }
    public static string wordFile { get { return "file"; } }
    public static string wordFolder { get { return "folder"; } }
  }
}
