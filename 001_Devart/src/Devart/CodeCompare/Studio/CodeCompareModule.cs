/*
 * Plugs a comparison module into a host shell and wires its services, documents, actions, menus
 * and option pages into the global IoC provider. Attach runs the setup steps in a fixed order:
 * palettes, then service registrations, then actions, then menus. The order matters because later
 * steps resolve what earlier steps registered. SetupUI adds command groups, and the
 * option-provider methods map page and group names to new page objects. GetService hands out the
 * provider itself or lazily created file and folder compare services, keyed by GUID.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Compare;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using Devart.CodeCompare;
using Devart.CodeCompare.Ipc;
using Devart.Shell.Interfaces;
using Devart.Shell.Studio;
using Devart.Shell.Controls;
using Devart.Shell.Utils.Misc;
using Devart.FileCompare;
using Devart.IoC;

namespace Devart.CodeCompare.Studio
{
	[Guid("5F985313-ED3D-42e2-8238-D88E0A8576E8")]
  sealed class CodeCompareModule : CommandTargetHelper, IModule, IOptionProvider
  {
    /// <summary>
    /// Keys of parse failures already reported, so each distinct failure is passed on only once;
    /// the shown code adds to it and never clears it.
    /// </summary>
    private readonly HashSet<string> errors = new HashSet<string>();

		public CodeCompareModule()
		{
		}

		private IocServiceProvider GetServiceProvider()
		{
			return GlobalServices.ServiceProvider;
		}

		private IFileCompareService fileCompareService;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IFileCompareService GetFileCompareService()
		{
			// Created on the first call and cached, so later calls return the same instance.
			if (fileCompareService == null)
			{
				fileCompareService = new FileCompareService(GetServiceProvider());
			}

			return fileCompareService;
		}

		private IFolderCompareService folderCompareService;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IFolderCompareService GetFolderCompareService()
		{
			if (folderCompareService == null)
			{
				// The folder service is also added to the global provider so other components
				// resolving IFolderCompareService get this instance; the null check keeps that
				// registration to one.
				folderCompareService = new FolderCompareService(GetServiceProvider());

				GlobalServices.ServiceProvider.Add(typeof(Devart.Shell.Compare.IFolderCompareService), folderCompareService);
			}

			return folderCompareService;
		}

		#region IModule Members
		[DllImport("user32.dll", EntryPoint = "ShowWindow")]
		private static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

		public void Attach()
		{
			// Runs before any other setup step in Attach.
			SafeInvoker.SetCurrentThreadAsMain();

			#region Register Services
			IocServiceProvider serviceProvider = GetServiceProvider();

			ComparisonWindows.Initialize(serviceProvider);

			// The key joins the exception type name and its message, e.g.
			// "System.InvalidOperationException" plus "bad token" gives
			// "System.InvalidOperationExceptionbad token"; a repeat with the same pair is not
			// reported again.
			QWhale.Syntax.SyntaxParser.ParseFailed += delegate(object sender, QWhale.Syntax.OperationFailedEventArgs args) {
				var asString = args.Exception.GetType().ToString() + args.Exception.Message;
			  if (!errors.Contains(asString))
			  {
			    errors.Add(asString);
			    ServiceManager.HandleExceptionThreadSafe(sender, args.Exception);
			  }
			  // Set for every failure, duplicates included, so the parser always sees the failure
			  // as handled.
			  args.Handled = true;
			};

			PathHistoryStore.InitalizeStore(ProductPaths.UserAppDataFolder);

			ServiceManager.Documents.RegisterDocumentFactory(typeof(CompareDocumentFactory).GUID, new CompareDocumentFactory());
			ServiceManager.Documents.RegisterDocumentFactory(typeof(ComparisonDocumentType).GUID, new ComparisonDocumentType());

			// SetupScope must run before SetupActions and SetupMenus, which resolve IActionService
			// and ActionRegistry that it registers.
			SetupColorProvider();

			SetupScope();

			SetupActions();

			SetupMenus();

			// The observer is the instance added in SetupColorProvider, and ColorProvider resolves
			// to the StudioColorProvider mapping from SetupScope.
			var observer = serviceProvider.Resolve<ColorsObserver>();
			var colorProvider = serviceProvider.Resolve<ColorProvider>();
			observer.RegisterColorProvider(colorProvider);

			IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(ApplicationIdentity.ApplicationId);
			Control dockControl = toolWindow.HostedControl;
			#endregion
		}

		/// <summary>
		/// Creates a tool window control.
		/// </summary>
		/// <param name="classId"></param>
		/// <returns></returns>
		public IToolWindowControl CreateToolWindowControl(Guid classId)
		{
			// Only this class id yields a control; any other id returns null.
			if (classId == ApplicationIdentity.ApplicationId)
			{
				return new StructureNavigatorToolWindow();
			}

			return null;
		}

		public void Detach()
		{
		}

		public void SetupUI()
		{
			// All three groups share this class's GUID and are registered before CodeCompareUI
			// builds its UI.
			ServiceManager.Commands.RegisterCommandGroup(ShellStrings.GetResourceStringA(), typeof(CodeCompareModule).GUID);
			ServiceManager.Commands.RegisterCommandGroup(ShellStrings.GetResourceStringB(), typeof(CodeCompareModule).GUID);
			ServiceManager.Commands.RegisterCommandGroup(ShellStrings.GetResourceStringC(), typeof(CodeCompareModule).GUID);

			CodeCompareUI.SetupUI();
		}
		#endregion

		#region IOptionProvider Members

		public IOptionGroup CreateOptionGroup(string name)
		{
			// Exact, case-sensitive match; any other name gets null.
			if (name == "Devart Code Compare")
			{
				return new CodeCompareStudioOptionsGroup();
			}

			return null;
		}

		public IOptionPage CreateOptionPage(string name)
		{
			// The Environment and Text Editor pages receive the same loaded resource string;
			// unknown names fall through to null.
			switch (name)
			{
			  case "Environment":
               return new EnvOptionsPageGeneral(ResourceStrings.LoadString(1148282135));

			  case "Text Editor":
               return new TextEditorOptionsPageAdvanced(ResourceStrings.LoadString(1148282135));
              
              case "Text Files":
					return new OptionsPageGeneral();

				case "Colors":
					return new OptionsPageColors();

				case "File Compare":
					return new OptionsPageFile();

				case "Filter":
					return new OptionsPageFolderFilter();

				case "Folder Differences":
					return new OptionsPageFolderComparison();

				case "Misc":
					return new OptionsPageFolderMisc();
			}

			return null;
		}
		#endregion

		#region IServiceProvider Members
		public object GetServiceByType(Type serviceType)
		{
			// Looks up by the type's GUID, so a type whose GUID matches none of the three in
			// GetService yields null.
			return GetService(serviceType.GUID);
		}
    
    public object GetService(Guid guid)
		{
			// The first GUID returns the global provider itself; the other two return the lazily
			// created file and folder compare services.
			if (guid == GuidRegistry.CommandGuid)
			{
				return GetServiceProvider();
			}
			else if (guid == GuidRegistry.ResourceGuid)
			{
				return GetFileCompareService();
			}
			else if (guid == GuidRegistry.PageGuid)
			{
				return GetFolderCompareService();
			}

		  return null;
		}
		#endregion

		private void SetupColorProvider()
		{
			// A fresh observer gets three palette singletons and is then added as an instance, so
			// later Resolve calls return this object.
			ColorsObserver observer = new ColorsObserver();

			observer.RegisterDiffPalette(Devart.Shell.TextCompare.GdiPlusDiffPalette.Instance);
			observer.RegisterDiffPalette(Devart.Shell.TextCompare.MapDiffPalette.Instance);
			observer.RegisterDiffPalette(Devart.FileCompare.StructureNavigationPalette.Instance);

			GetServiceProvider().Add(typeof(ColorsObserver), observer);
		}

		/// <summary>
		/// Registers Services in IOC scope
		/// </summary>
		private void SetupScope()
		{
			// Mostly interface-to-type mappings; the module itself is added as the ICommandTarget
			// instance, and the trial checker type is chosen at run time by CodeCompareUtils.
			GetServiceProvider().Add(typeof(IActionService), typeof(ActionService));
			GetServiceProvider().AddService(typeof(ICommandTarget), this);

			GetServiceProvider().Add(typeof(ActionRegistry), typeof(ActionRegistry));
			GetServiceProvider().Add(typeof(ColorProvider), typeof(StudioColorProvider));
			GetServiceProvider().Add(typeof(IMessageService), typeof(StudioMessageService));
			GetServiceProvider().Add(typeof(IContextMenuService), typeof(ContextMenuService));
		  GetServiceProvider().Add(typeof(IOperationFailedProvider), typeof(OperationErrorPresenter));
			GetServiceProvider().Add(typeof(MemoryTrackService), typeof(StudioMemoryTrackService));
			((IocContainer)GetServiceProvider()).Add(typeof(ITrialChecker), CodeCompareUtils.GetTrialCheckerType());
		}

		/// <summary>
		/// Registers Actions in IOC scope
		/// </summary>
		private void SetupActions()
		{
			// Four actions are registered by type parameter and five by explicit instance, three
			// of which are given the service provider.
			IActionService service = GetServiceProvider().Resolve<IActionService>();
			service.RegisterAction<StudioCreateFileCompareAction>();
			service.RegisterAction<StudioCreateFolderCompareAction>();
			service.RegisterAction<StudioCreateFromExistingAction>();
			service.RegisterAction<CloseCurrentTabAction>();

			service.RegisterAction(typeof(FeedbackAction), new FeedbackAction());
			service.RegisterAction(typeof(ShowDiffExplorerAction), new ShowDiffExplorerAction(GetServiceProvider()));
			service.RegisterAction(typeof(SNHideIdenticalMembersAction), new SNHideIdenticalMembersAction(GetServiceProvider()));
			service.RegisterAction(typeof(SNSortByTypeAndAlphabeticalAction), new SNSortByTypeAndAlphabeticalAction(GetServiceProvider()));
			service.RegisterAction(typeof(GoProAction), new GoProAction());
		}

		private void SetupMenus()
		{
			ActionRegistry commandService = GetServiceProvider().Resolve<ActionRegistry>();
			// Most commands use the same ShellStrings value that SetupUI registers as a command
			// group; the feedback command uses a loaded resource string there instead.
			commandService.AddMenusCommands(typeof(StudioCreateFileCompareAction), ResourceStrings.LoadString(1148281089), ShellStrings.GetResourceStringA());
			commandService.AddMenusCommands(typeof(StudioCreateFolderCompareAction), ResourceStrings.LoadString(1148281140), ShellStrings.GetResourceStringA());
			commandService.AddMenusCommands(typeof(StudioCreateFromExistingAction), ResourceStrings.LoadString(1148281133), ShellStrings.GetResourceStringA());
			commandService.AddMenusCommands(typeof(ShowDiffExplorerAction), ResourceStrings.LoadString(1148281028), ShellStrings.GetResourceStringA());
			commandService.AddMenusCommands(typeof(FeedbackAction), ResourceStrings.LoadString(1148281087), ResourceStrings.LoadString(1148281068));
			commandService.AddMenusCommands(typeof(CloseCurrentTabAction), ResourceStrings.LoadString(1148280989), ShellStrings.GetResourceStringA());
			commandService.AddMenusCommands(typeof(GoProAction), ResourceStrings.LoadString(1148281011), ShellStrings.GetResourceStringA());
		}
	}
}
