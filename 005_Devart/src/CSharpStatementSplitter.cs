/*
 * Rewrites C# source line by line into the writer, scanning characters for quotes, block comments
 * and braces so that each brace pair and each parenthesised statement gets a block scope. Quote
 * state resets on every line, but block-comment state carries over to later lines. A line holding
 * a standalone ^^ marker gets a statement terminator and is listed in forEachItemIndexes. Carets
 * outside string literals are dropped from the output. Braces still open at the end are closed on
 * the last line.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

using Devart.Shell.TextCompare;

internal sealed class CSharpStatementSplitter : TempFileCompareBase
{
  protected override string BeautifierName
  {
    get { return "C# Beautifier"; }
  }

  protected override void Beautify(TextWriter writer, string[] sourceLines, List<BlockScope> blockScopes, List<int> forEachItemIndexes)
  {
    // A ^^ marker counts only when it starts the line or follows whitespace and the character this
    // many positions after it is whitespace; the scan then jumps ahead by the same amount.
    const int changeMaxLength = 8;
    var lineBuilder = new StringBuilder();
    var openedScopes = new List<int>();
    var prevQuotes = new List<char>();
    var inComment = false;
    var markerPositions = new List<int>();
    char c;
    char prevChar;
    int lastCloseParenPos;

    for (int i = 0; i < sourceLines.Length; ++i)
    {
      prevQuotes.Clear();
      lineBuilder.Length = 0;
      prevChar = '\0';
      lastCloseParenPos = -1;
      string line = sourceLines[i];
      markerPositions.Clear();

      int ind = 0;
      while (true)
      {
        ind = line.IndexOf("^^", ind);

        if (ind < 0)
          break;

        if (ind == 0 || (ind > 0 && char.IsWhiteSpace(line[ind - 1])))
        {
          if (line.Length > ind + changeMaxLength && char.IsWhiteSpace(line[ind + changeMaxLength]))
          {
            markerPositions.Add(ind);
          }
        }

        ind += changeMaxLength;
        if (ind > line.Length)
          break;
      }

      for (int charIndex = 0; charIndex < line.Length; charIndex++)
      {
        c = line[charIndex];
        if (prevQuotes.Count > 0)
        {
          // Only the earliest pending marker is checked, and it is dropped when it falls inside a
          // literal, so it cannot trigger the terminator insertion below.
          RemoveMarkerAt(markerPositions, charIndex);

          if (prevQuotes[prevQuotes.Count - 1] == c && prevChar != '\\')
          {
            prevQuotes.RemoveAt(prevQuotes.Count - 1);
          }
        }
        else if (inComment)
        {
          RemoveMarkerAt(markerPositions, charIndex);

          if (c == '/' && prevChar == '*')
          {
            inComment = false;
          }

          // Inside a block comment, carets are dropped and every other character is copied without
          // touching brace or parenthesis state.
          if (c != '^')
            lineBuilder.Append(c);
          prevChar = c;
          continue;
        }
        else if (IsQuote(c))
        {
          lastCloseParenPos = -1;
          prevQuotes.Add(c);
        }
        else
        {
          if (c == '*' && prevChar == '/')
          {
            // The opening slash was already copied with the previous character, so only the
            // asterisk is appended here.
            lineBuilder.Append(c);
            inComment = true;
            prevChar = '\0';
            continue;
          }
          else if (c == '/' && prevChar == '/')
          {
            // Everything from the second slash of a line comment onward is left out of the output.
            break;
          }
          else if (lastCloseParenPos >= 0)
          {
            // A semicolon after a closing parenthesis, with only whitespace, '=', '0' or '/'
            // between them, cuts the line just after the parenthesis, appends the resolved text
            // and records a one-line scope; for example, 'Foo();' keeps 'Foo()'.
            if (c == ';')
            {
              lineBuilder.Length = lastCloseParenPos + 1;
              lineBuilder.Append(StringResolver.ResolveString(-2083858211));
              AddOpenedScopes(blockScopes, i, i);
              
              lastCloseParenPos = -1;
              prevChar = '\0';
              continue;
            }
            else if (!char.IsWhiteSpace(c) && c != '=' && c != '0' && c != '/')
            {
              lastCloseParenPos = -1;
            }
          }
        }

        if (prevQuotes.Count > 0)
        {
          lineBuilder.Append(c);
        }
        else
        {
          if (c == ')')
          {
            // Stores the index the ')' is about to occupy, so truncating to this value plus one
            // keeps the parenthesis.
            lastCloseParenPos = lineBuilder.Length;
          }
          else if (c == '{')
          {
            openedScopes.Add(i);
          }
          else if (c == '}' && openedScopes.Count > 0)
          {
            // A closing brace with no open brace is ignored; otherwise the innermost open line and
            // this line form the scope.
            AddOpenedScopes(blockScopes, openedScopes[openedScopes.Count - 1], i);
            openedScopes.RemoveAt(openedScopes.Count - 1);
          }

          if (c != '^')
          {
            if (markerPositions.Count > 0)
            {
              if (c == ';')
              {
                markerPositions.Clear();
                forEachItemIndexes.Add(i);
              }
              else if (c == '{')
              {
                // A brace on a marked line gets a semicolon inserted before it, which ends the
                // marked statement there.
                lineBuilder.Append(';');
                forEachItemIndexes.Add(i);
                markerPositions.Clear();
              }
            }

            lineBuilder.Append(c);
          }
        }

        prevChar = c;
      }

      if (markerPositions.Count > 0)
      {
        lineBuilder.Append(';');
        forEachItemIndexes.Add(i);
      }

      writer.WriteLine(lineBuilder.ToString());
    }

    writer.Flush();

    foreach (int openedScope in openedScopes)
    {
      AddOpenedScopes(blockScopes, openedScope, sourceLines.Length - 1);
    }
  }

  private bool IsQuote(char c)
  {
    return c == '"' || c == '\'';
  }

  private void AddOpenedScopes(List<BlockScope> blockScopes, int startLineIndex, int endLineIndex)
  {
    blockScopes.Add(new BlockScope(startLineIndex, endLineIndex + 1));
  }

  private void RemoveMarkerAt(List<int> markerPositions, int charIndex)
  {
    if (markerPositions.Count > 0 && markerPositions[0] == charIndex)
    {
      markerPositions.RemoveAt(0);
    }
  }
}
