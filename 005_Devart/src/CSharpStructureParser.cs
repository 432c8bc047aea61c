using System.IO;

using Devart.FileCompare;
using Devart.Shell.TextCompare;

using ICSharpCode.NRefactory;
using ICSharpCode.NRefactory.Ast;


/// <summary>
/// Class for parsing .NET text files. Uses NRefactory parser.
/// </summary>
internal sealed class CSharpStructureParser : CodeStructureParser
{
	#region Fields

	/// <summary>
	/// Description factory for C#
	/// </summary>
	private static readonly SDElementDescriptionFactory s_csFactory =
		new SDElementDescriptionFactory(CodeParserEnum.CSharp);

	/// <summary>
	/// Description factory for VB.NET
	/// </summary>
	private static readonly SDElementDescriptionFactory s_vbFactory =
		new SDElementDescriptionFactory(CodeParserEnum.VisualBasic);

	/// <summary>
	/// Description factory
	/// </summary>
	private readonly SDElementDescriptionFactory m_factory;

	#endregion

	#region Construction/Destruction

	public CSharpStructureParser(string actualCode, FileCompareControl fileCompareControl, FileCompareUnit owner)
		: base(actualCode, fileCompareControl, owner)
	{
		// Any parser type other than C# gets the VB.NET factory.
		m_factory = (GetParserType() == CodeParserEnum.CSharp ? s_csFactory : s_vbFactory);
	}
	#endregion

	#region Help Methods

	/// <summary>
	/// Creates a composite element
	/// </summary>
	private CodeElement CreateComposite(CodeElement parent, INode node, string[] lines)
	{
		ElementDescriptionBase description;
		BlockScope nodeBlockScope;
		bool isContainer;

		description = m_factory.CreateElementDescription(node, lines, out nodeBlockScope, out isContainer);

		if (description == null) //description will be null when the node is not displayed by the structure navigator
		{
			return null;
		}
		// Scopes that start at or before line 0 are moved to start at 0; an end of 0 becomes 1 so
		// the scope is not empty.
		if (nodeBlockScope.StartLine <= 0)
		{
			nodeBlockScope = new BlockScope(0, nodeBlockScope.EndLine != 0 ? nodeBlockScope.EndLine : 1);
		}

		var element = new CodeElement(parent, description, nodeBlockScope);

		if (isContainer)
		{
			foreach (INode childNode in node.Children)
			{
				// A field declaration can declare several fields; each one becomes its own
				// element.
				if (childNode is FieldDeclaration)
				{
					foreach (INode field in ((FieldDeclaration) childNode).Fields)
					{
						CodeElement child = CreateComposite(element, field, lines);
						if (child != null)
						{
							element.Children.Add(child);
						}
					}
				}
				else if (childNode is UsingDeclaration)
				{
					foreach (INode usingNode in ((UsingDeclaration) childNode).Usings)
					{
						CodeElement usingElement = CreateComposite(element, usingNode, lines);
						if (usingElement != null)
						{
							element.Children.Add(usingElement);
						}
					}
				}
				else
				{
					CodeElement child = CreateComposite(element, childNode, lines);
					if (child != null)
					{
						element.Children.Add(child);
					}
				}
			}
		}

		return element;
	}
	#endregion Help Methods

	#region CodeStructureParser Members

	/// <summary>
	/// Responsible for populating <paramref name="rootElem"/> with nodes parsed from the source text
	/// </summary>
	/// <param name="rootElem">The <see cref="Devart.FileCompare.CodeElement"/> which holds parsed code elements.</param>
	protected override void OnCodeTreeCreated(CodeElement rootElem)
	{
		// Only C# and VB.NET are parsed here; other types leave rootElem without children.
		SupportedLanguage language;
		switch (GetParserType())
		{
			case CodeParserEnum.CSharp:
				language = SupportedLanguage.CSharp;
				break;

			case CodeParserEnum.VisualBasic:
				language = SupportedLanguage.VBNet;
				break;

			default:
				return;
		}

		using (StringReader strReader = new StringReader(GetSourceText()))
		{
			var parser = ParserFactory.CreateParser(language, strReader);
			// Method bodies are skipped because only declarations appear in the structure tree.
			parser.ParseMethodBodies = false;

			// Parse
			parser.Parse();

			// Generate Warning if the source file contains syntax or other error
			if (parser.Errors.Count != 0)
			{
				// Parse errors do not stop the tree from being built; whatever structure was
				// recovered is still used.
				AddWarning(Resources.Strings.SyntaxErrorsStructureWarningText);
			}
			else
			{
				ClearWarnings();
			}

			foreach (INode node in parser.CompilationUnit.Children)
			{
				if (node is UsingDeclaration)
				{ //for VB import are in UsingDeclaration
					foreach (INode childNode in ((UsingDeclaration)node).Usings)
					{
						CodeElement element = CreateComposite(rootElem, childNode, GetLines());
						if (element != null)
						{
							rootElem.Children.Add(element);
						}
					}
				}
				else
				{
					CodeElement element = CreateComposite(rootElem, node, GetLines());
					if (element != null)
					{
						rootElem.Children.Add(element);
					}
				}
			}
		}
	}

	#endregion CodeStructureParser Members
}
