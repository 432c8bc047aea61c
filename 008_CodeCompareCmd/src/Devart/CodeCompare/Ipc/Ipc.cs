namespace Devart.CodeCompare.Ipc
{

    public enum EnvironmentChoiceBehavior
    {
        PromptVSOrSeveral,
        PromptSeveral,
        AlwaysUseStandalone,
        AlwaysUseVS,

        // The names the GUI (001) uses for the same choices.
        AskAlways = PromptVSOrSeveral,
        ShowList = PromptSeveral,
        CurrentComparison = AlwaysUseVS
    }

    public enum IpcCommandType
    {
        Ping,
        FileSupported,
        FileCompare,
        FolderCompare,
       
        FinishWait,
        RecommendedEnvSet,
        UseBinaryQuickComparisonBeforeOpen,
        Activate,
        CheckLab,

        // The names the GUI (001) and the Visual Studio package (002) use for the same commands.
        CompareFiles = FileCompare,
        CompareFolders = FolderCompare,
        CheckOpenableDocuments = FileSupported,
        ModifyEnvironmentChoice = RecommendedEnvSet,
        ModifyEnvironmentChoiceBehavior = UseBinaryQuickComparisonBeforeOpen,
        RaiseCodeCompareWindow = Activate,
        ShowCompareDialog = CheckLab,
    }

    public enum IpcResult
    {
        Ok,
        NotSupported,
        Processed,
        Failed,
        FailedWithException,
        Timeout,
        LoadStarted,
        ShellIsNotInitialized,

        // The names the GUI (001) and the Visual Studio package (002) use for the same results.
        OK = Ok,
        Success = Ok,
        CommandProcessStartedOnShell = Processed,
        Executed = Processed,
        Other = Processed,
        Error = Failed,
        OutOfMemory = FailedWithException,
        FileCompareService = NotSupported,
        FileCompareServiceNotRegistered = ShellIsNotInitialized,
        Configuration = ShellIsNotInitialized,

        /// <summary>
        /// Flags start at 0x100, above the low byte holding the base results (Ok = 0 through
        /// ShellIsNotInitialized = 7), so a base result and per-file flags can be OR-ed into one value.
        /// </summary>
        File1ShouldBeCopied = 0x00000100,
        File2ShouldBeCopied = 0x00000200,
        File3ShouldBeCopied = 0x00000400,
        File4ShouldBeCopied = 0x00000800,
        File1InProject = 0x00001000,
        File2InProject = 0x00002000,
        File3InProject = 0x00004000,
        File4InProject = 0x00008000,
        BadFile1 = File1ShouldBeCopied,
        BadFile2 = File2ShouldBeCopied,
        BadFile3 = File3ShouldBeCopied,
        BadFile4 = File4ShouldBeCopied,
        NotInProject1 = File1InProject,
        NotInProject2 = File2InProject,
        NotInProject3 = File3InProject,
        NotInProject4 = File4InProject,
        
        /// <summary>
        /// Four bits, one per file position, 0x0F00 in total.
        /// </summary>
        FilesShouldBeCopied = File1ShouldBeCopied | File2ShouldBeCopied | 
          File3ShouldBeCopied | File4ShouldBeCopied,
        
        FilesInProject = File1InProject | File2InProject |
          File3InProject | File4InProject,

        /// <summary>
        /// Masking with this strips the base result and keeps only the per-file flags; masking with
        /// ~FileSupportMask does the reverse.
        /// </summary>
        FileSupportMask = FilesShouldBeCopied | FilesInProject
    }

}
