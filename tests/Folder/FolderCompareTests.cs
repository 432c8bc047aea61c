/*
 * Drives a FolderCompareControl on real folders. Each test writes files under its own temporary
 * root, Open hosts the control in a shown form, and WaitIdle pumps messages until the background
 * comparison ends. Every prompt goes to a message service that records it and agrees. Actions are
 * taken from the control's IActionService and are always followed by WaitIdle. Rows flattens the
 * active tree into slash-joined names, which tests use to read states, select rows and check which
 * rows were dropped. xUnit makes a new instance for each test, so each test gets a fresh root, and
 * Dispose closes the form and deletes that root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.FolderCompare;
using Devart.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;
using Xunit;

namespace Devart.Tests.Folder
{
    /// <summary>
    /// Runs alone: its forms and the shell's of the GUI tests would otherwise share the window
    /// system from two threads, and it uses the global services.
    /// </summary>
    [CollectionDefinition("Folder", DisableParallelization = true)]
    public class FolderCollection
    {
    }

    /// <summary>
    /// Folder comparisons as the program hosts them: a FolderCompareControl on two folders made on
    /// disk, in a shown form, driven through its actions.
    /// </summary>
    [Collection("Folder")]
    public class FolderCompareTests : IDisposable
    {
        /// <summary>
        /// Records the text of every message and prompt while ignoring captions and icons. Yes/no
        /// and ok/cancel prompts answer true, and yes/no/cancel prompts answer Yes, so actions run
        /// without a user.
        /// </summary>
        private sealed class OkMessages : IMessageService
        {
            public readonly List<string> Shown = new List<string>();
            public void ShowMessage(string message) { Shown.Add(message); }
            public void ShowMessage(string message, string caption) { Shown.Add(message); }
            public void ShowMessage(string message, MessageBoxIcon icon) { Shown.Add(message); }
            public void ShowMessage(string message, string caption, MessageBoxIcon icon) { Shown.Add(message); }
            public bool ShowPromptYesNo(string message) { Shown.Add(message); return true; }
            public bool ShowPromptYesNo(string message, string caption) { Shown.Add(message); return true; }
            public int ShowPromptYesNoCancel(string message) { Shown.Add(message); return (int)DialogResult.Yes; }
            public int ShowPromptYesNoCancel(string message, string caption) { Shown.Add(message); return (int)DialogResult.Yes; }
            public bool ShowPromptOkCancel(string message, string caption) { Shown.Add(message); return true; }
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance's root folder name
        /// is unique.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "fc-" + Guid.NewGuid().ToString("N"));
        private readonly OkMessages messages = new OkMessages();
        private Form form;
        private FolderCompareControl control;

        private string Left { get { return Path.Combine(root, "L"); } }
        private string Right { get { return Path.Combine(root, "R"); } }

        /// <summary>
        /// Parent folders are created first, so nested paths such as "L/dir/inner.txt" can be
        /// written in one call.
        /// </summary>
        private void Write(string path, string text)
        {
            string full = Path.Combine(root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
        }

        /// <summary>L and R with a pair of equal files, a pair that differs, one file on each side
        /// only and a folder on the left only.</summary>
        private void MakeFolders()
        {
            Write("L/same.txt", "same");
            Write("R/same.txt", "same");
            // Copying the write time gives the equal pair matching timestamps as well as matching
            // content.
            File.SetLastWriteTime(Path.Combine(Right, "same.txt"), File.GetLastWriteTime(Path.Combine(Left, "same.txt")));
            Write("L/mod.txt", "left");
            // The texts differ in both content and length (4 and 6 characters).
            Write("R/mod.txt", "right!");
            Write("L/left.txt", "l");
            Write("R/right.txt", "r");
            Write("L/dir/inner.txt", "i");
        }

        private void Open()
        {
            // The global provider outlives each test instance, so ColorsObserver is added only
            // when it is not already there.
            if (!GlobalServices.ServiceProvider.CanResolve(typeof(ColorsObserver)))
                GlobalServices.ServiceProvider.Add(typeof(ColorsObserver), new ColorsObserver());
            // A child provider over the global one keeps the recording message service local to
            // this control.
            IocServiceProvider services = new IocServiceProvider(GlobalServices.ServiceProvider);
            services.AddService(typeof(IMessageService), messages);
            control = new FolderCompareControl(services, new ComparedArgs(null, Left, Right));
            control.Dock = DockStyle.Fill;
            form = new Form();
            form.Controls.Add(control);
            form.Show();
            // Open returns only after the first comparison has finished.
            WaitIdle();
        }

        private void WaitIdle()
        {
            // The loop runs at least once, so messages posted by showing the form are handled even
            // before InProgress becomes true. It gives up after 30 seconds.
            DateTime until = DateTime.Now.AddSeconds(30);
            do
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            while (control.InProgress && DateTime.Now < until);
            // One more pump handles anything posted as the work ended. The assert then fails the
            // test if the time limit ran out while the control was still busy.
            Application.DoEvents();
            Assert.False(control.InProgress);
        }

        /// <summary>
        /// Returns the action's own Execute result, but only after the work that Execute started
        /// has finished.
        /// </summary>
        private bool Execute<T>() where T : IAction
        {
            bool result = ((IActionService)control.GetService(typeof(IActionService))).GetAction<T>().Execute();
            WaitIdle();
            return result;
        }

        /// <summary>The rows of the active tree, by the name on either side: "dir/inner.txt".</summary>
        private Dictionary<string, Node> Rows()
        {
            Dictionary<string, Node> rows = new Dictionary<string, Node>();
            AddRows(control.ActiveTreeView.Nodes, string.Empty, rows);
            return rows;
        }

        /// <summary>
        /// Each row's name is its parent's name plus "/" plus its path node's name, for example
        /// "dir/inner.txt". Dictionary.Add throws if two rows get the same name.
        /// </summary>
        private static void AddRows(NodeCollection nodes, string prefix, Dictionary<string, Node> rows)
        {
            foreach (Node node in nodes)
            {
                string name = prefix + ((CompareItem)node.Tag).GetPathNode().Name;
                rows.Add(name, node);
                AddRows(node.Nodes, name + "/", rows);
            }
        }

        private ComparisonState State(string name)
        {
            // Throws KeyNotFoundException when no row has the name.
            return ((CompareItem)Rows()[name].Tag).GetResult().State;
        }

        private void Select(string name)
        {
            // The old selection is cleared, then the row is selected and focused. Actions then
            // work on that one row, and navigation starts from it.
            Node node = Rows()[name];
            control.ActiveTreeView.NodesSelection.Clear();
            control.ActiveTreeView.NodesSelection.Add(node);
            control.ActiveTreeView.FocusedNode = node;
        }

        public void Dispose()
        {
            // Disposing the form also disposes the control it holds.
            if (form != null)
                form.Dispose();
            // The delete is recursive, which removes both sides and any target folders a test
            // made.
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        [Fact]
        public void TwoFoldersComparedGiveEachItemItsState()
        {
            MakeFolders();
            Open();

            Assert.Equal(ComparisonState.Identical, State("same.txt"));
            Assert.Equal(ComparisonState.Modified, State("mod.txt"));
            // Items present on one side only are reported by side, including the file inside the
            // left-only folder.
            Assert.Equal(ComparisonState.OnlyInSource, State("left.txt"));
            Assert.Equal(ComparisonState.OnlyInTarget, State("right.txt"));
            Assert.Equal(ComparisonState.OnlyInSource, State("dir/inner.txt"));
            // The document name joins the two folder names with a left-right arrow.
            Assert.Equal("L \u2194 R", control.DocumentName);
        }

        [Fact]
        public void CopyToRightCopiesTheFileAndMakesThePairIdentical()
        {
            MakeFolders();
            Open();

            // With nothing selected on the left, the one row selected on the right is copied over from the left.
            Select("mod.txt");
            Assert.True(Execute<CopyToRightAction>());

            Assert.Equal("left", File.ReadAllText(Path.Combine(Right, "mod.txt")));
            Assert.Equal(ComparisonState.Identical, State("mod.txt"));
            // The copy recorded exactly one message.
            Assert.Single(messages.Shown);

            // A file whose folder can't be made on the right, where a file has its name, is not copied: no success.
            Write("R/dir", "a file");
            Select("dir/inner.txt");
            Assert.False(Execute<CopyToRightAction>());
        }

        [Fact]
        public void MergeAllToRightMakesTheRightFolderLikeTheLeft()
        {
            MakeFolders();
            Open();

            // Merging copies left versions over, creates missing folders and removes items found
            // only on the right.
            Assert.True(Execute<MergeAllToRightAction>());

            Assert.Equal("left", File.ReadAllText(Path.Combine(Right, "mod.txt")));
            Assert.True(File.Exists(Path.Combine(Right, "dir/inner.txt")));
            Assert.False(File.Exists(Path.Combine(Right, "right.txt")));
            // Every remaining row is Identical after the merge.
            Assert.All(Rows().Values, node => Assert.Equal(ComparisonState.Identical, ((CompareItem)node.Tag).GetResult().State));

            // Cancel on the question to overwrite a read-only file stops the merge: the extra item stays.
            Write("L/mod.txt", "left again");
            // A new left change and a right-only extra file are created. Making the right mod.txt
            // read-only makes the merge ask before overwriting it.
            Write("R/extra.txt", "e");
            File.SetAttributes(Path.Combine(Right, "mod.txt"), FileAttributes.ReadOnly);
            // Refresh makes the control compare again, so it sees the changes made on disk.
            Execute<RefreshAction>();
            using (var cancel = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // The WinForms timer ticks on the UI thread while WaitIdle pumps messages, so it
                // can answer any visible CustomMessageBox with Cancel every 100 ms.
                cancel.Tick += delegate { Array.ForEach(Application.OpenForms.OfType<CustomMessageBox>().Where(box => box.Visible).ToArray(), box => box.DialogResult = DialogResult.Cancel); };
                cancel.Start();
                Assert.False(Execute<MergeAllToRightAction>());
            }
            Assert.True(File.Exists(Path.Combine(Right, "extra.txt")));
        }

        [Fact]
        public void CopyToFolderKeepsTheFoldersFromTheRoot()
        {
            MakeFolders();
            // A folder named "L" inside the left root checks that a folder named like the root is
            // kept in the copied path.
            Write("L/L/f.txt", "f");
            Open();
            string target = Path.Combine(root, "T");
            Directory.CreateDirectory(target);

            // The folder named like the root is kept in the path.
            Execute<ActivateFirstAction>();
            Select("L/f.txt");
            using (var answer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // Fills every visible FolderCopyDialog with the target folder and the Base copy
                // mode, then closes it with OK.
                answer.Tick += delegate
                {
                    foreach (FolderCopyDialog dialog in Application.OpenForms.OfType<FolderCopyDialog>().Where(d => d.Visible).ToArray())
                    {
                        dialog.TargetFolder = target;
                        dialog.CopyMode = StructureCopyMode.Base;
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                answer.Start();
                Assert.True(Execute<CopyToFolderAction>());
            }
            // The file's path relative to the compared root is kept under the target folder.
            Assert.True(File.Exists(Path.Combine(target, "L", "f.txt")));
        }

        [Fact]
        public void DeleteRemovesTheSelectedItemFromDiskAndTree()
        {
            MakeFolders();
            Open();

            Select("right.txt");
            Assert.True(Execute<DeleteAction>());

            Assert.False(File.Exists(Path.Combine(Right, "right.txt")));
            // The row is gone from the tree as well as the file from disk.
            Assert.False(Rows().ContainsKey("right.txt"));
        }

        [Fact]
        public void FiltersLeaveOutExcludedHiddenAndLargeItems()
        {
            MakeFolders();
            // No filter is set for these items here; they are dropped by the options the control
            // opens with.
            Write("L/junk.tmp", "t");
            Write("L/obj/o.txt", "o");
            Write("L/.hidden", "h");
            // At 2000 bytes this file is over the 1000-byte limit set below.
            Write("L/big.txt", new string('b', 2000));
            Open();
            // The two size settings are changed between BeginUpdate and EndUpdate, then WaitIdle
            // waits for the comparison they start.
            control.Options.BeginUpdate();
            control.Options.IsSkipFilesMoreThenBytes = true;
            control.Options.SkippingFilesMoreThenBytes = 1000;
            control.Options.EndUpdate();
            WaitIdle();

            Dictionary<string, Node> rows = Rows();
            Assert.True(rows.ContainsKey("left.txt"));
            Assert.False(rows.ContainsKey("junk.tmp"));
            Assert.False(rows.ContainsKey("obj"));
            Assert.False(rows.ContainsKey(".hidden"));
            Assert.False(rows.ContainsKey("big.txt"));
        }

        [Fact]
        public void HideIdenticalFilesDropsTheirRows()
        {
            MakeFolders();
            Open();

            Execute<HideIdenticalFilesAction>();

            // The equal pair's row is hidden, while the differing pair's row stays.
            Assert.False(Rows().ContainsKey("same.txt"));
            Assert.True(Rows().ContainsKey("mod.txt"));
        }

        [Fact]
        public void SwapExchangesTheSides()
        {
            MakeFolders();
            Open();

            Execute<SwapAction>();

            // The trailing separator is trimmed before comparing, so the path matches Right either
            // way.
            Assert.Equal(Right, control.SourceFolder.TrimEnd(Path.DirectorySeparatorChar));
            // After the swap, the file that was only on the left is only on the target side.
            Assert.Equal(ComparisonState.OnlyInTarget, State("left.txt"));
            Assert.Equal("R \u2194 L", control.DocumentName);
        }

        [Fact]
        public void SelectModifiedSelectsTheChangedRowsOnly()
        {
            MakeFolders();
            Open();

            Execute<SelectModifiedAction>();

            List<string> selected = Rows().Where(row => control.ActiveTreeView.NodesSelection.Contains(row.Value)).Select(row => row.Key).ToList();
            // Only mod.txt is selected: equal files, folders and files present on one side only
            // are not chosen.
            Assert.Equal(new[] { "mod.txt" }, selected);
        }

        [Fact]
        public void RefreshShowsAChangeMadeOnDisk()
        {
            MakeFolders();
            Open();

            File.WriteAllText(Path.Combine(Right, "same.txt"), "changed");
            // Refresh reads the disk again, so the edited file now differs.
            Execute<RefreshAction>();

            Assert.Equal(ComparisonState.Modified, State("same.txt"));
        }

        [Fact]
        public void NextDifferenceGoesFromTheFocusedRowToTheNextDifferingFile()
        {
            MakeFolders();
            Open();

            // Rows: mod.txt, same.txt, dir, dir/inner.txt, left.txt, right.txt; folders and equal files are passed over.
            Select("same.txt");
            Execute<NavigateToNextAction>();
            // From same.txt, the next stop skips the folder row "dir" and lands on its file. The
            // next stop after that is left.txt.
            Assert.Same(Rows()["dir/inner.txt"], control.ActiveTreeView.FocusedNode);
            Execute<NavigateToNextAction>();
            Assert.Same(Rows()["left.txt"], control.ActiveTreeView.FocusedNode);
        }

        [Fact]
        public void HidingEmptyFoldersDropsAnEmptyPairThatFollowsAFolderWithFiles()
        {
            // A pair seen after a sibling that holds files must still be dropped when it holds none.
            Write("L/a/f.txt", "1");
            Write("R/a/f.txt", "2");
            Directory.CreateDirectory(Path.Combine(Left, "b"));
            Directory.CreateDirectory(Path.Combine(Right, "b"));
            Open();
            // Setting this option on its own starts a new comparison, and WaitIdle waits for it.
            control.Options.IsHideEmptyFolders = true;
            WaitIdle();

            Assert.True(Rows().ContainsKey("a/f.txt"));
            // Folder b exists on both sides but holds no files, so it is dropped even though it
            // follows a with its differing files.
            Assert.False(Rows().ContainsKey("b"));
        }

        [Fact]
        public void RulesBasedCompareIgnoringLineBreaksPassesOverABlankLineOfSpaces()
        {
            // One side has an empty line and the other a line of three spaces, with the same text
            // around them.
            Write("L/a.txt", "x\n\ny\n");
            Write("R/a.txt", "x\n   \ny\n");
            Open();
            control.Options.BeginUpdate();
            control.Options.CompareContentMode = CompareContentMode.RulesBased;
            control.Options.CompareContentRulesBasedIgnoreLineBreaks = true;
            control.Options.EndUpdate();
            WaitIdle();

            Assert.Equal(ComparisonState.Identical, State("a.txt"));
        }

        [Fact]
        public void SizesFormatAsBytesUpToOneKilobyte()
        {
            FileSizeFormatProvider provider = new FileSizeFormatProvider();
            // Up to 1 KB the value prints as a whole number of bytes.
            Assert.Equal("512 bytes", string.Format(provider, "{0:FS}", 512m));
            // 1536 bytes is 1.5 × 1024, so it prints in KB. The expected text uses the same "N"
            // format, which keeps the test independent of culture.
            Assert.Equal(string.Format("{0:N} KB", 1.5m), string.Format(provider, "{0:FS}", 1536m));
        }
    }
}
