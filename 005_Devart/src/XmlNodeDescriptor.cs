/*
 * Builds a one-line display label for an XML node from its trimmed text and scores two descriptors
 * as a match only when both names and labels are equal.
 */
using System;
using System.Xml;
using Devart.FileCompare;

internal sealed class XmlNodeDescriptor : ElementDescriptionBase
{
    public XmlNodeDescriptor(XmlNodeType type, string text)
        : base(type.ToString())
    {
        System.Text.StringBuilder displayStr = new System.Text.StringBuilder(112);
        if (type == XmlNodeType.Comment)
            displayStr.Append("<!-- ");

        text = text.Trim();

        // A 250-character text keeps its first 100 characters followed by "...", so the label
        // stays short.
        if (text.Length > 100)
        {
            displayStr.Append(text.Substring(0, 100));
            displayStr.Append("...");
        }
        else
            displayStr.Append(text);

        // Line breaks are flattened after truncation so the label stays on one line.
        displayStr.Replace('\r', ' ');
        displayStr.Replace('\n', ' ');

        if (type == XmlNodeType.Comment)
            displayStr.Append(" -->");

        //set the display text
        DisplayName = displayStr.ToString();
    }

    public override ElementType Type
    {
        get
        {
            return ElementType.Other;
        }
    }

    /// <summary>
    /// Returns only 100 or 0; there is no partial score.
    /// </summary>
    public override int GetRelevance(ElementDescriptionBase element)
    {
        if (Name != element.Name)
            return 0;
        if (DisplayName == element.DisplayName)
            return 100;

        return 0;
    }
}
