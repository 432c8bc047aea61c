/*
 * Builds a file comparison control inside a form for the file compare tests, with its services in
 * a child container over the global one. The constructor makes a temporary folder and adds the
 * trial checker globally only if none is there. It then registers the host factory, language
 * lookup, file helper, observer, message service and memory tracker in its own container. A test
 * writes files with Write, then Open builds the control over them. The control gets one host per
 * unit from the factory, whose editor loads the unit's file when first parented. Dispose closes
 * the form and deletes the folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.FileCompare;
using Devart.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Xunit;

namespace Devart.Tests.Files
{
    /// <summary>
    /// The file comparison tests build WinForms controls in the test process, which Mono's drawing
    /// can't share with another thread doing the same (the GUI tests): they run alone.
    /// </summary>
    [CollectionDefinition("FileCompare", DisableParallelization = true)]
    public class FileCompareCollection
    {
    }

    /// <summary>
    /// A FileCompareControl in a form, with the services a host registers (as 001's
    /// FileCompareDocumentView has them): panes are plain editors loaded from the files, the
    /// language comes from the extension.
    /// </summary>
    internal sealed class FileCompareHost : IDisposable
    {
        /// <summary>
        /// A folder of its own under the temp path, so hosts don't share files; Dispose removes it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "h005-" + Guid.NewGuid().ToString("N"));
        public readonly IocServiceProvider Services;
        public readonly Form Form = new Form();
        public FileCompareControl Control;

        public FileCompareHost()
        {
            Directory.CreateDirectory(Folder);
            // The global container outlives this host and other tests add the same registration,
            // so it is added only when missing.
            if (!GlobalServices.ServiceProvider.CanResolve(typeof(ITrialChecker)))
                GlobalServices.ServiceProvider.Add(typeof(ITrialChecker), CodeCompareUtils.GetTrialCheckerType());
            // Lookups not registered here, such as the trial checker, fall back to the global
            // container.
            Services = new IocServiceProvider(GlobalServices.ServiceProvider);
            Services.Add(typeof(IComparableHostFactory), new HostFactory());
            Services.Add(typeof(ILanguageObtainService), new LanguageByExtension());
            Services.Add(typeof(IStudioFilesHelper), new FilesHelper());
            Services.Add(typeof(IFileObserver), new FileObserver());
            Services.Add(typeof(IMessageService), new Messages());
            // Registered by type, so the container builds one MemoryTrackService on first request.
            Services.Add(typeof(MemoryTrackService), typeof(MemoryTrackService));
        }

        public string Write(string name, string text)
        {
            string path = Path.Combine(Folder, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Wraps each path in a ComparedFile, keeping the given order.
        /// </summary>
        public FileCompareControl Open(params string[] files)
        {
            var compared = new ComparedFile[files.Length];
            for (int i = 0; i < files.Length; i++)
                compared[i] = new ComparedFile(files[i]);
            return Open(compared);
        }

        public FileCompareControl Open(params ComparedFile[] compared)
        {
            // Each call replaces Control and adds another control to the form; Unit reads the
            // latest one, so Open must come first.
            Control = new FileCompareControl(Services, new ComparedArgs(null, null, ComparisonLayout.RightToLeft, compared), new BrowseControl.Parameters(true));
            Control.Dock = DockStyle.Fill;
            Form.Controls.Add(Control);
            Form.Show();
            return Control;
        }

        public FileCompareUnit Unit(UnitIndex index)
        {
            // The cast throws InvalidCastException if that slot holds a unit of another type.
            return (FileCompareUnit)Control.UnitsContainer[index];
        }

        public void Dispose()
        {
            Form.Dispose();
            // Only an IOException while deleting is ignored, so Dispose still completes.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        sealed class HostFactory : IComparableHostFactory
        {
            public IComparableHost CreateHost(IServiceProvider serviceProvider, FileCompareUnit compareUnit)
            {
                // Each unit gets a new host bound to the path of the file it compares.
                return new FileHost(compareUnit.ComparedFile.File);
            }
        }

        /// <summary>The stand-in's plain host, its editor loaded with the file once it is made.</summary>
        sealed class FileHost : IComparableHost, IDisposable
        {
            readonly PlainComparableHost host = new PlainComparableHost();
            readonly string file;
            /// <summary>
            /// Set once the file is read, so later SetParent calls don't load it again.
            /// </summary>
            bool loaded;

            public FileHost(string file) { this.file = file; }

            /// <summary>
            /// Forwards subscriptions to the wrapped host, so render handlers attach to it
            /// directly.
            /// </summary>
            public event RenderEventHandler Render
            {
                add { host.Render += value; }
                remove { host.Render -= value; }
            }

            public void SetParent(IServiceProvider serviceProvider, System.Windows.Forms.Control parentControl)
            {
                host.SetParent(serviceProvider, parentControl);
                // A missing file is skipped without setting loaded, so a later SetParent loads it
                // once it exists.
                if (!loaded && System.IO.File.Exists(file))
                {
                    loaded = true;
                    host.TextEditor.LoadFromFile(file);
                }
            }

            public Devart.Shell.ITextEditorEx GetEditor() { return host.GetEditor(); }

            public void Dispose() { host.Dispose(); }
        }

        sealed class LanguageByExtension : ILanguageObtainService
        {
            public CodeParserEnum GetLanguageParserType(FileCompareUnit unit)
            {
                // Matches the extension with its dot, case-sensitively: "a.CS" or a name with no
                // extension gets None.
                switch (Path.GetExtension(unit.ComparedFile.File))
                {
                    case ".cs": return CodeParserEnum.CSharp;
                    case ".vb": return CodeParserEnum.VisualBasic;
                    case ".java": return CodeParserEnum.Java;
                    case ".js": return CodeParserEnum.JavaScript;
                    case ".xml": return CodeParserEnum.Xml;
                    default: return CodeParserEnum.None;
                }
            }
        }

        sealed class FilesHelper : IStudioFilesHelper
        {
            /// <summary>
            /// No file counts as new here, and marking one as new is ignored.
            /// </summary>
            public bool IsFileNew(FileCompareUnit compareUnit) { return false; }
            public void SetFileNew(FileCompareUnit compareUnit, bool isFileNew) { }
        }

        sealed class FileObserver : IFileObserver
        {
            /// <summary>
            /// Subscriptions do nothing: the host does not watch the files.
            /// </summary>
            public void Subscribe(FileCompareUnit unit) { }
            public void Unsubscribe(FileCompareUnit unit) { }
        }

        internal sealed class Messages : IMessageService
        {
            /// <summary>
            /// The last message shown, whichever overload showed it, for tests to assert on.
            /// </summary>
            public string Last;
            public void ShowMessage(string message) { Last = message; }
            public void ShowMessage(string message, string caption) { Last = message; }
            public void ShowMessage(string message, MessageBoxIcon icon) { Last = message; }
            public void ShowMessage(string message, string caption, MessageBoxIcon icon) { Last = message; }
            /// <summary>
            /// Prompts answer without showing anything: yes/no and ok/cancel return false, and
            /// yes/no/cancel returns No.
            /// </summary>
            public bool ShowPromptYesNo(string message) { return false; }
            public bool ShowPromptYesNo(string message, string caption) { return false; }
            public int ShowPromptYesNoCancel(string message) { return (int)DialogResult.No; }
            public int ShowPromptYesNoCancel(string message, string caption) { return (int)DialogResult.No; }
            public bool ShowPromptOkCancel(string message, string caption) { return false; }
        }
    }
}
