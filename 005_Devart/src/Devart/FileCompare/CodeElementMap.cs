/*
 * Links mapped code elements in both directions: the given source-to-target dictionary is kept as
 * is, and a reverse dictionary is built from it once.
 */
using System.Collections.Generic;

namespace Devart.FileCompare
{
  public class CodeElementMap
  {
    private readonly Dictionary<CodeElement, CodeElement> _sourceToTargetLinks;
    private readonly Dictionary<CodeElement, CodeElement> _targetToSourceLinks;

    public CodeElementMap(Dictionary<CodeElement, CodeElement> sourceToTargetLinks)
    {
      _sourceToTargetLinks = sourceToTargetLinks;

      _targetToSourceLinks = new Dictionary<CodeElement, CodeElement>(sourceToTargetLinks.Count);
      foreach (var linkInfo in sourceToTargetLinks)
      {
        // Two sources mapped to one target make Add throw, so targets must be unique.
        _targetToSourceLinks.Add(linkInfo.Value, linkInfo.Key);
      }
    }

    public int MappedElementCount
    {
      get
      {
        return _sourceToTargetLinks.Count;
      }
    }

    public CodeElement GetMappedElement(CodeElement codeElement, bool getTarget)
    {
      CodeElement mappedElement;
      if (getTarget)
      {
        _sourceToTargetLinks.TryGetValue(codeElement, out mappedElement);
      }
      else
      {
        _targetToSourceLinks.TryGetValue(codeElement, out mappedElement);
      }

      // Returns null when the element has no mapping in the requested direction.
      return mappedElement;
    }
  }
}
