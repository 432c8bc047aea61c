/*
 * Supplies text views of text content with a DiffTagger that produces text-marker tags, creating
 * one only for the view's own top-level buffer.
 */
using System.ComponentModel.Composition;

using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Microsoft.VisualStudio.Utilities;

namespace Devart.CodeCompare.Ipc.Vs
{
  [Export(typeof(IViewTaggerProvider))]
  [ContentType("text")]
  [TagType(typeof(TextMarkerTag))]
  public class DiffTaggerProvider : IViewTaggerProvider
  {
    #region IViewTaggerProvider Members

    public ITagger<T> CreateTagger<T>(ITextView textView, ITextBuffer buffer) where T : ITag
    {
      // Any other buffer the view asks about gets no tagger.
      if (textView.TextBuffer != buffer)
        return null;

      // The as cast gives null when DiffTagger is not an ITagger of the requested T.
      return new DiffTagger(textView, buffer) as ITagger<T>;
    }

    #endregion
  }
}
