/*
 * Starts a folder comparison in Visual Studio. It creates an empty temporary .fdiff file and
 * stores the comparison arguments in ComparedArgsMap under that path before opening the path as a
 * document.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Devart.IoC;
using Devart.FolderCompare;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Defines the Visual Studio IVsCompareAction implementation
    /// used to compare folders.
    /// </summary>
    public class VsCreateFolderCompareAction: IAction
    {
        #region Static fields
        /// <summary>
        /// Separate from the file-compare counter, so folder monikers are numbered on their own.
        /// </summary>
        private static int _diffCounter = 1;
        #endregion

        #region IVsCreateCompareAction Members

        public virtual bool Enabled
        {
            get { return true; }
        }

        public string Description
        {
            get { return StringResolver.DecodeString(-1947986914); }
        }

        public bool Execute(params object[] args)
        {
            ComparedArgs compAgs;
            // Only a single ComparedArgs argument is used; any other argument list falls back to
            // ComparedArgs.Empty.
            if (args.Length == 1 && args[0] is ComparedArgs)
                compAgs = args[0] as ComparedArgs;
            else
                compAgs = ComparedArgs.Empty;
            string tmpFileName = VsCreateActionUtils.GetDefaultDiffName("DiffTmp", ref _diffCounter, ".fdiff");
            if (File.Exists(tmpFileName))
                File.Delete(tmpFileName);
            File.Create(tmpFileName).Close();
            // The arguments are stored under the moniker path before the document is opened.
            ComparedArgsMap.Instance.Add(tmpFileName, compAgs);
            VsCreateActionUtils.InstantiateDiffDoc(tmpFileName);
            // Always reports success; a failure to open the document is not reflected here.
            return true;
        }
        #endregion
    }
}
