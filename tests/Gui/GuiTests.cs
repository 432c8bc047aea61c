/*
 * Drives the comparison program's GUI end to end under xUnit. In-process tests start the shell, or
 * the program's Main, on the test thread. Their checks run on a second thread that reaches every
 * control through Invoke or BeginInvoke on the main window. Other tests start the launcher or the
 * GUI as separate mono processes and watch IPC listeners and window captions. RunProgram owns the
 * program's lifetime, and Drop, WaitForCaption, Comparison and RunCommand let steps open, find and
 * drive a comparison. The tests share process-wide option storage, static fields, an environment
 * variable and the IPC listener, so the class sits in the "Ipc" collection, which xUnit runs
 * serially.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.CodeCompare.Ipc;
using Devart.CodeCompare.Studio;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.CommonRes;
using Devart.Shell.Compare;
using Devart.Shell.Studio;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;
using Xunit;

namespace Devart.Tests.Gui
{
    /// <summary>
    /// xUnit never runs two tests of one collection at the same time, which keeps the shared
    /// listener and registry variable to one test at a time.
    /// </summary>
    [Collection("Ipc")]
    public class GuiTests
    {
        /// <summary>
        /// The shell with the program's modules, found beside the tests as beside the program.
        /// </summary>
        private sealed class TestShell : StudioShell
        {
            /// <summary>
            /// Set in OnFirstIdle; stays false if the command is not found or its invocation
            /// reports failure.
            /// </summary>
            public bool Invoked;
            /// <summary>
            /// Type name of the document active after the command, or null when none opened; the
            /// test compares it as a string.
            /// </summary>
            public string OpenedDocument;
            /// <summary>
            /// Starts true so that the test's Assert.False passes only if UpdateCommand really
            /// reported the command disabled.
            /// </summary>
            public bool ComparisonCommandEnabled = true;
            /// <summary>
            /// Starts false so that the test's Assert.True passes only if UpdateCommand reported
            /// Tools &gt; Options enabled.
            /// </summary>
            public bool OptionsEnabled;

            /// <summary>
            /// Builds the shell's start parameters from the product description; Start then blocks
            /// until the main form is closed in OnFirstIdle.
            /// </summary>
            public TestShell() : base(new StudioInitParameters(CodeCompareUtils.CreateProductInfo()))
            {
                // As the program starts it.
                InitParameters.Features.CheckTrialOnFirstDocumentActivation = false;
            }

            /// <summary>
            /// Runs once the shell's loop first goes idle and takes every measurement there. The
            /// enabled states are read after the invocation because they depend on the comparison
            /// being open. The document is closed unsaved before the main form, so closing raises
            /// no save question, and closing the form ends Start.
            /// </summary>
            protected override void OnFirstIdle()
            {
                // The comparison module's "new file comparison" command, added by CodeCompareUI.SetupUI.
                ICommand command = ServiceManager.Commands.FindCommand("Compare:", new Guid(1148281089, 0, 0, new byte[8]).ToString());
                // If FindCommand returns null, the && skips InvokeCommand and Invoked stays false.
                Invoked = command != null && ServiceManager.Commands.InvokeCommand(command, null);
                // With the comparison open and no licence, the trial gate disables the comparison's
                // own commands and leaves the shell's.
                ComparisonCommandEnabled = ServiceManager.Commands.UpdateCommand(command);
                // Tools > Options belongs to the shell's standard group, so it is the shell-owned
                // command checked against the comparison's own.
                OptionsEnabled = ServiceManager.Commands.UpdateCommand(ServiceManager.Commands.FindCommand(MenuManager.Identifiers.StandardCommandGroup, MenuManager.Identifiers.ToolsOptions));
                IDocument document = ServiceManager.Documents.ActiveDocument;
                OpenedDocument = document == null ? null : document.GetType().Name;
                // With no document open there is nothing to close and the form closes straight
                // away.
                if (document != null)
                    ServiceManager.Documents.CloseDocument(document, SaveOptions.NoSave);
                ((Form)ServiceManager.GetService<IMainForm>()).Close();
            }
        }

        [Fact]
        public void CommandRegisteredBySetupUIReachesItsHandlerThroughTheShell()
        {
            // Option storage is global to the test process, so each run sets the standalone
            // closing behaviour itself before the shell starts.
            GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().StandaloneClosingBehavior = ClosingBehavior.Close;
            TestShell shell = new TestShell();
            // The using disposes the shell only after Start returns, which happens once
            // OnFirstIdle has closed the main form.
            using (shell)
                shell.Start();
            // The four assertions check the field values that OnFirstIdle left behind on the GUI
            // thread.
            Assert.True(shell.Invoked);
            Assert.Equal("FileCompareDocument", shell.OpenedDocument);
            Assert.False(shell.ComparisonCommandEnabled);
            Assert.True(shell.OptionsEnabled);
        }

        [Fact]
        public void PairFromAFolderComparisonReachesTheGuiThroughTheInstalledLauncher()
        {
            // Installed as the README says: InstallDir in the machine registry, the launcher (built
            // beside the tests) under Contents/Apps of a folder of its own.
            string root = Path.Combine(Path.GetTempPath(), "inst-" + Guid.NewGuid().ToString("N"));
            // Mono's file-based registry keeps each key as a folder under MONO_REGISTRY_PATH with
            // its values in values.xml; this folder stands for the key
            // LocalMachine\software\devart\code compare.
            string key = Path.Combine(root, "LocalMachine", "software", "devart", "code compare");
            Directory.CreateDirectory(key);
            Directory.CreateDirectory(Path.Combine(root, "Contents"));
            // A single string value, InstallDir, pointing at the temporary root, where the
            // launcher is looked for under Contents/Apps.
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"InstallDir\" type=\"string\">" + root + "</value></values>");
            // A symbolic link makes the tests' output folder appear as Contents/Apps; WaitForExit
            // makes sure the link exists before the comparer looks for it.
            Process.Start("ln", "-s \"" + AppDomain.CurrentDomain.BaseDirectory + "\" \"" + Path.Combine(root, "Contents", "Apps") + "\"").WaitForExit();
            string left = Path.Combine(root, "a.cs"), right = Path.Combine(root, "b.cs");
            File.WriteAllText(left, "a");
            File.WriteAllText(right, "b");
            // From here on Mono reads the registry from the temporary root; the finally block sets
            // the variable back to null.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", root);
            // The comparer is made once, from the registry, on first use.
            typeof(Devart.FolderCompare.CodeCompareFileComparer).GetField("comparer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

            // A listener counts while its process shows a main window; the commands it receives are
            // handled on its pipe's thread.
            Form window = new Form();
            // The form is created and shown on the test thread, so this thread must pump its
            // messages, which the wait loop below does.
            window.Show();
            // The returned identifier is what PipeClient.IsAlive polls below.
            PipeIdentifier listener = IPCService.InitializeListener(ListenerType.Standalone);
            // Written on the pipe's thread and read on the test thread; got tells the wait loop
            // that a CompareFiles command has arrived.
            IpcCommand received = default(IpcCommand);
            bool got = false;
            // The launcher asks first whether the files can be opened (Ok), then sends them.
            EventHandler<IpcCommandEventArgs> handler = (s, e) =>
            {
                // Every command is answered Ok first, so the launcher's preliminary question gets
                // a yes; only CompareFiles is recorded and answered Processed instead.
                e.Result = IpcResult.Ok;
                if (e.Command.CommandType == IpcCommandType.CompareFiles)
                {
                    received = e.Command;
                    got = true;
                    e.Result = IpcResult.Processed;
                }
            };
            bool launcherDone = false;
            // Subscribed before Compare runs, so a fast completion cannot be missed.
            Devart.FolderCompare.CodeCompareFileComparer.Comparer.ComparisonCompleted += delegate { launcherDone = true; };
            // The handler is attached before the comparison starts and detached in the finally
            // block.
            IPCService.IpcCommandReceived += handler;
            try
            {
                // Waits up to 50 × 100 ms = 5 s for the listener's pipe to answer before the
                // launcher is started.
                for (int i = 0; i < 50 && !PipeClient.IsAlive(listener); i++)
                    Thread.Sleep(100);
                // Runs the installed launcher for the pair, as a folder comparison does for two of
                // its files.
                Devart.FolderCompare.CodeCompareFileComparer.Comparer.Compare(left, right, string.Empty, string.Empty, false, false);
                // Waits up to 600 × 100 ms = 60 s; DoEvents keeps the test thread's window
                // responsive while the command is awaited.
                for (int i = 0; i < 600 && !got; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                // If got is false, received still holds its default and the later assertions would
                // be meaningless, so this check comes first.
                Assert.True(got);
                Assert.Equal(IpcCommandType.CompareFiles, received.CommandType);
                // The first item carries the left file and the second the right, in the order
                // given to Compare.
                Assert.Equal(left, received.Items[0].FileName);
                Assert.Equal(right, received.Items[1].FileName);
            }
            finally
            {
                // Unhooked before the listener is finalised, so commands meant for a later test's
                // listener never reach this handler.
                IPCService.IpcCommandReceived -= handler;
                // Ending the listener is what lets the launcher's wait for the comparison finish.
                IPCService.FinalizeListener();
                window.Close();
                // Restores the default registry location for the tests that follow.
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
            }
            // The launcher waits for the comparison until its listener goes away.
            for (int i = 0; i < 300 && !launcherDone; i++)
                Thread.Sleep(100);
            // Up to 300 × 100 ms = 30 s for ComparisonCompleted to fire after the listener has
            // gone.
            Assert.True(launcherDone);
        }

        /// <summary>
        /// Runs the program's Main on this thread; once its loop idles, steps run on another thread
        /// with the main window. After them the main window closes, once an error box left open is
        /// closed, its documents unsaved, and its loop has ended. The test host's own arguments
        /// reach the program as its command line and open a comparison of their own; steps look for
        /// theirs by the caption.
        /// </summary>
        private static void RunProgram(Action<Form> steps)
        {
            // Set before Main starts, because the option storage is shared by every test in the
            // process.
            GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().StandaloneClosingBehavior = ClosingBehavior.Close;
            // Captured on the step thread and rethrown on the test thread, because xUnit reports
            // only exceptions thrown on the thread it runs the test on.
            Exception failure = null;
            // Declared null first so the lambda can refer to itself and unsubscribe.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Idle fires every time the loop empties, so unsubscribing first starts the steps
                // only once.
                Application.Idle -= idle;
                Form main = (Form)ServiceManager.GetService<IMainForm>();
                // A separate thread lets steps block and poll while the GUI loop keeps running on
                // this thread; every control access in steps must therefore go through main.Invoke
                // or BeginInvoke.
                new Thread(() =>
                {
                    try { steps(main); }
                    catch (Exception ex) { failure = ex; }
                    finally
                    {
                        // Any open form other than the main window counts as a leftover box, such
                        // as an error or question left unanswered.
                        Func<Form[]> boxes = () => Application.OpenForms.Cast<Form>().Where(f => f != main).ToArray();
                        // Up to 50 passes, 200 ms apart (10 s in all). Each pass reads the
                        // leftover forms on the GUI thread and queues a Close for each of them.
                        // The loop stops as soon as none remain.
                        for (int i = 0; i < 50 && ((Form[])main.Invoke(boxes)).Length > 0; i++, Thread.Sleep(200))
                            main.BeginInvoke((Action)(() => Array.ForEach(boxes(), f => f.Close())));
                        // A document left modified closes unsaved, with no question to answer.
                        main.BeginInvoke((Action)(() => { ServiceManager.Documents.CloseDocuments(null, SaveOptions.NoSave); main.Close(); }));
                    }
                }).Start();
            };
            // Hooked before Main starts its message loop, so the first idle is caught.
            Application.Idle += idle;
            // One main window per process: an earlier test's window has closed.
            typeof(Devart.Common.AppCloseListenerBase).GetField("mainWindowDestroyed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            // Blocks until the program's message loop ends, which the closing steps queued by the
            // step thread bring about.
            typeof(FileCompareService).Assembly.EntryPoint.Invoke(null, null);
            // Wrapped so the step thread's exception is kept as the inner exception with its own
            // stack trace.
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        /// <summary>
        /// Polls the main window's caption on the GUI thread up to 300 times, 100 ms apart (30 s).
        /// It passes on a prefix match, so waiting for "c1.txt - c2.txt" also accepts "c1.txt -
        /// c2.txt *". On timeout, Assert.StartsWith reports the last caption read.
        /// </summary>
        private static void WaitForCaption(Form main, string start)
        {
            string caption = string.Empty;
            for (int i = 0; i < 300 && !caption.StartsWith(start); i++, Thread.Sleep(100))
                caption = (string)main.Invoke(new Func<string>(() => main.Text)) ?? string.Empty;
            Assert.StartsWith(start, caption);
        }

        /// <summary>The launcher, built beside the tests, as a user starts it.</summary>
        private static Process Launch(params string[] paths)
        {
            // Each path is quoted and the quoted paths are joined with spaces. Launch(a, b) runs
            // mono with "…/CodeCompare.exe" "a" "b". The caller owns the returned process and must
            // end it.
            return Process.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CodeCompare.exe") + "\" \"" + string.Join("\" \"", paths) + "\"");
        }

        private static string NewFile(string name, string text)
        {
            // A fresh folder per file lets different tests reuse the same file names, which then
            // appear bare in the captions.
            string dir = Path.Combine(Path.GetTempPath(), "gui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), text);
            return Path.Combine(dir, name);
        }

        /// <summary>Drops the files on the main window as a file manager does, and waits for their tab.</summary>
        private static void Drop(Form main, string caption, params string[] files)
        {
            // A FileDrop data object holding the paths, with no key state, position (0, 0), and
            // Copy both allowed and chosen, as a file manager's drop delivers it.
            DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
            // OnDragDrop is protected, so it is called by reflection on the GUI thread, raising
            // the form's DragDrop handlers as a real drop would.
            main.Invoke((Action)(() => typeof(Control).GetMethod("OnDragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(main, new object[] { drop })));
            WaitForCaption(main, caption);
        }

        /// <summary>The file comparison of the active tab; on the GUI's thread.</summary>
        private static FileCompareControl Comparison()
        {
            // Declared null first so the lambda can call itself.
            Func<Control, Control> find = null;
            // Depth-first search that returns the first FileCompareControl in child order, or null
            // when none is found.
            find = c => c is FileCompareControl ? c : c.Controls.Cast<Control>().Select(find).FirstOrDefault(f => f != null);
            return (FileCompareControl)find(ServiceManager.Windows.ActiveDocumentWindow);
        }

        /// <summary>
        /// Native X11 and XTest entry points used to move the pointer, click and type through the X
        /// server, as a user would.
        /// </summary>
        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(string name);

        [DllImport("libX11")]
        private static extern int XSync(IntPtr display, bool discard);

        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11")]
        private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);

        /// <summary>
        /// In XTestFakeMotionEvent a screen of -1 means the pointer's current screen, and a delay
        /// of zero sends each event at once.
        /// </summary>
        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, IntPtr delay);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeButtonEvent(IntPtr display, int button, bool isPress, IntPtr delay);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeKeyEvent(IntPtr display, int keycode, bool isPress, IntPtr delay);

        /// <summary>
        /// Runs a standard-group command on the GUI thread. UpdateCommand reports whether the
        /// command is enabled, and the &amp;&amp; invokes it only then, so a disabled command
        /// returns false without running.
        /// </summary>
        private static bool RunCommand(string name)
        {
            ICommand command = ServiceManager.Commands.FindCommand(MenuManager.Identifiers.StandardCommandGroup, name);
            return ServiceManager.Commands.UpdateCommand(command) && ServiceManager.Commands.InvokeCommand(command, null);
        }

        [Fact]
        public void FilesDroppedOnTheMainWindowOpenTheirComparisonAndTheLauncherStillReachesTheGui()
        {
            // The two files share their first line and differ in the second, so the comparison has
            // one difference.
            string c1 = NewFile("c1.txt", "one\ntwo\n"), c2 = NewFile("c2.txt", "one\n2\n");
            string d1 = NewFile("d1.txt", "x\n"), d2 = NewFile("d2.txt", "y\n");
            RunProgram(main =>
            {
                // Drop returns only once the pair's caption has appeared.
                Drop(main, "c1.txt - c2.txt", c1, c2);
                // The pane's language picks its parser; SQL has none.
                Assert.Equal(CodeParserEnum.Plain, (CodeParserEnum)main.Invoke(new Func<CodeParserEnum>(() =>
                {
                    // The first unit is the left pane.
                    FileCompareUnit left = (FileCompareUnit)Comparison().UnitsContainer[UnitIndex.First];
                    ((ISyntaxEditor)left.Editor).LanguageType = LanguageTypes.Sql;
                    // After the language is switched to SQL, the service is asked which parser the
                    // pane gets.
                    return Comparison().LanguageObtainService.GetLanguageParserType(left);
                })));
                // A structure parse that succeeds clears its own warnings only.
                Assert.True((bool)main.Invoke(new Func<bool>(() =>
                {
                    // A warning is added to the left editor's collection before a C# structure
                    // parse that succeeds, and then the collection is checked for it.
                    FileCompareUnit left = (FileCompareUnit)Comparison().UnitsContainer[UnitIndex.First];
                    WarningCollection warnings = ((IWarningProvider)left.Editor).GetWarnings();
                    warnings.Add(new FileNotFoundWarning());
                    ((ISyntaxEditor)left.Editor).LanguageType = LanguageTypes.CSharp;
                    new CSharpStructureParser("class A { }", Comparison(), left).GetCodeTree();
                    return warnings.Contains(new FileNotFoundWarning());
                })));
                // The launcher starts while the program runs and is killed whether or not the
                // caption appears, so it never outlives the test.
                using (Process launcher = Launch(d1, d2))
                    try { WaitForCaption(main, "d1.txt - d2.txt"); }
                    finally { launcher.Kill(); }
            });
        }

        [Fact]
        public void OneFileFromTheLauncherOpensAgainstAnEmptyPane()
        {
            // With a single path, the launcher asks for a comparison whose second pane has no
            // file.
            string c1 = NewFile("c1.txt", "one\n");
            RunProgram(main =>
            {
                using (Process launcher = Launch(c1))
                    try { WaitForCaption(main, "c1.txt - [Empty"); }
                    finally { launcher.Kill(); }
            });
        }

        [Fact]
        public void AnotherFileChosenForAPaneLoadsWithNoException()
        {
            string c1 = NewFile("c1.txt", "one\n"), c2 = NewFile("c2.txt", "2\n"), c3 = NewFile("c3.txt", "3\n");
            RunProgram(main =>
            {
                // The pair is opened first, so the browse targets a comparison already loaded.
                Drop(main, "c1.txt - c2.txt", c1, c2);
                // As the left pane's browse button, clicked, hands on the file chosen in its dialog.
                main.BeginInvoke((Action)(() =>
                {
                    // The posted action runs on the GUI thread while the step thread goes on to
                    // wait for the caption.
                    FileCompareUnit left = (FileCompareUnit)Comparison().UnitsContainer[UnitIndex.First];
                    // Focuses the single button in the pane's top panel, as a click on it does;
                    // Single throws if there is not exactly one.
                    left.HostPanel.TopPanel.Controls[0].Controls.OfType<Button>().Single().Focus();
                    using (Form dialog = new Form())
                    {
                        dialog.Controls.Add(new TextBox());
                        // A dialog owned by the main window takes the focus and is disposed by the
                        // using, as the file dialog does before the browse action runs.
                        dialog.Show(main);
                        dialog.Controls[0].Focus();
                    }
                    // Loads c3 into the left pane, as the browse action does with the dialog's
                    // choice.
                    Comparison().ActionService.GetAction<BrowseAction>().Execute(left, c3, false);
                }));
                // Once the left file has changed, the caption names c3 against the unchanged c2.
                WaitForCaption(main, "c3.txt - c2.txt");
                // Only the main window may remain open, so any error box raised by the load fails
                // the test here instead of being closed later by RunProgram.
                Assert.Single((Form[])main.Invoke(new Func<Form[]>(() => Application.OpenForms.Cast<Form>().ToArray())));
            });
        }

        [Fact]
        public void EditCutOnAFocusedPaneRemovesTheSelectedLine()
        {
            string c1 = NewFile("c1.txt", "one\ntwo\n"), c2 = NewFile("c2.txt", "one\n2\n");
            RunProgram(main =>
            {
                Drop(main, "c1.txt - c2.txt", c1, c2);
                // The right editor is fetched once on the GUI thread and then reused through
                // Invoke in later checks.
                ITextEditorEx right = (ITextEditorEx)main.Invoke(new Func<ITextEditorEx>(() => Comparison().UnitsContainer[UnitIndex.Second].Editor));
                Assert.True((bool)main.Invoke(new Func<bool>(() =>
                {
                    // Activating the right pane makes Edit > Cut act on it.
                    Comparison().UnitsContainer[UnitIndex.Second].Activate();
                    // Ctrl+Z finds nothing to undo in the file's text as loaded.
                    typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(((Control)right).Controls.OfType<PlainTextEditor>().Single(), new object[] { new KeyEventArgs(Keys.Control | Keys.Z) });
                    right.Selection = Rectangle.FromLTRB(0, 1, 0, 2);
                    // Returns false, and fails the test, if Cut is disabled for this pane.
                    return RunCommand(MenuManager.Identifiers.EditCut);
                })));
                // The trailing asterisk shows that the cut reached the document.
                WaitForCaption(main, "c1.txt - c2.txt *");
                // The line count is read on the GUI thread after the cut has taken effect.
                Assert.Equal(2, (int)main.Invoke(new Func<int>(() => right.LinesCount)));
            });
        }

        [Fact]
        public void TextWithASpaceAndAMenusLetterTypedInAPaneLandsInThePane()
        {
            string c1 = NewFile("c1.txt", "ALPHA\nBETA\n"), c2 = NewFile("c2.txt", "ALPHA\nDELTA\n");
            RunProgram(main =>
            {
                Drop(main, "c1.txt - c2.txt", c1, c2);
                ITextEditorEx right = (ITextEditorEx)main.Invoke(new Func<ITextEditorEx>(() => Comparison().UnitsContainer[UnitIndex.Second].Editor));
                // Clicked and typed as a user does, through the X server.
                Point pane = (Point)main.Invoke(new Func<Point>(() => ((Control)right).PointToScreen(new Point(100, 100))));
                // A null name opens the display given by the DISPLAY environment variable.
                IntPtr display = XOpenDisplay(null);
                // Moves the pointer, then presses and releases button 1 as a left click.
                XTestFakeMotionEvent(display, -1, pane.X, pane.Y, IntPtr.Zero);
                XTestFakeButtonEvent(display, 1, true, IntPtr.Zero);
                XTestFakeButtonEvent(display, 1, false, IntPtr.Zero);
                // XSync flushes the requests and waits for the server; the 500 ms sleep lets the
                // click reach the program.
                XSync(display, false);
                Thread.Sleep(500);
                main.Invoke((Action)(() => right.CaretPosition = new Point(5, 1)));
                foreach (char c in " edit value")
                {
                    // For printable ASCII, an X keysym equals the character's code. Every
                    // character typed here is lowercase or a space, so no Shift is needed.
                    byte key = XKeysymToKeycode(display, (IntPtr)c);
                    XTestFakeKeyEvent(display, key, true, IntPtr.Zero);
                    XTestFakeKeyEvent(display, key, false, IntPtr.Zero);
                }
                // Releases the native display connection once the key events have been sent.
                XCloseDisplay(display);
                Func<string> line = () => (string)main.Invoke(new Func<string>(() => right.GetLine(1)));
                // Polls for up to 50 × 100 ms = 5 s while the key events are processed.
                for (int i = 0; i < 50 && line() != "DELTA edit value"; i++)
                    Thread.Sleep(100);
                Assert.Equal("DELTA edit value", line());
                // No top-level menu's drop-down may be open, so the typed letters went to the pane
                // and opened no menu.
                Assert.False((bool)main.Invoke(new Func<bool>(() => main.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Any(m => m.DropDown.Visible))));
            });
        }

        [Fact]
        public void ClosingAModifiedComparisonWithNoAsksOnceAndLeavesTheFile()
        {
            string c1 = NewFile("c1.txt", "one\n"), c2 = NewFile("c2.txt", "2\n");
            RunProgram(main =>
            {
                Drop(main, "c1.txt - c2.txt", c1, c2);
                // Inserts "x" at the start of the right pane's text, so the comparison is
                // modified.
                main.Invoke((Action)(() => Comparison().UnitsContainer[UnitIndex.Second].Editor.ReplaceText(Point.Empty, Point.Empty, "x")));
                WaitForCaption(main, "c1.txt - c2.txt *");
                // BeginInvoke because closing shows a modal question, which would block an Invoke
                // until it was answered.
                main.BeginInvoke((Action)(() => RunCommand(MenuManager.Identifiers.FileClose)));
                var questions = new System.Collections.Generic.List<Form>();
                // For 5 s, each form not seen before is recorded and answered No, so the count
                // shows how many questions the close raised.
                for (int i = 0; i < 50; i++, Thread.Sleep(100))
                {
                    Form box = (Form)main.Invoke(new Func<Form>(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != main && !questions.Contains(f))));
                    if (box != null)
                    {
                        questions.Add(box);
                        // The click is queued on the box's thread; First throws if the box has no
                        // No button.
                        box.BeginInvoke((Action)(() => box.Controls.OfType<Button>().First(b => b.Text == GlossaryRes.NoButton).PerformClick()));
                    }
                }
                // Exactly one question, the tab gone from the caption and c2's text unchanged on
                // disk together show that No closed the tab without saving.
                Assert.Single(questions);
                Assert.DoesNotContain("c2.txt", (string)main.Invoke(new Func<string>(() => main.Text)));
                Assert.Equal("2\n", File.ReadAllText(c2));
            });
        }

        [Fact]
        public void AComparisonWhoseSaveFailsOnClosingStaysOpenBesideAnother()
        {
            string c1 = NewFile("c1.txt", "one\n"), c2 = NewFile("c2.txt", "2\n"), c3 = NewFile("c3.txt", "3\n");
            RunProgram(main =>
            {
                // A single dropped file opens against an empty second pane.
                Drop(main, "c1.txt - [Empty", c1);
                IDocument first = (IDocument)main.Invoke(new Func<IDocument>(() =>
                {
                    // Editing the empty pane leaves a document that has no file of its own to save
                    // to.
                    Comparison().UnitsContainer[UnitIndex.Second].Editor.ReplaceText(Point.Empty, Point.Empty, "x");
                    return ServiceManager.Windows.ActiveDocumentWindow.Document;
                }));
                // The second comparison becomes the active tab, beside the first.
                Drop(main, "c2.txt - c3.txt", c2, c3);
                // Yes to saving; the empty pane then asks for a file name, and none is given.
                main.BeginInvoke((Action)(() => ServiceManager.Documents.CloseDocument(first, SaveOptions.NotDefined)));
                // Each new form is answered Yes where it has a Yes button; a form without one, the
                // file name dialog, is closed with no name given.
                var boxes = new System.Collections.Generic.List<Form>();
                for (int i = 0; i < 50; i++, Thread.Sleep(100))
                {
                    Form box = (Form)main.Invoke(new Func<Form>(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != main && !boxes.Contains(f))));
                    if (box != null)
                    {
                        boxes.Add(box);
                        Button yes = (Button)box.Invoke(new Func<Button>(() => box.Controls.OfType<Button>().FirstOrDefault(b => b.Text == GlossaryRes.YesButton)));
                        // Both choices are method groups converted to Action and queued on the
                        // box's thread.
                        box.BeginInvoke(yes != null ? (Action)yes.PerformClick : box.Close);
                    }
                }
                // Two forms: the save question, then the file name request.
                Assert.Equal(2, boxes.Count);
                // Cast to object so Assert.Contains compares the document against the array items;
                // the first comparison is still open after its save failed.
                Assert.Contains((object)first, (object[])main.Invoke(new Func<object[]>(() => ServiceManager.Documents.Cast<object>().ToArray())));
            });
        }

        [Fact]
        public void AFileSavedFromAPaneKeepsItsFirstBytes()
        {
            // c1 ends its line with CRLF and c2 with LF, so both line-end styles are saved.
            string c1 = NewFile("c1.txt", "one\r\n"), c2 = NewFile("c2.txt", "2\n");
            RunProgram(main =>
            {
                Drop(main, "c1.txt - c2.txt", c1, c2);
                Assert.True((bool)main.Invoke(new Func<bool>(() =>
                {
                    // Activating the right pane makes File > Save save c2.
                    CompareUnit right = Comparison().UnitsContainer[UnitIndex.Second];
                    right.Activate();
                    right.Editor.ReplaceText(Point.Empty, Point.Empty, "x");
                    return RunCommand(MenuManager.Identifiers.FileSave);
                })));
                // Exactly "x2\n": nothing is added before the text and the LF ending stays as
                // loaded.
                Assert.Equal(new byte[] { (byte)'x', (byte)'2', (byte)'\n' }, File.ReadAllBytes(c2));
                // A copy saved elsewhere leaves the pane's document on its file, modified.
                string copy = c2 + ".copy";
                Assert.True((bool)main.Invoke(new Func<bool>(() =>
                {
                    // Single throws unless exactly one open document has c2 as its file name.
                    IDocument pane = ServiceManager.Documents.Cast<IDocument>().Single(d => d.FileName == c2);
                    // Adds "y" so the text becomes "yx2\n" before the copy is written.
                    Comparison().UnitsContainer[UnitIndex.Second].Editor.ReplaceText(Point.Empty, Point.Empty, "y");
                    ((IPersistFileFormat)pane).Save(copy, 0, true);
                    // Saving the copy leaves the document on c2 and still modified.
                    return pane.FileName == c2 && pane.Modified;
                })));
                Assert.Equal("yx2\n", File.ReadAllText(copy));
                // A file with CRLF line ends keeps them.
                Assert.True((bool)main.Invoke(new Func<bool>(() =>
                {
                    // The left pane holds c1; after inserting "z" its text is "zone" followed by
                    // CRLF.
                    CompareUnit left = Comparison().UnitsContainer[UnitIndex.First];
                    left.Activate();
                    left.Editor.ReplaceText(Point.Empty, Point.Empty, "z");
                    return RunCommand(MenuManager.Identifiers.FileSave);
                })));
                // ReadAllText keeps the carriage return, so this checks that CRLF survived the
                // save.
                Assert.Equal("zone\r\n", File.ReadAllText(c1));
            });
        }

        [Fact]
        public void SecondStartForwardsToTheFirstAndExits()
        {
            // The GUI program, started twice below as separate processes.
            string gui = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompareC.exe");
            // The first instance is killed in the finally block, whatever the outcome.
            using (Process first = Process.Start("mono", "\"" + gui + "\""))
            {
                try
                {
                    // The first start listens once its main window is up.
                    for (int i = 0; i < 100 && !IPCService.GetActiveListeners().Any(p => p.ProcessId == first.Id); i++)
                        Thread.Sleep(200);
                    // After up to 100 × 200 ms = 20 s of polling, the first process must be
                    // listening as the GUI.
                    Assert.Contains(IPCService.GetActiveListeners(), p => p.ProcessId == first.Id && p.ListenerType == ListenerType.CodeCompareGUI);

                    using (Process second = Process.Start("mono", "\"" + gui + "\""))
                    {
                        // The second start must end within 30 s with exit code 0.
                        Assert.True(second.WaitForExit(30000));
                        Assert.Equal(0, second.ExitCode);
                    }
                    // The first instance keeps running after the second has handed over and
                    // exited.
                    Assert.False(first.HasExited);
                }
                finally
                {
                    first.Kill();
                }
            }
        }
    }
}
