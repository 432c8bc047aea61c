/*
 * Starts the comparison GUI. It first installs an assembly resolver and initializes TrialExecuter,
 * then builds product info and StudioInitParameters with many shell menus and features turned off
 * and handlers added for dropped files and the About box. Before creating a shell, it sends a
 * show-compare-dialog command to each running GUI listener and exits as soon as one accepts. Only
 * when none does is a new ShellApplication started, and Main returns when it ends.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CodeCompareCmd;
using Devart.CodeCompare;
using Devart.CodeCompare.Ipc;
using Devart.CodeCompare.Properties;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Devart.Shell.Utils;
using Microsoft.Win32;

internal static class Program
{
	[STAThread]
	static void Main()
	{
		// Registered before anything else, so assemblies requested later under the old shell name
		// can be redirected.
		AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        TrialExecuter.Initialize();

        IProductInfo product = CodeCompareUtils.CreateProductInfo();

        // Product info is registered globally before the init parameters are built from the same
        // object.
        GlobalServices.ServiceProvider.Add(typeof(IProductInfo), product);
        StudioInitParameters initParams = new StudioInitParameters(product);
        initParams.ApplicationName = Txt.DefaultMainFormCaption;
        initParams.MainFormCaption = Txt.DefaultMainFormCaption;
        initParams.UI.MenuFileNew = false;
        initParams.UI.Opening = false;
        initParams.UI.MenuRecentFiles = false;
        initParams.Features.PropertyBrowser = false;
        initParams.Features.ErrorList = false;
        initParams.Features.OutputWindow = false;
		initParams.UI.MenuViewOtherWindows = false;
        initParams.Features.AdvancedFontsColorsList = false;
        initParams.Features.AdvancedTextEditorOptions = false;
		initParams.Features.IndentSizeOption = false;
		initParams.Features.EnableSaveDialogFilterVSBehaviour = true;
        initParams.Features.OpenFilesFromFindResults = false;
        initParams.Features.CheckTrialOnFirstDocumentActivation = false;
		initParams.Features.ForceShowAtTaskBar = true;
	    initParams.Features.AllowNewFileAndOpenCommands = false;

        // Each file drop runs a CompareCommand on its own new thread with the dropped tokens. The
        // two compare services are requested before that thread starts.
        initParams.Features.AppDropFilesHandler = (tokens) =>
        {
            CompareThreadRunner runner = new CompareThreadRunner();
            runner.fileArguments = tokens;
            ServiceManager.GetService<IFileCompareService>();
            ServiceManager.GetService<IFolderCompareService>();
            ThreadStart starter = new ThreadStart(runner.Run);
            Thread workerThread = new Thread(starter);
            workerThread.Start();
        };

        initParams.Features.AppAboutFormHandler = (info) =>
		{
			Devart.AboutFormInitParameters formInitParams = Devart.AboutFormInitParameters.FromProductInfo(info);
			Devart.AboutForm.Show(ref formInitParams);
		};
    
        initParams.Features.DefaultFontSize = 10F;
        initParams.Features.BlockIndentStyleAsDefault = true;
        initParams.DefaultLayoutResourceAssembly = typeof(Program).GetTypeInfo().Assembly;
        // The default window layout is read from a resource embedded in this assembly.
        initParams.DefaultLayoutResourceName = @"CodeCompareGui.Resources.DefaultLayout.ske";
        initParams.UI.HideMenuSkins = true;
        
        IpcCommand cmd = new IpcCommand(IpcCommandType.ShowCompareDialog);
	    List<PipeIdentifier> listeners = IPCService.GetActiveListeners();
		foreach (PipeIdentifier pipeId in listeners)
		{
			// Every listener's process, whatever its type, is allowed to take the foreground, so
			// an instance that receives the command can bring its window forward.
			UnsafeNativeMethods.AllowSetForegroundWindow((uint)pipeId.ProcessId);
			if (pipeId.ListenerType == ListenerType.CodeCompareGUI)
			{
				// The first GUI listener that answers Success ends Main, so no second shell is
				// started; failed or timed-out sends fall through to the next listener.
				IpcResult result = 	IPCService.Send(pipeId, cmd, 5000);
				if (result == IpcResult.Success)
				{
					return;
				}
			}
		}
        using (var app = new ShellApplication(initParams))
        {
            try
            {
                // An OperationAbortedException from Start is swallowed, so an aborted start just
                // ends the program.
                app.Start();
            }
            catch (OperationAbortedException)
            {
            }
        }
	}

	/// <summary>
	/// Handles only requested names that contain oldName. The display name is cut at its first
	/// comma, the old prefix is swapped for the new one, and the file root + name + ".dll" is
	/// loaded from the RootDir registry value. In every other case it returns null and resolution
	/// fails normally.
	/// </summary>
	private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
	{
		const string oldName = "SoftTree.Shell";
		string name = args.Name;
		if (name.Contains(oldName))
		{
			int index = name.IndexOf(',');
			// Requiring index > 0 keeps the whole name when it has no comma or starts with one.
			if (index > 0)
				name = name.Substring(0, index);
			name = name.Replace("SoftTree", "DevartStudio");
			string root = string.Empty;
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Devart\Studio"))
			{
				object value = key != null ? key.GetValue("RootDir") : null;
				// A missing key or RootDir value gives up at once and returns null.
				if (value == null)
					return null;
				root = value.ToString();
			}
			string expectedPath = root + name + ".dll";

			// Any failure while loading the file is swallowed and ends in null.
			try
			{
				if (expectedPath != null && System.IO.File.Exists(expectedPath))
				{
					return Assembly.LoadFrom(expectedPath);
				}
			}
			catch
			{ }
		}

		return null;
	}

	private sealed class CompareThreadRunner
	{
		/// <summary>
		/// Set by the drop handler before the worker thread starts; Run copies it to an array for
		/// CompareCommand.
		/// </summary>
		public List<string> fileArguments;

		public void Run()
		{
			new CompareCommand().Execute(fileArguments.ToArray());
		}
	}
}
