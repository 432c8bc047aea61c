using System.Collections.Generic;

using Devart.FileCompare;
using Devart.Shell.TextCompare;

using ICSharpCode.NRefactory;
using ICSharpCode.NRefactory.Ast;

/// <summary>
/// Makes the descriptions of C# and VB.NET declarations parsed by NRefactory, with their line
/// scopes. A null description means the node is not shown in the structure.
/// </summary>
internal sealed class SDElementDescriptionFactory
{
	private readonly CodeParserEnum m_language;

	public SDElementDescriptionFactory(CodeParserEnum language)
	{
		m_language = language;
	}

	/// <summary>
	/// Describes <paramref name="node"/>. The scope runs from its first line (with the doc comment
	/// lines right above it) to its last, end exclusive, counted from 0; containers are the nodes
	/// whose children are described too.
	/// </summary>
	public ElementDescriptionBase CreateElementDescription(INode node, string[] lines, out BlockScope scope, out bool isContainer)
	{
		isContainer = false;
		scope = GetScope(node, lines);

		var ns = node as NamespaceDeclaration;
		if (ns != null)
		{
			isContainer = true;
			return new NamespaceDescription(ns.Name, GetBodyStartLine(node, lines));
		}

		var import = node as Using;
		if (import != null)
		{
			return new ImportDescription(import.Name);
		}

		var type = node as TypeDeclaration;
		if (type != null)
		{
			AccessType access = GetAccess(type.Modifier);
			List<string> bases = GetBaseTypes(type);
			int bodyStartLine = GetBodyStartLine(type, lines);
			switch (type.Type)
			{
				case ClassType.Enum:
					return new EnumDescription(type.Name, access, bodyStartLine);
				case ClassType.Interface:
					isContainer = true;
					return new InterfaceDescription(type.Name, access, bases, bodyStartLine);
				case ClassType.Struct:
					isContainer = true;
					return new StructDescription(type.Name, access, bases, bodyStartLine);
				default:
					// A VB module is a class whose members are all shared.
					isContainer = true;
					return new ClassDescription(type.Name, access, bases, (type.Modifier & Modifiers.Abstract) != 0, bodyStartLine,
						type.Type == ClassType.Module || (type.Modifier & Modifiers.Static) != 0);
			}
		}

		var del = node as DelegateDeclaration;
		if (del != null)
		{
			return new DelegateDescription(del.Name, GetAccess(del.Modifier), GetTypeName(del.ReturnType), GetParameters(del.Parameters));
		}

		var method = node as MethodDeclaration;
		if (method != null)
		{
			return new MethodDescription(method.Name, GetAccess(method.Modifier), GetTypeName(method.TypeReference), GetParameters(method.Parameters),
				(method.Modifier & Modifiers.Static) != 0, method.Templates.Count > 0,
				(method.Modifier & Modifiers.Abstract) != 0, (method.Modifier & Modifiers.Override) != 0);
		}

		var ctor = node as ConstructorDeclaration;
		if (ctor != null)
		{
			return new MethodDescription(ctor.Name, GetAccess(ctor.Modifier), string.Empty, GetParameters(ctor.Parameters),
				(ctor.Modifier & Modifiers.Static) != 0, false, false, false);
		}

		var dtor = node as DestructorDeclaration;
		if (dtor != null)
		{
			return new MethodDescription("~" + dtor.Name, GetAccess(dtor.Modifier), string.Empty, new List<Parameter>(), false, false, false, false);
		}

		var property = node as PropertyDeclaration;
		if (property != null)
		{
			return new PropertyDescription(property.Name, GetAccess(property.Modifier), GetTypeName(property.TypeReference),
				property.HasGetRegion, property.HasSetRegion, (property.Modifier & Modifiers.Static) != 0);
		}

		var ev = node as EventDeclaration;
		if (ev != null)
		{
			return new EventDescription(ev.Name, GetAccess(ev.Modifier), GetTypeName(ev.TypeReference), ev.HasAddRegion, ev.HasRemoveRegion);
		}

		var field = node as VariableDeclaration;
		if (field != null)
		{
			// The modifiers are those of the declaration that holds the field.
			var declaration = field.Parent as FieldDeclaration;
			Modifiers modifiers = declaration != null ? declaration.Modifier : Modifiers.None;
			TypeReference fieldType = field.TypeReference ?? (declaration != null ? declaration.TypeReference : null);
			return new FieldDescription(field.Name, GetTypeName(fieldType), field.Initializer.ToString(), GetAccess(modifiers),
				(modifiers & (Modifiers.Static | Modifiers.Const)) != 0);
		}

		return null;
	}

	private BlockScope GetScope(INode node, string[] lines)
	{
		int start = node.StartLocation.Line - 1;
		int end = node.EndLocation.Line;
		string docComment = m_language == CodeParserEnum.VisualBasic ? "'''" : "///";
		while (lines != null && start > 0 && start - 1 < lines.Length && lines[start - 1].TrimStart().StartsWith(docComment))
		{
			start--;
		}
		return new BlockScope(start, end);
	}

	/// <summary>
	/// The first line of the body: after the line of the opening brace in C#, after the header
	/// statement in VB.
	/// </summary>
	private int GetBodyStartLine(INode node, string[] lines)
	{
		var type = node as TypeDeclaration;
		if (type != null && !type.BodyStartLocation.IsEmpty)
		{
			// BodyStartLocation is 1-based: in C# the brace's line, in VB the header's last line.
			return type.BodyStartLocation.Line;
		}
		if (m_language == CodeParserEnum.CSharp && lines != null)
		{
			for (int line = node.StartLocation.Line - 1; line >= 0 && line < lines.Length && line < node.EndLocation.Line; line++)
			{
				if (lines[line].IndexOf('{') >= 0)
				{
					return line + 1;
				}
			}
		}
		return node.StartLocation.Line;
	}

	private static AccessType GetAccess(Modifiers modifiers)
	{
		if ((modifiers & Modifiers.Public) != 0)
			return AccessType.Public;
		if ((modifiers & Modifiers.ProtectedOrInternal) == Modifiers.ProtectedOrInternal)
			return AccessType.ProtectedInternal;
		if ((modifiers & Modifiers.Protected) != 0)
			return AccessType.Protected;
		if ((modifiers & Modifiers.Internal) != 0)
			return AccessType.Internal;
		if ((modifiers & Modifiers.Private) != 0)
			return AccessType.Private;
		return AccessType.None;
	}

	private static string GetTypeName(TypeReference type)
	{
		return type == null ? string.Empty : type.ToString();
	}

	private static List<string> GetBaseTypes(TypeDeclaration type)
	{
		var bases = new List<string>();
		foreach (TypeReference baseType in type.BaseTypes)
		{
			bases.Add(baseType.ToString());
		}
		return bases;
	}

	private static List<Parameter> GetParameters(List<ParameterDeclarationExpression> parameters)
	{
		var result = new List<Parameter>();
		foreach (ParameterDeclarationExpression parameter in parameters)
		{
			result.Add(new Parameter(GetTypeName(parameter.TypeReference), parameter.ParameterName));
		}
		return result;
	}
}
