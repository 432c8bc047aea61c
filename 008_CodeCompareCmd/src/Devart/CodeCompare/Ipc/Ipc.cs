namespace Devart.CodeCompare.Ipc
{

    public enum EnvironmentChoiceBehavior
    {
        PromptVSOrSeveral,
        PromptSeveral,
        AlwaysUseStandalone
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
    }

    public enum IpcResult
    {
        Ok,
        NotSupported,
        Processed,
        Failed,
        FailedWithException,
        Timeout,

        /// <summary>
        /// Flags start at 0x100, above the low byte holding the base results (Ok = 0 through
        /// Timeout = 5), so a base result and per-file flags can be OR-ed into one value.
        /// </summary>
        File1ShouldBeCopied = 0x00000100,
        File2ShouldBeCopied = 0x00000200,
        File3ShouldBeCopied = 0x00000400,
        File4ShouldBeCopied = 0x00000800,
        File1InProject = 0x00001000,
        File2InProject = 0x00002000,
        File3InProject = 0x00004000,
        File4InProject = 0x00008000,
        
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

    public enum ListenerType
    {
        Standalone,
        VisualStudio,
        CommandLine
    }
}
