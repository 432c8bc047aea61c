/*
 * Highlights difference ranges in one editor buffer with DiffTag markers. The constructor
 * registers the tagger with DiffTagManager under its text view, and the finalizer unregisters it.
 * SetTags replaces all existing tags with tracking spans built from (column, line) ranges, all
 * inside one Update batch so listeners see a single change.
 */
using Microsoft.VisualStudio.Text.Tagging;
using Devart.CodeCompare.Vs;
using Devart.Shell;
using System;

namespace Devart.CodeCompare.Ipc.Vs
{
    internal sealed class DiffTagger : SimpleTagger<DiffTag>, IDiffTagger
    {
        private readonly Microsoft.VisualStudio.Text.Editor.ITextView vTextView;

        private readonly Microsoft.VisualStudio.Text.ITextBuffer vTextBuffer;

        /// <summary>
        /// Static cache for the DecideForClear delegate, created on the first SetTags call and then
        /// shared by every DiffTagger instance.
        /// </summary>
        private static Predicate<TrackingTagSpan<DiffTag>> pTagFilter;

        public DiffTagger(Microsoft.VisualStudio.Text.Editor.ITextView tvTextView, Microsoft.VisualStudio.Text.ITextBuffer tbTextBuffer)
            : base(tbTextBuffer)
        {
            vTextView = tvTextView;
            vTextBuffer = tbTextBuffer;
            DiffTagManager.RegisterDiffTagger(tvTextView, this);
        }

        /// <summary>
        /// The view is unregistered only when the garbage collector finalizes the tagger; this
        /// class has no other unregister path.
        /// </summary>
        ~DiffTagger()
        {
            DiffTagManager.UnregisterDiffTagger(vTextView);
        }

        /// <summary>
        /// Each element must be a TextSpan whose Y is a line number and X a character offset within
        /// that line; any other element type makes the foreach cast throw. Returns with no change
        /// when the buffer has no current snapshot.
        /// </summary>
        public void SetTags(System.Collections.IEnumerable vRanges)
        {
            var vSnapshot = vTextBuffer.CurrentSnapshot;
            if (vSnapshot == null)
            {
                return;
            }

            using (Update())
            {
                if (pTagFilter == null)
                {
                    pTagFilter = DecideForClear;
                }
                // DecideForClear accepts every span, so this clears all previous tags and the new
                // ranges replace them instead of adding to them.
                RemoveTagSpans(pTagFilter);

                Microsoft.VisualStudio.Text.ITextSnapshotLine tLine = null;
                int iLine;
                // -1 matches no line, so the first range always looks its line up. The looked-up
                // line is reused while consecutive start and end points stay on the same line.
                int iPreviousLine = -1;
                int iLineCount = vSnapshot.LineCount;
                // Last valid character position, used to clamp the start. The end may reach one
                // past it, which is the snapshot length.
                int iSnapshotLength = vSnapshot.Length - 1;
                foreach (TextSpan pRange in vRanges)
                {
				    iLine = pRange.Start.Y;
                    if (iLine != iPreviousLine)
                    {
                        iPreviousLine = iLine;
                        // A line number at or past LineCount leaves tLine null, and the range is
                        // skipped.
                        if (iLine < iLineCount)
                        {
                            tLine = vSnapshot.GetLineFromLineNumber(iLine);
                        }
                        else
                        {
                            tLine = null;
                        }
                    }
                    if (tLine != null)
                    {
                        // Example: a line starting at position 100 with Start.X 4 in a
                        // 300-character snapshot gives min(104, 299) = 104, and max(0, 104) = 104.
                        int nStart = Math.Max(0, Math.Min(tLine.Start.Position + pRange.Start.X, iSnapshotLength));
                        iLine = pRange.End.Y;
                        if (iLine != iPreviousLine)
                        {
                            iPreviousLine = iLine;
                            if (iLine < iLineCount)
                            {
                                tLine = vSnapshot.GetLineFromLineNumber(iLine);
                            }
                            else
                            {
                                tLine = null;
                            }
                        }
                        if (tLine != null)
                        {
                            int nEnd = Math.Min(tLine.Start.Position + pRange.End.X, iSnapshotLength + 1);
                            // EdgeInclusive lets the span grow when text is typed at either edge,
                            // so edits touching a difference stay highlighted.
                            CreateTagSpan(vTextBuffer.CurrentSnapshot.CreateTrackingSpan(nStart, nEnd - nStart, Microsoft.VisualStudio.Text.SpanTrackingMode.EdgeInclusive), new DiffTag());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for every span, so RemoveTagSpans clears the whole tagger.
        /// </summary>
        private static bool DecideForClear(TrackingTagSpan<DiffTag> vTagSpan)
        {
            return true;
        }
    }
}
