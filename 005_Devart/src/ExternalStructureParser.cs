using System;
using System.Collections.Generic;
using System.IO;

using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;


/// <summary>
/// Class for parsing with custom parsers
/// </summary>
internal sealed class ExternalStructureParser : CodeStructureParser
{
	#region Fields

	/// <summary>
	/// Description factory
	/// </summary>
	private readonly ElementDescriptionFactory m_factory;
	
	#endregion Fields

	#region Construction/Destruction

	public ExternalStructureParser(string actualCode, FileCompareControl fileCompareControl, FileCompareUnit owner) : base(actualCode, fileCompareControl, owner)
	{
		m_factory = new ElementDescriptionFactory();
	}
	#endregion Construction/Destruction

	#region Help Methods

	/// <summary>
	/// Finds the parent element and the scope of an element that starts at the specified line.
	/// </summary>
	/// <param name="parent">the parent element</param>
	/// <param name="scopeList">Scopes list of the file we parse</param>
	/// <param name="elementType">Kind of the element</param>
	/// <param name="id">Line where the element starts</param>
	private void GetScopeParent(
		CodeElement parent, 
		List<BlockScope> scopeList, 
		ElementType elementType,
		int id, 
		out CodeElement scopeParent, 
		out BlockScope elementScope,
		out int bodyStartLine)
	{
		scopeParent = null;
		// When no scope matches, the element has a one-line scope and its body start equals its
		// own line.
		bodyStartLine = id;

		int endLine = id + 1;
		elementScope = new BlockScope(id, id + 1);

		if (CheckElementTypeAvailability(elementType))
		{
			for (int s_ind = 0; s_ind < scopeList.Count; s_ind++)
			{
				// scopeList must be in start order; the first scope at or after the line is
				// claimed and removed, so two elements never share a scope.
				if (scopeList[s_ind].StartLine >= id)
				{
					// The body starts on the line after the scope start, limited to one line
					// before its end. Example: scope 10..20 gives 11; scope 10..11 gives 10.
					bodyStartLine = Math.Min(scopeList[s_ind].StartLine + 1, scopeList[s_ind].EndLine - 1);
					endLine = scopeList[s_ind].EndLine;
					scopeList.RemoveAt(s_ind);
					break;
				}
			}
		}

		elementScope = new BlockScope(id, endLine);

		// Climbs from the last added element to the nearest ancestor that encloses the scope; only
		// container kinds may have exactly the same scope.
		for (CodeElement child = parent; child != null; child = child.Parent)
		{
			if (
				(child.Scope.EndLine >= elementScope.EndLine && child.Scope.StartLine <= elementScope.StartLine) &&
				(CheckInvalidParent(child.Description.Type) || child.Scope.CompareTo(elementScope) != 0))
			{
				scopeParent = child;
				break;
			}
		}
	}

	/// <summary>
	/// Checks whether the kind of the element is suitable
	/// </summary>
	/// <param name="strKind"></param>
	/// <returns></returns>
	private bool CheckElementTypeAvailability(ElementType strKind)
	{
		switch (strKind)
		{
			case ElementType.Namespace:
			case ElementType.Enum:
			case ElementType.Interface:
			case ElementType.Class:
			case ElementType.Struct:
			case ElementType.Module:
			case ElementType.Method:
			case ElementType.Property:
				return true;
		}
		return false;
	}

	/// <summary>
	/// Checks whether the kind of parent may share its scope with a child
	/// </summary>
	/// <param name="strKind"></param>
	/// <returns></returns>
	private bool CheckInvalidParent(ElementType strKind)
	{
		switch (strKind)
		{
			case ElementType.Root:
			case ElementType.Namespace:
			case ElementType.Interface:
			case ElementType.Class:
			case ElementType.Struct:
			case ElementType.Module:
				return true;
		}
		return false;
	}
	#endregion Help Methods

	#region CodeStructureParser Members

	/// <summary>
	/// Responsible for populating <paramref name="rootElem"/> with nodes produced by the external parser
	/// </summary>
	/// <param name="rootElem">The <see cref="CodeElement"/> which holds parsed code elements.</param>
	protected override void OnCodeTreeCreated(CodeElement rootElem)
	{
		List<BlockScope> scopeList = new List<BlockScope>();
		List<int> listInvalidLines = new List<int>();
		
		string outputPath = null;

		TempFileCompareBase core = ParserFactory2.Create(GetParserType());
  
		try
		{
			// getting array of scopes and array of invalid lines
			core.RunExternalCompare(GetLines(), scopeList, listInvalidLines, out outputPath);

			// Warnings are cleared only when the external run does not throw.
			ClearWarnings();
		}
		catch
		{
			AddWarning(Resources.Strings.SyntaxErrorsStructureWarningText);
		}
  
		// Without an output file, no elements are added beyond rootElem.
		if (string.IsNullOrEmpty(outputPath) || !File.Exists(outputPath))
		{
			return;
		}

		CodeElement curElement = rootElem;

		try
		{
			using (StreamReader outFileReader = new StreamReader(outputPath))
			{
				while (!outFileReader.EndOfStream)
				{
					string strFromFile = outFileReader.ReadLine();
					ElementInfoParser info = new ElementInfoParser(strFromFile);
		
					// A "b" entry on a line reported as invalid is turned into "r", at most once
					// for each listed line.
					if (listInvalidLines.Contains(info.GetLineNumber()) && info.GetKind() == "b")
					{
						listInvalidLines.Remove(info.GetLineNumber());
						info.SetKind("r");
					}

					ElementDescriptionBase elemDescr = m_factory.Create(info);
					if (elemDescr != null)
					{
						elemDescr.DisplayName = info.GetParentName();
						
						CodeElement scopeParent;
						BlockScope elementScope;
						int bodyStartLine;
						GetScopeParent(curElement, scopeList, elemDescr.Type, info.GetLineNumber(), out scopeParent, out elementScope, out bodyStartLine);
					
						// An entry that has no enclosing parent is dropped.
						if (scopeParent != null)
						{
							IBodyContainer elementDesr;
							
							elementDesr = elemDescr as IBodyContainer;
							if (elementDesr != null)
							{
								elementDesr.BodyStartLine = bodyStartLine;
							}

							elementDesr = scopeParent.Description as IBodyContainer;
							// A parent's body start is moved up to the first child's line, so the
							// header never reaches past the child.
							if (elementDesr != null && scopeParent.Children.Count == 0)
							{
								if(elementDesr.BodyStartLine > elementScope.StartLine)
								{
									elementDesr.BodyStartLine = elementScope.StartLine;
								}
							}

							var composite = new CodeElement(scopeParent, elemDescr, elementScope);
							scopeParent.Children.Add(composite);
							// The next entry's parent search starts from this element, so output
							// entries must come in document order.
							curElement = composite;
						}
					}
				}
			}
		}
		finally
		{
			try
			{
				// The temp output is always deleted, even when reading fails.
				File.Delete(outputPath);
			}
			catch
			{
				// ignore failure to delete the temp file
			}
		}
	}
	#endregion CodeStructureParser Members
}
