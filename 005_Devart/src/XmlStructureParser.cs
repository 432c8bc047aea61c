/*
 * Builds the structure tree of an XML document with a forward-only XmlTextReader. Each node
 * becomes a CodeElement whose scope starts on its own line, and elements collect their attributes
 * and text. An element's end line is stretched when a later node at the same depth is reached.
 * Sibling elements that share a name are all hidden, and malformed XML leaves a warning and an
 * empty tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Devart.FileCompare;
using Devart.Shell.TextCompare;

// класс, выделяющий структуру файлов. используется в сравнениях XML
internal sealed class XmlStructureParser : CodeStructureParser
{
  /// <summary>
  /// Passes the source text, compare control and unit straight to the base parser; this type adds
  /// only the XML tree walk.
  /// </summary>
  public XmlStructureParser(string actualCode, FileCompareControl compareControl, FileCompareUnit unit)
    : base(actualCode, compareControl, unit)
  {
  }

  protected override void OnCodeTreeCreated(CodeElement compareRoot)
  {
    StringReader stringReader;
    XmlTextReader xmlReader;

    try
    {
      stringReader = new StringReader(GetSourceText());
      try
      {
        xmlReader = new XmlTextReader(stringReader);

        try
        {
          // Moves onto the first node so that the walk starts at its depth.
          xmlReader.Read();
          ReadElement(xmlReader, compareRoot);
        }
        finally
        {
          xmlReader.Dispose();
        }
      }
      finally
      {
        stringReader.Dispose();
      }

      ClearWarnings();
    }
    catch (XmlException)
    {
      AddWarning(Resources.Strings.NotWellFormedXmlStructureWarningText);

      // Discards the partly built tree; an InvalidDataException from the walk is not caught here.
      compareRoot.Children.Clear();
    }
  }

  private void ReadElement(XmlTextReader reader, CodeElement currentCompareElement)
  {
    // Maps element names seen among this level's siblings to the first description with that name.
    var xmlLexemToCodeElement = new Dictionary<string, ExtendedDescription>();
    CodeElement lastXmlRootElement = null;
    int depthLevel = reader.Depth; // глубина вложенности атрибута/элемента/текста

    while (!reader.EOF)
    {
      if (depthLevel == reader.Depth)
      {
        // Before a node on this level is handled, the previous element's scope is stretched to
        // this node's line.
        CheckScopeElementEnd(reader, lastXmlRootElement);

        switch (reader.NodeType)
        {
          case XmlNodeType.Element:
          {
            lastXmlRootElement = CreateAndAddCodeElement(reader, currentCompareElement);
            ExtendedDescription lastElementDescription = (ExtendedDescription) lastXmlRootElement.Description;
            ExtendedDescription sameNameDescription;
            if (xmlLexemToCodeElement.TryGetValue(lastElementDescription.Name, out sameNameDescription))
            {
              // Once a name repeats among siblings, both the stored first element and the new one
              // are hidden, so every element sharing the name ends up hidden.
              sameNameDescription.SetVisible(false);
              lastElementDescription.SetVisible(false);
            }
            else
            {
              xmlLexemToCodeElement.Add(lastElementDescription.Name, lastElementDescription);
            }

            var currentElementDescription = currentCompareElement.Description as ExtendedDescription;
            if (currentElementDescription != null)
            {
              currentElementDescription.AddChild(lastElementDescription);
            }

            int lastLineNumber = lastXmlRootElement.Scope.StartLine;
            if (reader.MoveToFirstAttribute())
            {
              do
              {
                lastElementDescription.AddAttribute(reader.Name, reader.Value);
                if (reader.LineNumber - 1 > lastLineNumber)
                {
                  CreateAndAddCodeElement(reader, lastXmlRootElement);
                  lastLineNumber = reader.LineNumber - 1;
                }
              }
              while (reader.MoveToNextAttribute());
            }

            break;
          }

          case XmlNodeType.Whitespace:
          case XmlNodeType.SignificantWhitespace:
          case XmlNodeType.EndElement:
          {
            // Clearing the last element means nodes after whitespace or an end tag no longer
            // stretch it.
            lastXmlRootElement = null;
            break;
          }

          default:
            // Text, comments, CDATA, declarations and other node kinds become leaf elements
            // described by node type and value.
            lastXmlRootElement = CreateAndAddCodeElement(reader, currentCompareElement);
            break;
        }
      }
      else
      {
        if (depthLevel < reader.Depth)
        {
          // A deeper node must belong to an element created at this level.
          if (lastXmlRootElement == null)
          {
            throw new InvalidDataException("There is attribute or elemet, that wasn't handle as new code element.");
          }

          if (reader.NodeType == XmlNodeType.Text)
          {
            ((ExtendedDescription) lastXmlRootElement.Description).SetCategory(reader.Value);
            reader.Read();

            // если сразу после текста идет конец элемента
            if (reader.NodeType == XmlNodeType.EndElement)
            {
              CheckScopeElementEnd(reader, lastXmlRootElement); // проверка на то, что у закрывающего тега такая же глубина вложенности как и у открывающего и выстановка конечной линии открывающего тега
              lastXmlRootElement = null;
            }
            else
            {
              ReadElement(reader, lastXmlRootElement);
            }
          }
          else
            // добавляем атрибут или элемент ниже текущего для того, чтобы не закрыть неправильно элемент
          {
            // The nested call returns on the first node shallower than its own level, and the Read
            // below moves past that node, so the element's end line is set by the next node
            // checked at this level.
            ReadElement(reader, lastXmlRootElement);
          }
        }
        else // глубина вложенности меньше, чем текущий - закончился текущий элемент - выход из функции
        {
          return;
        }
      }

      reader.Read();
    }

    // At the end of input, the last element on this level is stretched to the final line read.
    CheckScopeElementEnd(reader, lastXmlRootElement);
  }

  private static CodeElement CreateAndAddCodeElement(XmlTextReader reader, CodeElement currentCompareElement)
  {
    var scope = new BlockScope(reader.LineNumber - 1, reader.LineNumber);
    ElementDescriptionBase description;
    if (reader.NodeType == XmlNodeType.Element)
    {
      description = new ExtendedDescription(reader.Name);
    }
    else if (reader.NodeType == XmlNodeType.Attribute)
    {
      description = new AttributeDescription(reader.Name, reader.Value);
    }
    else
    {
      description = new XmlNodeDescriptor(reader.NodeType, reader.Value);
    }

    var newCodeElement = new CodeElement(currentCompareElement, description, scope);

    currentCompareElement.Children.Add(newCodeElement);

    return newCodeElement;
  }

  private static void CheckScopeElementEnd(XmlTextReader reader, CodeElement lastXmlRootElement)
  {
    if (lastXmlRootElement != null)
    {
      BlockScope scope = lastXmlRootElement.Scope;
      // The end is exclusive, so setting it to the one-based line number includes the zero-based
      // line the reader is on.
      scope.EndLine = reader.LineNumber;
      lastXmlRootElement.Scope = scope;
    }
  }
}
