/*
 * Drives one command-line comparison run: Execute parses switches, lets a derived class validate
 * them and pick a handler, then hands the work to Perform and turns the outcome into a process
 * exit code. Handler lookup scans the active IPC listeners, ranks those that accept the compared
 * files, and may ask the user to choose. Failing that, it starts a new environment under a
 * cross-process mutex and polls until that environment's listener appears. User preferences
 * (choice behavior and preferred environment id) live under the current user's registry options
 * key and are read on every access. When a derived class opens its own CommandLine listener, a
 * FinishWait command or the handler process going away ends the WinForms message loop, and the
 * exit code stored by that callback can become Execute's result.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using Devart.Shell.Compare;
using Devart.CodeCompare;
using Devart.CodeCompare.Ipc;
using Devart.Common;

#endregion

namespace CodeCompareCmd
{
    public abstract class Executor
    {
        /// <summary>
        /// Process exit codes; Execute prefers a non-zero code from its own steps over the one
        /// stored by IPC callbacks.
        /// </summary>
        protected const int ExitCodeNormal = 0;
        protected const int ExitCodeInvalidArgs = 1;
        protected const int ExitCodeError = 2;
        protected const int ExitCodeUpdate = 5;
        protected const int ExitCodeConflict = 10;

        /// <summary>
        /// Which kind of environment may receive the comparison. Default is the starting value
        /// unless the stored behavior forces Standalone; Auto comes from /A=A, or from /A=VS or
        /// /A=SA when that environment has no start info; VisualStudio also makes FindBestCandidate
        /// score Standalone listeners at zero.
        /// </summary>
        public enum EnvironmentType
        {
            Auto = 0,
            VisualStudio,
            Standalone,
            Default,
        };

        /// <summary>
        /// Upper-cased value of /R or /REF, exposed through SourceControl.
        /// </summary>
        private string sourceControl;
        /// <summary>
        /// Set by /B or /BLOCK; when passed to FindHandler it keeps the local handler out of the
        /// ranking.
        /// </summary>
        private bool blockedCaller = false;
        /// <summary>
        /// Reply of each VisualStudio listener to FileSupported, kept for the life of this object
        /// so the second scan in FindHandler does not send the query again; the key is the listener
        /// alone, so a later call with other items gets the earlier answer.
        /// </summary>
        private readonly Dictionary<PipeIdentifier, IpcResult> fileSupportCache =
            new Dictionary<PipeIdentifier, IpcResult>();
        private EnvironmentType application = EnvironmentType.Default;
        /// <summary>
        /// Built lazily by StartInfoStandalone and StartInfoVS and kept once found.
        /// </summary>
        private ProcessStartInfo standaloneProcessStartInfo;

        private ProcessStartInfo vsProcessStartInfo;
        /// <summary>
        /// Shows help and error messages; it is created at the start of every Execute and disposed
        /// at its end, so the Show* methods work only inside that call.
        /// </summary>
        private ISafeInvoker safeInvoker;
        private PipeIdentifier compareHandler;
        /// <summary>
        /// Set in FindHandler just before a Standalone start; it makes StartProcess return without
        /// waiting and makes Execute return ExitCodeUpdate.
        /// </summary>
        private bool updateDetected = false;
        /// <summary>
        /// Exit code written by OnIpcCommandReceived; reset at the start of Execute and returned
        /// only when the code from Execute's own steps is ExitCodeNormal.
        /// </summary>
        private int exitCode = ExitCodeNormal;

        //server mutex
        private static readonly Mutex mutex = new Mutex(false, @"DCVSComparePID");
        /// <summary>
        /// Trailing suffixes that ObtainLanguageExtension strips from SVN file names, along with
        /// ".r" followed by digits.
        /// </summary>
        private static readonly string[] sourceControlExtensions = new[] { ".scc", ".svc", ".vto" };
        /// <summary>
        /// LangExt values for which ValidateFileExtension will rename a file on disk.
        /// </summary>
        private static readonly string[] availableTmpExtensions = new[]
            {
                ".tmp", ".bak1", ".bak2", ".bak3", ".bak4", ".bak5", ".bak6"
            };

        /// <summary>
        /// Suffixes cut from file names for the MDASSVN and MDASTFS references, tried in this
        /// order.
        /// </summary>
        private static readonly string[] TfsExtensions = { ".c1", ".e1", ".c2", ".e2" };

        protected abstract string Help { get; }

        /// <summary>
        /// Key under the current user's hive that holds EnvironmentChoiceBehavior and
        /// EnvironmentId.
        /// </summary>
        protected readonly string ShellOptionsRegPath = ProductPaths.RegistryKey + @"\ShellOptions";
        /// <summary>
        /// Key read by IsUpdateDetected for the ProcessId and UpdateExePath values.
        /// </summary>
        protected readonly string ShellUpdateRegPath = ProductPaths.RegistryKey + @"\Updates";

        /// <summary>
        /// Grants the world SID full control of the named mutex, so processes running under any
        /// account can open and wait on it.
        /// </summary>
        static Executor()
        {
            var mutexSecurity = new MutexSecurity();
            var mutexRule = new MutexAccessRule(
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    MutexRights.FullControl,
                    AccessControlType.Allow);
            mutexSecurity.AddAccessRule(mutexRule);
            // Access rules exist on Windows only; elsewhere the mutex keeps the defaults.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                mutex.SetAccessControl(mutexSecurity);
        }

        protected Executor()
        {
        }

        protected virtual bool NeedToCreateListener { get { return true; } }

        protected PipeIdentifier CompareHandler
        {
            get { return compareHandler; }
        }

        protected string SourceControl
        {
            get { return sourceControl; }
        }

        protected bool BlockedCaller
        {
            get { return blockedCaller; }
        }

        /// <summary>
        /// Runs one full invocation. Order matters: the invoker exists before any parsing so errors
        /// can be shown, and the environment choice is reset from the registry before
        /// ParseArguments so that an /A switch can override it.
        /// </summary>
        public int Execute(string[] args)
        {
            SafeInvoker.SetCurrentThreadAsMain();

            // Kept apart from the field because IPC callbacks may set the field while Perform
            // runs.
            int exitCode = ExitCodeNormal;

            this.exitCode = ExitCodeNormal;

            CreateSafeInvoker();

            try
            {
                application = EnvironmentChoiceBehavior == EnvironmentChoiceBehavior.AlwaysUseStandalone
                    ? EnvironmentType.Standalone
                    : EnvironmentType.Default;

                if (!ParseArguments(args) || !ValidateParameters())
                {
                    exitCode = ExitCodeInvalidArgs;
                }
                else
                {
                    // When a derived class returns false here, no handler is looked up and the
                    // result is the field's code, normally ExitCodeNormal.
                    if (IsNeedToProcessComparison())
                    {
                        compareHandler = GetCompareHandler();

                        // Checked before the null test because StartProcess returns null once an
                        // update was found, which would otherwise be reported as an error.
                        if (updateDetected)
                        {
                            exitCode = ExitCodeUpdate;
                        }
                        else if (compareHandler == null)
                        {
                            exitCode = ExitCodeError;
                        }
                        else
                        {
                            exitCode = Perform();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shown here, before the finally block disposes the invoker.
                ShowError(ex.Message);
                exitCode = ExitCodeError;
            }
            finally
            {
                safeInvoker.Dispose();
            }

            if (exitCode != ExitCodeNormal)
                return exitCode;

            return this.exitCode;
        }

        /// <summary>
        /// Runs only with CompareHandler set and non-null; its return value becomes the exit code.
        /// </summary>
        protected abstract int Perform();

        /// <summary>
        /// A null result makes Execute return ExitCodeError.
        /// </summary>
        protected abstract PipeIdentifier GetCompareHandler();

        /// <summary>
        /// Handles the shared switches; an override can handle further names. A false return stops
        /// parsing and makes Execute return ExitCodeInvalidArgs, which here only /H does, after
        /// showing help. Positional values arrive with an empty parameter and fall through with
        /// isHandled false.
        /// </summary>
        protected virtual bool ParseArgument(string parameter, string value, ref bool isHandled)
        {
            isHandled = false;

            switch (parameter)
            {
                case "R":
                case "REF":
                    // Stored in upper case, the form that ObtainLanguageExtension compares
                    // against.
                    sourceControl = value.ToUpperInvariant();
                    isHandled = true;
                    break;
                case "B":
                case "BLOCK":
                    blockedCaller = true;
                    isHandled = true;
                    break;
                case "A":
                    application = ParseApplication(value);
                    isHandled = true;
                    break;
                case "H":
                    ShowHelp();
                    return false;
            }
            return true;
        }

        protected abstract bool ValidateParameters();

        protected virtual bool IsNeedToProcessComparison()
        {
            return true;
        }

        /// <summary>
        /// Skips listeners other than Standalone or VisualStudio, VisualStudio ones when Standalone
        /// is required, and the local handler when the caller is blocked. The score is 100 for the
        /// local handler or 1 otherwise, plus 15 per compared file the listener reports in its
        /// project, plus 5 for the stored preferred id, doubled for Standalone; e.g. a non-local
        /// VisualStudio listener with two files in its project scores 1+15+15=31, and a preferred
        /// non-local Standalone listener scores (1+5)*2=12.
        /// </summary>
        private PipeIdentifier FindBestCandidate(bool blockedCaller, bool fileNamesAreEmpty, bool appIsDefault, PipeIdentifier localHandler, ComparedItemInfo[] items, out bool canceled)
        {
            canceled = false;

            PipeIdentifier bestCandidate = null;
            int candidateRank = -1;

            List<PipeIdentifier> allSupportedCandidates = new List<PipeIdentifier>();

            List<PipeIdentifier> listeners = IPCService.GetActiveListeners();
            foreach (PipeIdentifier pipe in listeners)
            {
                bool isStandalone = pipe.ListenerType == ListenerType.Standalone;
                bool isVisualStudio = pipe.ListenerType == ListenerType.VisualStudio;

                if (!isVisualStudio && !isStandalone)
                    continue;

                if ((application == EnvironmentType.Standalone) && isVisualStudio)
                    continue;

                if (pipe.Equals(localHandler) && blockedCaller)
                    continue;

                IpcResult fileSupported = CheckFileSupport(pipe, items);

                // Any reply bit other than the four in-project flags means the listener cannot
                // take these files, so it is neither ranked nor offered in the dialog.
                if ((fileSupported & ~IpcResult.File1InProject & ~IpcResult.File2InProject & ~IpcResult.File3InProject & ~IpcResult.File4InProject) != 0)
                {
                    continue;
                }

                int cur = 0;

                // With VisualStudio requested, a Standalone listener still counts as supported but
                // scores 0, so any VisualStudio listener, scoring at least 1, wins over it.
                if (application == EnvironmentType.VisualStudio && isStandalone != false)
                {
                    cur = 0;
                }
                else
                {
                    cur = pipe.Equals(localHandler) ? 100 : 1;

                    if ((fileSupported & IpcResult.File1InProject) != IpcResult.Ok)
                        cur += 15;
                    if ((fileSupported & IpcResult.File2InProject) != IpcResult.Ok)
                        cur += 15;
                    if ((fileSupported & IpcResult.File3InProject) != IpcResult.Ok)
                        cur += 15;
                    if ((fileSupported & IpcResult.File4InProject) != IpcResult.Ok)
                        cur += 15;

                    if ((PreferedEnvironmentId == pipe.Guid))
                        cur += 5;

                    if (isStandalone)
                        cur *= 2;
                }

                // Strict greater-than keeps the earliest listener when scores are equal.
                if (cur > candidateRank)
                {
                    candidateRank = cur;
                    bestCandidate = pipe;
                }

                allSupportedCandidates.Add(pipe);
            }

            if (bestCandidate != null)
            {
                // The dialog is considered only with real file names, when Standalone is forced
                // neither by the stored behavior nor by this run, and when there are several
                // supported listeners or PromptVSOrSeveral is stored and the single listener is
                // VisualStudio.
                EnvironmentChoiceBehavior behavior = this.EnvironmentChoiceBehavior;

                // check allSupportedCandidates.Count - to preferred VS even if only one instance is active and is the local instance
                // but not prefered
                if (!fileNamesAreEmpty && (behavior != EnvironmentChoiceBehavior.AlwaysUseStandalone && application != EnvironmentType.Standalone) && (
                    (allSupportedCandidates.Count > 1 || (behavior == EnvironmentChoiceBehavior.PromptVSOrSeveral && allSupportedCandidates.Count == 1 &&
                    bestCandidate.ListenerType == ListenerType.VisualStudio)
                    )))
                {

                    // A score of 2 or less means no local handler, no file in a project and no
                    // preferred match: 1 for such a VisualStudio listener, 2 for a Standalone one,
                    // and 0 for a Standalone one when VisualStudio was requested.
                    if (candidateRank <= 2)
                    {
                        // the prefered environment was not found (or at least one of the compared files is not supported)
                        // ask for environment
                        using (EnvironmentChoiceDialog ecd = new EnvironmentChoiceDialog(bestCandidate, allSupportedCandidates))
                        {
                            ecd.ShowDialog();
                            if (ecd.DialogResult == DialogResult.OK)
                            {
                                // The user's choice is stored, and the setter notifies every
                                // listener when the value changes.
                                this.EnvironmentChoiceBehavior = ecd.UseStandalone ? EnvironmentChoiceBehavior.AlwaysUseStandalone : EnvironmentChoiceBehavior.AlwaysUseVS;

                                PipeIdentifier selected = ecd.SelectedHandler;
                                if (selected != null)
                                    PreferedEnvironmentId = selected.Guid;

                                // The selection may be null while canceled stays false;
                                // FindHandler then goes on to the mutex and may start an
                                // environment.
                                return selected;
                            }
                            else
                                canceled = true;
                            return null;
                        }
                    }
                }

                // A stored preference that lost to another listener is cleared, so it no longer
                // adds 5 on later runs.
                if (bestCandidate.Guid != PreferedEnvironmentId)
                {
                    PreferedEnvironmentId = Guid.Empty;
                }

                return bestCandidate;
            }
            else
                return null;
        }

        /// <summary>
        /// Searches for handler to send comparison to.
        /// </summary>
        /// <param name="blockedCaller">'blocked caller' flag value</param>
        /// <param name="items">list of compare-involved items</param>
        /// <returns>PipeIdentifier instance or null if not found.</returns>
        protected PipeIdentifier FindHandler(bool blockedCaller, params ComparedItemInfo[] items)
        {
            // Starts true, so an empty items array counts as all names empty.
            bool emptyNames = true;
            // Captured before the narrowing below changes application.
            bool appIsDefault = application == EnvironmentType.Default;

            foreach (ComparedItemInfo item in items)
                emptyNames &= item == ComparedItemInfo.Empty;

            // With only empty items, Auto or Default becomes Standalone, which keeps VisualStudio
            // listeners out of ranking and out of the dialog.
            if (emptyNames && (this.application == EnvironmentType.Auto || application == EnvironmentType.Default))
            {
                application = EnvironmentType.Standalone;
            }

            // This is for the case when the running VS was opened outside of Visual Studio (by Standalone or debugging the source code)
            // In this case we do not open the running instance, but launch a new one.
            //
            // So:
            // 1. find the running environment
            // 2. and set it to ignore in the checking part below 

            PipeIdentifier localHandler = FindLocalHandler();

            //first check for active listeners
            bool canceled;
            // First pass, made without the mutex; a user cancel ends the search with null.
            PipeIdentifier candidate = FindBestCandidate(blockedCaller, emptyNames, appIsDefault, localHandler, items, out canceled);

            if (canceled)
                return null;

            if (candidate != null)
                return candidate;

            try
            {
                //second wait for mutex
                if (!mutex.WaitOne(1, false))
                {
                    // If the mutex was not free within 1 ms, another process may be starting an
                    // environment; this waits for it, in up to two attempts, and then scans again
                    // so that the new instance can be reused instead of a second one being
                    // started.
                    bool signaled = false;
                    for (int i = 0; (!signaled && (i < 2)); i++)
                    {
                        try
                        {
                            signaled = mutex.WaitOne();
                        }
                        catch (AbandonedMutexException)
                        {
                            // The mutex was abandoned in another process, it will still get aquired
                            mutex.ReleaseMutex();
                        }
                    }

                    candidate = FindBestCandidate(blockedCaller, emptyNames, appIsDefault, localHandler, items, out canceled);

                    if (canceled)
                        return null;

                    if (candidate != null)
                        return candidate;
                }

                // VisualStudio is started only when requested and installed; every other case,
                // including VisualStudio without start info, falls through to Standalone.
                if (application == EnvironmentType.VisualStudio && StartInfoVS != null)
                {
                    return StartProcess(StartInfoVS);
                }
                else if (StartInfoStandalone != null)
                {
                    // Checked before starting, so StartProcess sees the flag and returns at once.
                    updateDetected = IsUpdateDetected();
                    return StartProcess(StartInfoStandalone);
                }
            }
            finally
            {
                // Runs on every path out of the try block, including the early returns.
                mutex.ReleaseMutex();
            }

            // Reached when neither start info is available.
            ShowError("Needed processing environment is not installed");
            return null;
        }

        /// <summary>
        /// Starts application and waits while it is initialized and has started its IPC listener.
        /// If an update is detected, returns without waiting.
        /// </summary>
        /// <param name="startInfo">Application start info. In case of VS it is process to start IDE, in case of Standalone it is update process.</param>
        /// <returns>Id of environment, ready to listen for compare</returns>
        private PipeIdentifier StartProcess(ProcessStartInfo startInfo)
        {
            if (startInfo == null)
                return null;

            using (Process process = Process.Start(startInfo))
            {
                if (updateDetected)
                    return null;
                
                // 40 polls of 500 ms give the new process about 20 seconds to register a listener
                // carrying its own process id.
                for (int waitTime = 0; waitTime < 20 * 2; ++waitTime)
                {
                    Thread.Sleep(500);

                    foreach (PipeIdentifier pipe in IPCService.GetActiveListeners())
                    {
                        if (pipe.ProcessId == process.Id)
                            return pipe;
                    }
                }
            }

            ShowTimeoutError(true);

            return null;
        }

        /// <summary>
        /// Finds the parent by walking a Toolhelp process snapshot for the entry with this id.
        /// Returns null when no entry matches, when the parent id is 0, when the parent has already
        /// exited, or when any snapshot call throws.
        /// </summary>
        private Process GetParent(Process from)
        {
            int myId = from.Id;
            Process parent = null;
            IntPtr handle = IntPtr.Zero;

            try
            {
                NativeMethods.PROCESSENTRY32 processEntry = new NativeMethods.PROCESSENTRY32();
                // The structure size must be set before Process32First, which rejects the entry
                // otherwise.
                processEntry.dwSize = (uint)Marshal.SizeOf(typeof(NativeMethods.PROCESSENTRY32));

                handle = UnsafeNativeMethods.CreateToolhelp32Snapshot(NativeMethods.SnapshotFlags.Process, 0);

                if (UnsafeNativeMethods.Process32First(handle, ref processEntry))
                {
                    do
                    {
                        if (processEntry.th32ProcessID == myId)
                        {
                            if (processEntry.th32ParentProcessID == 0)
                                break;
                            try
                            {
                                parent = Process.GetProcessById((int)processEntry.th32ParentProcessID);
                            }
                            catch (ArgumentException)
                            {
                                // process is not exist anymore
                            }

                            // Now we have found process and do not need to continue.
                            break;
                        }
                    }
                    while (UnsafeNativeMethods.Process32Next(handle, ref processEntry));
                }
            }
            catch (Exception)
            {
                // some kind of error in API call
            }
            finally
            {
                UnsafeNativeMethods.CloseHandle(handle);
            }

            return parent;
        }

        /// <summary>
        /// Walks up the ancestor chain from this process's parent and returns the listener owned by
        /// the first ancestor named devenv, cc or ic (in any case) that has one. The listener list
        /// is read once, before the walk.
        /// </summary>
        private PipeIdentifier FindLocalHandler()
        {
            Process current = GetParent(Process.GetCurrentProcess());
            PipeIdentifier localId = null;
            string name;
            List<int> checkedProcesses = new List<int>();

            List<PipeIdentifier> list = IPCService.GetActiveListeners();
            while (current != null)
            {
                // Stops on a repeated id, so a cycle in recorded parent ids cannot loop forever.
                if (checkedProcesses.Contains(current.Id))
                    break;

                checkedProcesses.Add(current.Id);

                name = current.ProcessName.ToLowerInvariant();

                if ((name == "devenv" || name == "cc" || name == "ic"))
                {
                    int pid = current.Id;
                    foreach (PipeIdentifier pipeId in list)
                    {
                        if (pipeId.ProcessId == pid)
                        {
                            localId = pipeId;
                            break;
                        }
                    }
                }

                // We have faound master environment, no need to continue.

                if (localId != null)
                    break;

                current = GetParent(current);
            }

            return localId;
        }

        private bool IsUpdateDetected()
        {
            string compareProcessId;
            string updateExePath;

            compareProcessId = string.Empty;
            updateExePath = string.Empty;

            RegistryKey updatesRegKey = Registry.CurrentUser.OpenSubKey(ShellUpdateRegPath);
            try
            {
                if (updatesRegKey != null)
                {
                    compareProcessId = updatesRegKey.GetValue("ProcessId", string.Empty).ToString();
                    updateExePath = updatesRegKey.GetValue("UpdateExePath", string.Empty).ToString();
                }
            }
            finally
            {
                if (updatesRegKey != null)
                {
                    updatesRegKey.Dispose();
                }
            }

            if (!String.IsNullOrEmpty(compareProcessId) && !String.IsNullOrEmpty(updateExePath))
            {
                FileVersionInfo updateInfo = FileVersionInfo.GetVersionInfo(updateExePath);
                Version updateVersion = new Version(updateInfo.ProductMajorPart, updateInfo.ProductMinorPart, updateInfo.ProductBuildPart, updateInfo.ProductPrivatePart);
                Version appVersion = new Version(Application.ProductVersion);
                
                return ((updateVersion.Major != appVersion.Major)
                || (updateVersion.Minor != appVersion.Minor)
                || (updateVersion.Build != appVersion.Build));
            }

            return false;
        }

        /// <summary>
        /// Splits each argument into an upper-cased switch name and the value after the first '=',
        /// or passes it whole as a positional value with an empty name. E.g. "/A=vs" gives "A" and
        /// "vs", and "-b" gives "B" with an empty value.
        /// </summary>
        private bool ParseArguments(string[] arguments)
        {
            try
            {
                foreach (string arg in arguments)
                {
                    string parameter = string.Empty;
                    string value = string.Empty;

                    if (!string.IsNullOrEmpty(arg))
                    {
                        // An absolute path outside Windows also starts with '/'; a switch name holds no other '/'.
                        int nameEnd = arg.IndexOf('=');
                        if (nameEnd < 0)
                            nameEnd = arg.Length;
                        // The second '/' is searched only in the name part, so "/R=a/b" is still a
                        // switch while "/tmp/x.cs" is not.
                        if ((arg[0] == '/' && arg.IndexOf('/', 1, nameEnd - 1) < 0) || arg[0] == '-')
                        {
                            int index = arg.IndexOf('=');
                            string[] pair;
                            if (index < 0)
                                pair = new[] { arg.Substring(1, arg.Length - 1) };
                            else
                                pair = new[] { arg.Substring(1, index - 1), arg.Substring(index + 1, arg.Length - index - 1) };

                            parameter = pair[0].ToUpperInvariant();
                            value = (pair.Length > 1) ? pair[1] : string.Empty;
                        }
                    }

                    // Empty or non-switch arguments reach ParseArgument as a value with an empty
                    // name, such as a file path.
                    if (parameter == string.Empty)
                        value = arg;

                    bool isHandled = false;
                    if (!ParseArgument(parameter, value, ref isHandled))
                        return false;
                }
            }
            catch (Exception e)
            {
                string errorMessage = "Error: " + e.Message;
                ShowErrorWithHelp(errorMessage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps /A values in any case; a requested environment whose start info is missing falls
        /// back to Auto, and an unknown value gives Default.
        /// </summary>
        private EnvironmentType ParseApplication(string value)
        {
            switch (value.ToUpperInvariant())
            {
                case "VS":
                    if (IsVsIntegrationInstalled)
                        return EnvironmentType.VisualStudio;
                    return EnvironmentType.Auto;
                case "SA":
                    if (IsStandaloneInstalled)
                        return EnvironmentType.Standalone;
                    return EnvironmentType.Auto;
                case "A":
                    return EnvironmentType.Auto;
                default:
                    return EnvironmentType.Default;
            }
        }

        /// <summary>
        /// Derives the extension of the real file behind a source-control copy and always
        /// overwrites LangExt, leaving it empty for any other reference value. For "PERFORCE" the
        /// title up to its first comma is used and lower-cased: "Main.cs,x" gives ".cs".
        /// </summary>
        protected void ObtainLanguageExtension(ref ComparedItemInfo itemInfo, string sourceControl)
        {
            string extension = string.Empty;

            if (sourceControl == "PERFORCE" && !string.IsNullOrEmpty(itemInfo.Title))
            {
                int index = itemInfo.Title.IndexOf(',');
                string fileName = index < 0 ? itemInfo.Title : itemInfo.Title.Remove(index);
                extension = Path.GetExtension(fileName).ToLowerInvariant();
            }
            else if (sourceControl == "SVN")
            {
                string fileName = itemInfo.FileName;

                // Strips trailing suffixes while they are listed or have the form ".r" plus
                // digits: "a.cs.r120" loses ".r120", then ".cs" is not such a suffix, so the
                // result is ".cs" in its original case.
                while (true)
                {
                    string ext = Path.GetExtension(fileName).ToLowerInvariant();

                    if (string.IsNullOrEmpty(ext))
                        break;

                    bool isSvn = Array.IndexOf(sourceControlExtensions, ext) >= 0;
                    if (!isSvn)
                    {
                        if ((ext[1] == 'r') && (ext.Length > 2))
                        {
                            isSvn = true;
                            int i;
                            for (i = 2; i < ext.Length; i++)
                            {
                                if (!char.IsDigit(ext[i]))
                                {
                                    isSvn = false;
                                    break;
                                }
                            }
                        }

                        if (!isSvn)
                            break;
                    }

                    fileName = fileName.Substring(0, fileName.Length - ext.Length);
                }

                extension = Path.GetExtension(fileName);
            }
            else if (sourceControl == "MDASSVN" || sourceControl == "MDASTFS")
            {
                string fileName = itemInfo.FileName;

                // The first suffix in array order found anywhere in the name cuts the name at that
                // suffix's last occurrence: "x.cs.c1" becomes "x.cs", giving ".cs".
                foreach (var item in TfsExtensions)
                {
                    int index = fileName.LastIndexOf(item);
                    if (index != -1)
                    {
                        fileName = fileName.Substring(0, index);
                        break;
                    }
                }

                extension = Path.GetExtension(fileName);
            }
            itemInfo.LangExt = extension;
        }

        /// <summary>
        /// Only VisualStudio listeners are queried; every other kind is treated as supporting all
        /// files. Each file name goes into the command item with the same index, empty names are
        /// left unset, and the reply is awaited for up to 5000 ms and then cached.
        /// </summary>
        protected IpcResult CheckFileSupport(PipeIdentifier listener, params ComparedItemInfo[] itemInfos)
        {
            IpcResult res;

            if (listener.ListenerType != ListenerType.VisualStudio)
                return IpcResult.Ok;

            if (fileSupportCache.TryGetValue(listener, out res))
            {
                return res;
            }
            else
            {
                IpcCommand command = new IpcCommand(IpcCommandType.FileSupported);

                for (int i = 0; i < itemInfos.Length; ++i)
                    if (!string.IsNullOrEmpty(itemInfos[i].FileName))
                        command.Items[i].FileName = itemInfos[i].FileName;

                res = IPCService.Send(listener, command, 5000);

                fileSupportCache[listener] = res;

                return res;
            }
        }

        /// <summary>
        /// Replaces the item's file with a copy in a new temp file, remembering the original path
        /// and using it as the title when none is set. Missing or empty names leave the item
        /// unchanged; the copy gets the temp file's own extension.
        /// </summary>
        protected virtual void CopyToTempFile(ref ComparedItemInfo itemInfo)
        {
            string originalFileName = itemInfo.FileName;
            if (string.IsNullOrEmpty(originalFileName) || !File.Exists(originalFileName))
                return;

            string tempFileName = Path.GetTempFileName();
            File.Copy(originalFileName, tempFileName, true);
            itemInfo.OriginalFilePath = originalFileName;

            if (string.IsNullOrEmpty(itemInfo.Title))
                itemInfo.Title = originalFileName;

            itemInfo.FileName = tempFileName;
        }

        /// <summary>
        /// Renames the file on disk so its extension equals LangExt, but only when LangExt is one
        /// of availableTmpExtensions and differs from the current lower-cased extension. E.g.
        /// "C:\t\a.tmp" with LangExt ".bak1" moves to "C:\t\a.bak1", or to "C:\t\a1.bak1" if that
        /// name is taken.
        /// </summary>
        protected void ValidateFileExtension(ref ComparedItemInfo itemInfo)
        {
            if (!File.Exists(itemInfo.FileName))
                return;

            if (string.IsNullOrEmpty(itemInfo.FileName) || Array.IndexOf(availableTmpExtensions, itemInfo.LangExt) < 0)
                return;

            string actualExt = Path.GetExtension(itemInfo.FileName).ToLowerInvariant();
            if (!string.IsNullOrEmpty(itemInfo.LangExt) && actualExt != itemInfo.LangExt)
            {
                string newFileName = GetUniqueFileName(itemInfo.FileName, itemInfo.LangExt, false);
                File.Move(itemInfo.FileName, newFileName);
                itemInfo.FileName = newFileName;
            }
        }

        protected void ObtainIsTempFile(ref ComparedItemInfo itemInfo)
        {
            itemInfo.IsTempFile = PathHelper.IsInTempDirectory(itemInfo.FileName);
        }

        protected void ShowHelp()
        {
            safeInvoker.ShowMessageBox(Help);
        }

        protected void ShowErrorWithHelp(string message)
        {
            safeInvoker.ShowError(message + Environment.NewLine + Help);
        }

        protected void ShowError(string message)
        {
            safeInvoker.ShowError(message);
        }

        /// <summary>
        /// When ipcNotFound is false, the modal-window hint depends on CompareHandler's type, so
        /// the handler must already be set.
        /// </summary>
        protected void ShowTimeoutError(bool ipcNotFound)
        {
            string message = "Unable to find Compare instance";

            if (ipcNotFound)
                message += " to compare files";

            message += ".";

            if (!ipcNotFound && (CompareHandler.ListenerType == ListenerType.VisualStudio))
                message += " Ensure that Visual Studio is running without modal windows opened.";

            safeInvoker.ShowError(message);
        }

        protected void ShowIpcError()
        {
            safeInvoker.ShowError("Unable to send compare information to Compare instance");
        }

        /// <summary>
        /// Tries the base name with the new extension, then appends 1, 2 and so on until no file
        /// exists; alwaysAddIndex skips the unnumbered name once. E.g. "C:\t\a.tmp" with ".cs"
        /// gives "C:\t\a.cs", or "C:\t\a1.cs" if that exists or alwaysAddIndex is true. The
        /// directory is joined with a backslash.
        /// </summary>
        protected string GetUniqueFileName(string oldFileName, string extension, bool alwaysAddIndex)
        {
            string baseFilename = Path.GetDirectoryName(oldFileName) + @"\" +
                Path.GetFileNameWithoutExtension(oldFileName);
            string checkFileName = baseFilename + extension;

            int checkIndex = 1;
            while (alwaysAddIndex || File.Exists(checkFileName))
            {
                alwaysAddIndex = false;
                checkFileName = baseFilename + checkIndex + extension;
                checkIndex++;
            }

            return checkFileName;
        }

        /// <summary>
        /// Uses SafeInvokerForm only when the OS version check passes and UsePromptUAC is true; an
        /// exception from that check is swallowed and, like every other case, ends with
        /// SafeInvokerMessageBox. Major and minor versions are tested separately.
        /// </summary>
        private void CreateSafeInvoker()
        {
            if ((Environment.OSVersion.Version.Major >= 5) && (Environment.OSVersion.Version.Minor >= 1))
            {
                try
                {
                    if (SafeInvokerForm.UsePromptUAC)
                    {
                        safeInvoker = new SafeInvokerForm();
                        return;
                    }
                }
                catch
                {
                }
            }

            safeInvoker = new SafeInvokerMessageBox();
        }

        /// <summary>
        /// Succeeds only when the default values of the shell\edit\command key under the given
        /// class name and of its ddeexec subkey are both non-empty. StartInfoVS uses the command
        /// value as the directory of devenv.exe; variables holds the fixed switch, plus /EXPRESS
        /// for names containing VISUALSTUDIOEXPRESS in any case.
        /// </summary>
        private bool TryGetVsEditCommand(string name, out string value, out string variables)
        {
            value = null;
            variables = null;

            string path = String.Concat(@"HKEY_CURRENT_USER\", name, @"\shell\edit\command");

            string ddeCommand;
            if ((RegistryHelper.TryGetHK32StringValue(RegistryHelper.HKEY_CURRENT_USER, path, string.Empty, out value)) && (!String.IsNullOrEmpty(value)) &&
                (RegistryHelper.TryGetHK32StringValue(RegistryHelper.HKEY_CURRENT_USER, path + @"\ddeexec", string.Empty, out ddeCommand)) && (!String.IsNullOrEmpty(ddeCommand)))
            {
                variables = "/CMD=NavigateComparedFiles";

                if (name.ToUpperInvariant().Contains(@"VISUALSTUDIOEXPRESS"))
                    variables += " /EXPRESS";

                return true;
            }

            return false;
        }

        protected bool IsVsIntegrationInstalled
        {
            get { return StartInfoVS != null; }
        }

        /// <summary>
        /// Tries the class names in order and keeps the first hit. Only success is cached, so while
        /// nothing is found every access, including IsVsIntegrationInstalled, queries the registry
        /// again.
        /// </summary>
        protected ProcessStartInfo StartInfoVS
        {
            get
            {
                if (vsProcessStartInfo == null)
                {
                    string path = string.Empty;
                    string variables = string.Empty;
                    bool found = false;

                    string[] keys = new string[] { @"VisualStudio.CodeCompare", @"VisualStudio.CodeCompare.10.0",
                        @"VisualStudio.CodeCompare.11.0"};

                    foreach (string key in keys)
                    {
                        found = TryGetVsEditCommand(key, out path, out variables);
                        if (found)
                            break;
                    }

                    if (found && !String.IsNullOrEmpty(path) && !string.IsNullOrEmpty(variables))
                    {
                        vsProcessStartInfo = new ProcessStartInfo(Path.Combine(path, "devenv.exe"), variables);
                    }
                }

                return vsProcessStartInfo;
            }
        }

        protected bool IsStandaloneInstalled
        {
            get { return StartInfoStandalone != null; }
        }

        /// <summary>
        /// Built from the install location in the 64-bit machine uninstall entry and cached only
        /// when the combined executable path exists, so a missing install is re-checked on each
        /// access.
        /// </summary>
        protected ProcessStartInfo StartInfoStandalone
        {
            get
            {
                if (standaloneProcessStartInfo == null)
                {
                    string path = string.Empty;

                    path = RegistryHelper.GetHKLM64StringValue(
                        @"Software\Microsoft\Windows\CurrentVersion\Uninstall\{D7694481-9433-4749-9A9A-E13BBB32512B}_is1", "InstallLocation");

                    path = Path.Combine(path, "CompareC.exe");

                    if (File.Exists(path))
                    {
                        standaloneProcessStartInfo = new ProcessStartInfo(path, string.Empty);
                    }
                }

                return standaloneProcessStartInfo;
            }
        }

        /// <summary>
        /// Read from the registry on every access, defaulting to PromptVSOrSeveral when the options
        /// key is missing.
        /// </summary>
        private EnvironmentChoiceBehavior EnvironmentChoiceBehavior
        {
            get
            {
                EnvironmentChoiceBehavior behavior = EnvironmentChoiceBehavior.PromptVSOrSeveral;

                using (RegistryKey options = Registry.CurrentUser.OpenSubKey(ShellOptionsRegPath))
                {
                    if (options != null)
                    {
                        behavior = (EnvironmentChoiceBehavior)(int)options.GetValue("EnvironmentChoiceBehavior", (int)behavior);
                    }
                }
                return behavior;
            }

            set
            {
                // Writes only on change and only into an existing key, but the RecommendedEnvSet
                // notice still goes to every active listener, each with a 5000 ms timeout, even
                // when the key is missing.
                if (EnvironmentChoiceBehavior != value)
                {
                    using (RegistryKey options = Registry.CurrentUser.OpenSubKey(ShellOptionsRegPath, true))
                    {
                        if (options != null)
                        {
                            options.SetValue("EnvironmentChoiceBehavior", ((int)value));
                        }
                    }

                    // inform listeners about changes
                    List<PipeIdentifier> listeners = IPCService.GetActiveListeners();
                    foreach (PipeIdentifier listener in listeners)
                    {
                        IPCService.Send(listener, new IpcCommand(IpcCommandType.RecommendedEnvSet), 5000);
                    }
                }
            }
        }

        /// <summary>
        /// Stored as a GUID string and read back as Guid.Empty when the key or value is missing;
        /// the setter writes only into an existing key.
        /// </summary>
        private Guid PreferedEnvironmentId
        {
            get
            {
                Guid defaultValue = Guid.Empty;

                using (RegistryKey options = Registry.CurrentUser.OpenSubKey(ShellOptionsRegPath))
                {
                    if (options != null)
                    {
                        Guid b = new Guid(options.GetValue("EnvironmentId", defaultValue.ToString()).ToString());
                        return b;
                    }
                }

                return defaultValue;
            }
            set
            {
                using (RegistryKey options = Registry.CurrentUser.OpenSubKey(ShellOptionsRegPath, true))
                {
                    if (options != null)
                    {
                        options.SetValue("EnvironmentId", value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Registers this process as a CommandLine listener and starts a 1-second WinForms timer
        /// that ends listening once the compare handler's process is gone. The timer fires only
        /// while a message loop runs on this thread, and EndListen stops that loop.
        /// </summary>
        protected PipeIdentifier InitializeListener()
        {
            PipeIdentifier pipe = IPCService.InitializeListener(ListenerType.CommandLine);

            IPCService.IpcCommandReceived += OnIpcCommandReceived;

            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 1000;
            t.Tick += new EventHandler(OnTimerTick);
            t.Start();

            return pipe;
        }

        /// <summary>
        /// Called when reply for finish wait is processed.
        /// </summary>
        /// <param name="fileName">value, received in FinishWait command items collection</param>
        /// <returns>0 on success, 2 on failure</returns>
        protected virtual int OnFinishWait(string fileName)
        {
            // The base implementation ignores the file name.
            return ExitCodeNormal;
        }

        /// <summary>
        /// With no FinishWait received, the exit code keeps its current value, normally
        /// ExitCodeNormal.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (!PipeClient.IsAlive(CompareHandler))
            {
                EndListen();
            }
        }

        private void OnIpcCommandReceived(object sender, IpcCommandEventArgs e)
        {
            IpcCommand cmd = e.Command;
            // FinishWait is acknowledged as Processed before its own result is examined; any other
            // command is answered NotSupported.
            if (cmd.CommandType == IpcCommandType.FinishWait)
            {
                e.Result = IpcResult.Processed;

                try
                {
                    if (cmd.Result != IpcResult.Failed)
                    {
                        exitCode = OnFinishWait(e.Command.Items[0].FileName);
                    }
                    else
                    {
                        exitCode = ExitCodeError;
                    }
                }
                finally
                {
                    // In finally, so listening ends even when an override of OnFinishWait throws.
                    EndListen();
                }
            }
            else
            {
                e.Result = IpcResult.NotSupported;
            }
        }

        /// <summary>
        /// Unregisters the listener and the command handler, then asks the WinForms message loop to
        /// exit.
        /// </summary>
        private void EndListen()
        {
            IPCService.FinalizeListener();
            IPCService.IpcCommandReceived -= OnIpcCommandReceived;
            System.Windows.Forms.Application.Exit();
        }

    }
}
