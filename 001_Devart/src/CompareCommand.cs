/*
 * Handles comparison requests inside this process. It reports the existing IPCService listener,
 * asks for no new listener and processes every comparison. It passes each file or folder command
 * straight to IpcHelper.ProcessCommand once the matching compare service is registered.
 */
using CodeCompareCmd;
using Devart.CodeCompare.Ipc;
using Devart.Shell;
using Devart.Shell.Compare;

internal sealed class CompareCommand : CompareExecutor
{
    public CompareCommand() { }

    protected override PipeIdentifier GetCompareHandler()
    {
        return IPCService.Listener;
    }

    protected override bool NeedToCreateListener
    {
        get { return false; }
    }

    protected override bool IsNeedToProcessComparison()
    {
        return true;
    }

    protected override IpcResult SendFileComparisonCommand(IpcCommand cmd)
    {
        // The service is only checked for presence; the command itself is still run through
        // IpcHelper.
        var service = ServiceManager.GetService<IFileCompareService>();
        if (service != null)
        {
            IpcHelper.ProcessCommand(cmd);
            return IpcResult.Executed;
        }
        return IpcResult.FileCompareServiceNotRegistered;
    }

    protected override IpcResult SendFolderComparisonCommand(IpcCommand cmd)
    {
        var service = ServiceManager.GetService<IFolderCompareService>();
        if (service != null)
        {
            IpcHelper.ProcessCommand(cmd);
            return IpcResult.Executed;
        }
        return IpcResult.FileCompareServiceNotRegistered;
    }

	/// <summary>
	/// This override is empty, so each item keeps its own path and no temporary copy is made.
	/// </summary>
	protected override void CopyToTempFile(ref ComparedItemInfo item)
	{
	}		
}
