using System.Collections.Generic;

using Devart.FileCompare;

using QWhale.Syntax;

/// <summary>
/// Makes the descriptions of the declarations in a QWhale syntax tree (Java and JavaScript files).
/// A null description means the node is not shown in the structure.
/// </summary>
internal sealed class QWElementDescriptionFactory
{
	public QWElementDescriptionFactory()
	{
	}

	/// <summary>
	/// Describes <paramref name="node"/>; <paramref name="hasChildren"/> tells whether its child nodes
	/// are declarations to describe too.
	/// </summary>
	public ElementDescriptionBase CreateElementDescription(ISyntaxNode node, out bool hasChildren)
	{
		hasChildren = false;
		IList<string> modifiers = node.Modifiers;
		AccessType access = GetAccess(node);
		bool isStatic = modifiers.Contains("static");
		switch ((NetNodeType)node.NodeType)
		{
			case NetNodeType.Namespace:
				return new NamespaceDescription(node.Name, node.Position.Y + 1);
			case NetNodeType.Using:
				return new ImportDescription(node.Name);
			case NetNodeType.Class:
				hasChildren = true;
				return new ClassDescription(node.Name, access, new List<string>(node.BaseTypes), modifiers.Contains("abstract"), GetBodyStartLine(node), isStatic);
			case NetNodeType.Interface:
				hasChildren = true;
				return new InterfaceDescription(node.Name, access, new List<string>(node.BaseTypes), GetBodyStartLine(node));
			case NetNodeType.Struct:
				hasChildren = true;
				return new StructDescription(node.Name, access, new List<string>(node.BaseTypes), GetBodyStartLine(node));
			case NetNodeType.Enum:
				hasChildren = true;
				return new EnumDescription(node.Name, access, GetBodyStartLine(node));
			case NetNodeType.Method:
			case NetNodeType.Constructor:
				return new MethodDescription(node.Name, access, node.TypeName, GetParameters(node), isStatic,
					modifiers.Contains("<>"), modifiers.Contains("abstract"), modifiers.Contains("@Override"));
			case NetNodeType.Function:
				// JavaScript functions may hold nested functions.
				hasChildren = true;
				return new MethodDescription(node.Name, access, node.TypeName, GetParameters(node), isStatic, false, false, false);
			case NetNodeType.Property:
				return new PropertyDescription(node.Name, access, node.TypeName, modifiers.Contains("get"), modifiers.Contains("set"), isStatic);
			case NetNodeType.Field:
			case NetNodeType.Variable:
				return new FieldDescription(node.Name, node.TypeName, node.Initializer, access, isStatic);
			default:
				return null;
		}
	}

	/// <summary>
	/// The access modifier written (Java); None when there is none, as in JavaScript.
	/// </summary>
	private static AccessType GetAccess(ISyntaxNode node)
	{
		IList<string> modifiers = node.Modifiers;
		if (modifiers.Contains("public"))
			return AccessType.Public;
		if (modifiers.Contains("protected"))
			return AccessType.Protected;
		if (modifiers.Contains("private"))
			return AccessType.Private;
		return AccessType.None;
	}

	/// <summary>
	/// The line after the one with the body's opening brace.
	/// </summary>
	private static int GetBodyStartLine(ISyntaxNode node)
	{
		return (node.BodyPosition.IsEmpty ? node.Position.Y : node.BodyPosition.Y) + 1;
	}

	private static List<Parameter> GetParameters(ISyntaxNode node)
	{
		var parameters = new List<Parameter>();
		foreach (ISyntaxNode child in node.ChildList)
		{
			if (child.NodeType == (int)NetNodeType.Parameter)
			{
				parameters.Add(new Parameter(child.TypeName, child.Name));
			}
		}
		return parameters;
	}
}
