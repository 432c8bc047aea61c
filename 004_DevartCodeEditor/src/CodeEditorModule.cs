using System;
using Devart.Shell;
using Devart.Shell.Utils;
using System.Runtime.InteropServices;
using Devart.Shell.Compare;

namespace Devart.CodeEditor
{
	#region CodeEditorModule

	/// <summary>
	/// Provides methods for module management.
	/// </summary>
	[Guid("59466D25-706C-48a8-9FF0-647908AF8343")]
	sealed class CodeEditorModule : CommandTargetHelper, IModule
	{
		#region Private Fields

		CodeEditorModuleCommandHandlers commandHandlers;

		#endregion  // Private Fields

		#region Constructor

		public CodeEditorModule()
		{
		}

		#endregion	// Constructor

		#region Public Methods

		#region Attach

		/// <summary>
		/// Registers the module's services in the parent component.
		/// </summary>
		public void Attach()
		{
			// The factory is registered under its class GUID, which is how the shell finds it by
			// type.
			ServiceManager.Documents.RegisterDocumentFactory(typeof(CodeEditorDocumentFactory).GUID, new CodeEditorDocumentFactory());
			commandHandlers = new CodeEditorModuleCommandHandlers(this);
		}

		#endregion  // Attach

		#region CreateToolWindowControl

		/// <summary>
		/// Creates a control for specified ToolWindow.
		/// </summary>
		/// <param name="toolWindow">ToolWindow GUID</param>
		/// <returns>Control</returns>
		public IToolWindowControl CreateToolWindowControl(Guid toolWindow)
		{
			return null;
		}

		#endregion  // CreateToolWindowControl

		#region Detach

		/// <summary>
		/// Unregisters the module's services from the parent component.
		/// </summary>
		public void Detach()
		{
		}

		#endregion  // Detach

		#region SetupUI

		/// <summary>
		/// Registers this plug-in's menu items.
		/// </summary>
		public void SetupUI()
		{
			// The command group must be registered before SetupUI adds commands that use this
			// target.
			ServiceManager.Commands.RegisterCommandGroup(CodeEditorConsts.CodeEditorTarget, typeof(CodeEditorModule).GUID);
			CodeEditorUI.SetupUI();
		}

		#endregion  // SetupUI

		#region CreateService

		/// <summary>
		/// Services are looked up by the interface GUID, and no service is provided, so this always
		/// returns null.
		/// </summary>
		public object CreateService(Type serviceType)
		{
			return GetService(serviceType.GUID);
		}

		#endregion //CreateService

		#region GetService

		public object GetService(Guid serviceIID)
		{
			return null;
		}

		#endregion //GetService

		#endregion	// Methods
	}

	#endregion  // CodeEditorModule
}
