/*
 * Contract by which a view's diff tagger receives the spans to mark.
 */
namespace Devart.CodeCompare.Vs
{
    using System.Collections;

    public interface IDiffTagger
    {
        void SetTags(IEnumerable spans);
    }
}
