using System;
using Devart.Shell;

namespace Devart.CodeEditor
{
	#region CodeEditorModuleCommandHandlers

	/// <summary>
	/// Provides methods to handle commands of the code editor module.
	/// </summary>
	public class CodeEditorModuleCommandHandlers
	{
		#region Private fields

		ICommandTarget _commandTarget;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes class
		/// </summary>
		public CodeEditorModuleCommandHandlers(Devart.Shell.Utils.CommandTargetHelper commandTarget)
		{
			// The handlers keep the module as the target that receives their commands.
			_commandTarget = commandTarget;
			SetHandlers();
		}

		#endregion Constructor

		#region Public methods

		#region SetHandlers

		void SetHandlers()
		{
		}

		#endregion SetHandlers

		#endregion Public methods

		#region Private methods
        /// <summary>
        /// Creates new file
        /// </summary>
        /// <param name="command">Command reference</param>
        /// <param name="commandStatus">Command status</param>
        /// <param name="commandData">Command data</param>
		static void OnExec_NewFile(ICommand command, ref CommandStatus commandStatus, object commandData)
		{
            // An empty moniker with createNew true makes an unsaved document, so the factory skips
            // the file check and Load.
            IDocument document = ServiceManager.Documents.CreateDocument(string.Empty, CodeEditorConsts.CodeEditor, Guid.Empty,
                true, null, null, null, false);
            ServiceManager.Windows.CreateDocumentWindow(document);
		}

        #endregion Private methods
	}

	#endregion // CodeEditorModuleCommandHandlers
}
