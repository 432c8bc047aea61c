/*
 * Exercises file comparison through a FileCompareHost, which writes temporary files, opens a
 * compare control on two of them and hands out each pane's compare unit. Tests drive the control's
 * actions (ignore case, browse, drag and drop, document creation) and then check the document name
 * and the blocks that differ. Changes turns a unit's blocks into short strings so one assertion
 * can pin both the state and the exact line range. Other tests build the warning indicator, the
 * options page and the difference explorer on their own. The class sits in the "FileCompare" xUnit
 * collection, so it does not run in parallel with other classes in that collection.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Xunit;

namespace Devart.Tests.Files
{
    [Collection("FileCompare")]
    public class FileCompareTests
    {
        /// <summary>
        /// Takes the blocks of every results container, drops the identical ones and formats each
        /// remaining block as "State@StartLine-EndLine". Line numbers start at zero and the end is
        /// exclusive, so a change on the second line reads "Modified@1-2".
        /// </summary>
        static List<string> Changes(CompareUnit unit)
        {
            return unit.ResultsContainers.SelectMany(r => r.Blocks)
                .Where(b => b.State != ComparisonState.Identical)
                .Select(b => b.State + "@" + b.Scope.StartLine + "-" + b.Scope.EndLine).ToList();
        }

        [Fact]
        public void ComparesTwoFilesAndTheIgnoreCaseActionRecompares()
        {
            using (var host = new FileCompareHost())
            {
                var control = host.Open(host.Write("a.txt", "one\nTwo\nthree\n"), host.Write("b.txt", "one\ntwo\nthree\nfour\n"));
                Assert.Equal("a.txt - b.txt", control.DocumentName);
                // The case difference is reported on the first pane's unit, and the added line is
                // reported on the second pane's unit.
                Assert.Contains("Modified@1-2", Changes(host.Unit(UnitIndex.First)));
                Assert.Contains("Added@3-4", Changes(host.Unit(UnitIndex.Second)));

                // Execute returns true and compares the texts again under ignore case. "Two" and
                // "two" then match, but the added line still counts as a change.
                Assert.True(control.ActionService.GetAction<IgnoreCaseAction>().Execute());
                Assert.DoesNotContain("Modified@1-2", Changes(host.Unit(UnitIndex.First)));
                Assert.Contains("Added@3-4", Changes(host.Unit(UnitIndex.Second)));
                control.Options.IgnoreCase = false;
            }
        }

        [Fact]
        public void TwoRevisionsInTemporaryFilesCanBeCompared()
        {
            using (var host = new FileCompareHost())
            {
                // Each ComparedFile gets a display name ("r1", "r2"), an extension and the
                // TempFile item type, and the document name is built from those display names
                // rather than from the file names.
                var control = host.Open(
                    new ComparedFile(host.Write("r1.txt", "one\n"), "r1", ".txt", Devart.Shell.Compare.ComparedItemType.TempFile, true),
                    new ComparedFile(host.Write("r2.txt", "two\n"), "r2", ".txt", Devart.Shell.Compare.ComparedItemType.TempFile, true));
                Assert.Equal("r1 - r2", control.DocumentName);
                // A pair of one-line files whose only lines differ gives a single Modified block
                // at 0-1.
                Assert.Contains("Modified@0-1", Changes(host.Unit(UnitIndex.First)));
            }
        }

        [Fact]
        public void AWarningAddedOnAWorkerThreadShowsThePanesIndicator()
        {
            // The current setting is saved and the cross-thread check is turned on, so any touch
            // of the indicator from the worker thread throws instead of passing silently. The
            // setting is restored before the asserts.
            bool check = Control.CheckForIllegalCrossThreadCalls;
            Control.CheckForIllegalCrossThreadCalls = true;
            using (var form = new Form())
            {
                var indicator = new WarningIndicator();
                form.Controls.Add(indicator);
                // The form is shown because a WinForms control reports Visible as false while its
                // parent is not shown, which would make the final assert meaningless.
                form.Show();
                var warnings = new WarningCollection();
                indicator.SetWarnings(warnings);
                // An exception on the worker thread would not fail the test by itself, so it is
                // stored here and checked on the test thread.
                System.Exception error = null;
                var worker = new System.Threading.Thread(() =>
                {
                    try { warnings.Add(new StructureWarning("w")); }
                    catch (System.Exception e) { error = e; }
                });
                worker.Start();
                // Messages keep being pumped while the worker runs, so any call the indicator
                // marshals to the UI thread can run. A plain Join would block such a call.
                while (worker.IsAlive)
                    Application.DoEvents();
                Control.CheckForIllegalCrossThreadCalls = check;
                Assert.Null(error);
                Assert.True(indicator.Visible);
            }
        }

        [Fact]
        public void BrowseActionLoadsAnotherFileIntoThePane()
        {
            using (var host = new FileCompareHost())
            {
                var control = host.Open(host.Write("a.txt", "one\n"), host.Write("b.txt", "one\ntwo\n"));
                string other = host.Write("c.txt", "one\ntwo\n");

                // Execute loads c.txt into the first pane. Because c.txt has the same text as
                // b.txt, the pane's path, the document name and the empty change list all follow
                // from the new file.
                Assert.True(control.ActionService.GetAction<BrowseAction>().Execute(host.Unit(UnitIndex.First), other, false));
                Assert.Equal(other, host.Unit(UnitIndex.First).ComparedFile.File);
                Assert.Equal("c.txt - b.txt", control.DocumentName);
                Assert.Empty(Changes(host.Unit(UnitIndex.First)));
            }
        }

        /// <summary>
        /// Exposes the protected CreateDropTarget, so the test can get a drop target for one pane's
        /// editor without a real drag operation.
        /// </summary>
        sealed class TestDragDropService : DragDropService
        {
            public IDropTarget Target(FileCompareControl control, ITextEditor editor)
            {
                return CreateDropTarget(control, editor, false);
            }
        }

        [Fact]
        public void DroppedFilesGoIntoThePanesFromTheOneUnderTheDrop()
        {
            using (var host = new FileCompareHost())
            {
                var control = host.Open(host.Write("a.txt", "a\n"), host.Write("b.txt", "b\n"));
                var files = new StringCollection { host.Write("c.txt", "c\n"), host.Write("d.txt", "d\n") };
                var data = new DataObject();
                data.SetFileDropList(files);
                // The drop target belongs to the second pane's editor, so the drop lands "under"
                // that pane.
                IDropTarget target = new TestDragDropService().Target(control, host.Unit(UnitIndex.Second).Editor);
                // The drop has no key state and coordinates of zero, and Copy is both the allowed
                // effect and the current effect.
                var drop = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);

                // Entering with a file drop list sets the effect to Copy, which accepts the drop.
                target.OnDragEnter(drop);
                Assert.Equal(DragDropEffects.Copy, drop.Effect);
                target.OnDragDrop(drop);
                // The first dropped file goes into the pane under the drop (the second pane), and
                // the next file goes into the first pane.
                Assert.Equal(files[0], host.Unit(UnitIndex.Second).ComparedFile.File);
                Assert.Equal(files[1], host.Unit(UnitIndex.First).ComparedFile.File);
            }
        }

        [Fact]
        public void MemoryCheckAcceptsASmallFile()
        {
            using (var host = new FileCompareHost())
            {
                host.Open(host.Write("a.txt", "a\n"), host.Write("b.txt", "b\n"));
                var memory = host.Services.Resolve<MemoryTrackService>();
                // CheckMemory is called between BeginTrackMemory and EndTrackMemory, and it
                // accepts a one-line file.
                memory.BeginTrackMemory();
                Assert.True(memory.CheckMemory(host.Unit(UnitIndex.First)));
                memory.EndTrackMemory();
            }
        }

        /// <summary>
        /// Replaces moniker generation with a fixed value and replaces opening a document with
        /// capturing the arguments. This shows that Execute has put the arguments in
        /// ComparedArgsMap under the moniker before InstantiateDiffDoc runs.
        /// </summary>
        sealed class TestCreateAction : CreateFileCompareAction
        {
            public string Moniker;
            public ComparedArgs Opened;
            protected override string GenerateMoniker() { return "compare-test-1"; }
            protected override void InstantiateDiffDoc(string docMoniker, ComparedArgs args)
            {
                Moniker = docMoniker;
                Opened = ComparedArgsMap.Instance[docMoniker];
                // Removing the entry stops the shared singleton map from keeping this test's
                // arguments. The second Execute below gets the same fixed moniker.
                ComparedArgsMap.Instance.Remove(docMoniker);
            }
        }

        [Fact]
        public void CreateFileCompareActionHandsTheArgumentsToTheDocumentByMoniker()
        {
            // Both sides name the same path, and the layout is right to left. The two leading
            // arguments are null.
            var args = new ComparedArgs(null, null, Devart.Shell.Compare.ComparisonLayout.RightToLeft,
                new ComparedFile("/tmp/x.cs"), new ComparedFile("/tmp/x.cs"));
            var action = new TestCreateAction();

            Assert.True(action.Execute(args));
            Assert.Equal("compare-test-1", action.Moniker);
            Assert.Same(args, action.Opened);
            // the same file twice is compared with an empty pane
            Assert.Equal(string.Empty, args.GetComparedFile(UnitIndex.Middle).File);

            // with no arguments a new comparison of two blank files opens
            Assert.True(action.Execute());
            Assert.Equal(string.Empty, action.Opened.GetComparedFile(UnitIndex.Left).File);
        }

        [Fact]
        public void OptionsPageWritesTheOptionsAndKeepsTrialFeaturesOff()
        {
            using (new FileCompareHost())
            using (var page = new FilePageControl())
            {
                var options = new FileCompareOptions();
                options.EnableStructureComparison = true;
                // SetOptions loads the option values into the page's check boxes. The boxes are
                // then found by control name, searching child controls recursively.
                page.SetOptions(options);
                var ignoreCase = (CheckBox)page.Controls.Find("cbIgnoreCase", true)[0];
                var structure = (CheckBox)page.Controls.Find("cbEnableStructureComparison", true)[0];

                ignoreCase.Checked = true;
                // GetOptions writes the check box states back into the options object.
                page.GetOptions(options);

                Assert.True(options.IgnoreCase);
                // the stand-in licence is unlicensed: the premium option shows off
                Assert.False(structure.Checked);
            }
        }

        [Fact]
        public void DifferenceExplorerShowsTheItemsAndItsSortActionRebuilds()
        {
            using (var host = new FileCompareHost())
            using (var navigator = new StructureNavigator(host.Services))
            {
                var control = (StructureNavigationControl)navigator.Control;
                // The root item itself is not shown: its single child "Shape" becomes the first
                // node, and "Area" becomes that node's child.
                var root = new NavigateItem();
                var type = new NavigateItem { Text = "Shape", State = ComparisonState.Changed };
                type.Children.Add(new NavigateItem { Text = "Area", State = ComparisonState.Added });
                root.Children.Add(type);
                control.UpdateTree(root, false);
                var tree = control.Controls.OfType<SNTreeListView>().Single();
                Assert.True(tree.Visible);
                Assert.Equal("Shape", tree.Nodes[0].Text);
                Assert.Equal("Area", tree.Nodes[0].Nodes[0].Text);

                // OptionsChanged is static, so the handler is removed before the asserts to keep
                // it from outliving the test.
                int changes = 0;
                System.EventHandler changed = delegate { changes++; };
                DifferenceExplorerOptionsService.OptionsChanged += changed;
                var sort = new SNSortByTypeAndAlphabeticalAction(host.Services);
                bool latched = sort.Latched;
                // Each Execute raises OptionsChanged once and flips the latch. After two runs
                // there are two events and the latch is back where it started.
                sort.Execute();
                sort.Execute();
                DifferenceExplorerOptionsService.OptionsChanged -= changed;
                Assert.Equal(2, changes);
                Assert.Equal(latched, sort.Latched);
            }
        }
    }
}
