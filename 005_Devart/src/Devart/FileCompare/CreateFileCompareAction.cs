using Devart.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;

namespace Devart.FileCompare {
	/// <summary>
	/// Create new comparison action
	/// </summary>
	public abstract class CreateFileCompareAction : IAction {
		/// <summary>
		/// When implemented in a derived class, generate a moniker
		/// </summary>
		/// <returns>The moniker</returns>
		protected abstract string GenerateMoniker();
		/// <summary>
		/// When implemented in a derived class, instantiate comparison view
		/// </summary>
		/// <param name="docMoniker">The moniker of comparison file</param>
		/// <param name="args">The <see cref="Devart.FileCompare.ComparedArgs"/> instance</param>
		protected abstract void InstantiateDiffDoc(string docMoniker, ComparedArgs args);

		/// <summary>
		/// Verifies if comparison action should be executed. Called before <see cref="Devart.FileCompare.CreateFileCompareAction.InstantiateDiffDoc(string, Devart.FileCompare.ComparedArgs)"/> method.
		/// </summary>
		/// <param name="args">The <see cref="Devart.FileCompare.ComparedArgs"/> instance</param>
		/// <returns><see langword="true"/>, to continue executing comparison action; otherwise, <see langword="false"/></returns>
		protected virtual bool CheckBeforeExecuting(ComparedArgs args) {
			return true;
		}

		/// <summary>
		/// Tries to activate an already opened comparison for the specified arguments. Called before <see cref="Devart.FileCompare.CreateFileCompareAction.CheckBeforeExecuting(Devart.FileCompare.ComparedArgs)"/> method.
		/// </summary>
		/// <param name="args">The <see cref="Devart.FileCompare.ComparedArgs"/> instance</param>
		/// <returns><see langword="true"/>, if an opened comparison has been activated and no new one should be created; otherwise, <see langword="false"/></returns>
		protected virtual bool TryToActivateOpenedComparison(ComparedArgs args) {
			return false;
		}

		/// <summary>
		/// Creates the default <see cref="Devart.FileCompare.ComparedArgs"/> instance
		/// </summary>
		/// <returns>The Empty <see cref="Devart.FileCompare.ComparedArgs"/> instance</returns>
		protected virtual ComparedArgs CreateDefaultArgs() {
			return ComparedArgs.Empty;
		}

		/// <summary>
		/// The moniker is generated before any check, even when no document is created in the end.
		/// </summary>
		private void CreateAndInstantiate(ComparedArgs args) {
			string docMoniker = GenerateMoniker();
			// Duplicates are removed before the Left check, so a comparison with no Left slot is
			// abandoned without a message.
			args.RemoveSameComparedFiles();
			if (args.GetComparedFile(UnitIndex.Left)==null)
				return;
			if (TryToActivateOpenedComparison(args))
				return;
			if (CheckBeforeExecuting(args)) {
				// The map entry must exist before the document opens, because the document reads
				// its arguments by moniker; Add throws if the moniker is already present.
				ComparedArgsMap.Instance.Add(docMoniker, args);
				InstantiateDiffDoc(docMoniker, args);
			}
		}

		/// <summary>
		/// Provides value, indicating whether the action is enabled
		/// </summary>
		public virtual bool Enabled {
			get { return true; }
		}

		/// <summary>
		/// Gets displayed description of the action
		/// </summary>
		public string Description {
			get { return Resources.Strings.CreateComparisonDescription; }
		}

		/// <summary>
		/// Executes the action
		/// </summary>
		/// <param name="args">The arguments array</param>
		/// <returns><see langword="true"/>, if action has been successfully executed; otherwise <see langword="false"/></returns>
		public bool Execute(params object[] args) {
			// Anything other than a single ComparedArgs is replaced by the default arguments; the
			// method returns true even when nothing opens.
			if (args.Length == 1 && args[0] is ComparedArgs) {
				CreateAndInstantiate(args[0] as ComparedArgs);
			}
			else
				CreateAndInstantiate(CreateDefaultArgs());
			return true;
		}
	}
}
