// Stand-in for ICSharpCode.NRefactory.Ast (NRefactory 4.x): the declaration nodes of a parsed
// C# or VB file (namespaces, imports, types, members, parameters, type references).
using System;
using System.Collections.Generic;

namespace ICSharpCode.NRefactory.Ast
{
	[Flags]
	public enum Modifiers
	{
		None = 0,
		Private = 0x0001,
		Internal = 0x0002,
		Protected = 0x0004,
		Public = 0x0008,
		Abstract = 0x0010,
		Virtual = 0x0020,
		Sealed = 0x0040,
		Static = 0x0080,
		Override = 0x0100,
		ReadOnly = 0x0200,
		Const = 0x0400,
		New = 0x0800,
		Partial = 0x1000,
		Extern = 0x2000,
		Volatile = 0x4000,
		Unsafe = 0x8000,
		Async = 0x10000,
		WithEvents = 0x20000,
		Overloads = 0x40000,
		Default = 0x80000,

		Visibility = Private | Internal | Protected | Public,
		ProtectedOrInternal = Internal | Protected
	}

	public enum ClassType
	{
		Class,
		Module,
		Interface,
		Struct,
		Enum
	}

	[Flags]
	public enum ParameterModifiers
	{
		None = 0,
		In = 1,
		Out = 2,
		Ref = 4,
		Params = 8,
		Optional = 16,
		This = 32
	}

	public interface INode
	{
		INode Parent { get; set; }
		List<INode> Children { get; }
		Location StartLocation { get; set; }
		Location EndLocation { get; set; }
	}

	public abstract class AbstractNode : INode
	{
		readonly List<INode> children = new List<INode>();

		public INode Parent { get; set; }
		public List<INode> Children { get { return children; } }
		public Location StartLocation { get; set; }
		public Location EndLocation { get; set; }

		public void AddChild(INode child)
		{
			if (child == null)
				return;
			child.Parent = this;
			children.Add(child);
		}
	}

	public abstract class AttributedNode : AbstractNode
	{
		/// <summary>
		/// Only the modifiers are kept. Attribute sections are not, unlike NRefactory's
		/// AttributedNode, which also holds an Attributes list.
		/// </summary>
		public Modifiers Modifier { get; set; }
	}

	public abstract class ParametrizedNode : AttributedNode
	{
		readonly List<ParameterDeclarationExpression> parameters = new List<ParameterDeclarationExpression>();

		public string Name { get; set; }
		public List<ParameterDeclarationExpression> Parameters { get { return parameters; } }
	}

	public class CompilationUnit : AbstractNode
	{
	}

	public class NamespaceDeclaration : AbstractNode
	{
		public NamespaceDeclaration(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
	}

	public class UsingDeclaration : AbstractNode
	{
		readonly List<Using> usings = new List<Using>();

		public List<Using> Usings { get { return usings; } }
	}

	public class Using : AbstractNode
	{
		public Using(string name, TypeReference alias)
		{
			Name = name;
			Alias = alias;
		}

		public string Name { get; set; }
		public TypeReference Alias { get; set; }
		public bool IsAlias { get { return Alias != null; } }
	}

	public class TemplateDefinition : AbstractNode
	{
		public TemplateDefinition(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Only the type parameter's name is kept. NRefactory's TemplateDefinition also carries the
		/// parameter's constraint types in Bases, which this stub has no place for.
		/// </summary>
		public string Name { get; set; }
	}

	public class TypeDeclaration : AttributedNode
	{
		readonly List<TypeReference> baseTypes = new List<TypeReference>();
		readonly List<TemplateDefinition> templates = new List<TemplateDefinition>();

		public TypeDeclaration(Modifiers modifier)
		{
			Modifier = modifier;
		}

		public string Name { get; set; }
		public ClassType Type { get; set; }
		public List<TypeReference> BaseTypes { get { return baseTypes; } }
		public List<TemplateDefinition> Templates { get { return templates; } }
		public Location BodyStartLocation { get; set; }
	}

	public class DelegateDeclaration : AttributedNode
	{
		readonly List<ParameterDeclarationExpression> parameters = new List<ParameterDeclarationExpression>();
		readonly List<TemplateDefinition> templates = new List<TemplateDefinition>();

		public string Name { get; set; }
		public TypeReference ReturnType { get; set; }
		public List<ParameterDeclarationExpression> Parameters { get { return parameters; } }
		public List<TemplateDefinition> Templates { get { return templates; } }
	}

	public class MethodDeclaration : ParametrizedNode
	{
		readonly List<TemplateDefinition> templates = new List<TemplateDefinition>();

		public TypeReference TypeReference { get; set; }
		public List<TemplateDefinition> Templates { get { return templates; } }
		public bool IsExtensionMethod { get; set; }
		/// <summary>
		/// There is no Body here, only this flag. NRefactory's MethodDeclaration holds the parsed
		/// body as a BlockStatement.
		/// </summary>
		public bool HasBody { get; set; }
	}

	public class OperatorDeclaration : MethodDeclaration
	{
	}

	public class ConstructorDeclaration : ParametrizedNode
	{
	}

	public class DestructorDeclaration : AttributedNode
	{
		public string Name { get; set; }
	}

	public class PropertyDeclaration : ParametrizedNode
	{
		public TypeReference TypeReference { get; set; }
		public bool HasGetRegion { get; set; }
		public bool HasSetRegion { get; set; }
		public bool IsIndexer { get; set; }
	}

	public class EventDeclaration : ParametrizedNode
	{
		public TypeReference TypeReference { get; set; }
		public bool HasAddRegion { get; set; }
		public bool HasRemoveRegion { get; set; }
	}

	public class FieldDeclaration : AttributedNode
	{
		readonly List<VariableDeclaration> fields = new List<VariableDeclaration>();

		public TypeReference TypeReference { get; set; }
		public List<VariableDeclaration> Fields { get { return fields; } }
	}

	/// <summary>
	/// One declared field; its Parent is the FieldDeclaration that holds the type and modifiers
	/// shared by all the fields declared together.
	/// </summary>
	public class VariableDeclaration : AbstractNode
	{
		public VariableDeclaration(string name, Expression initializer, TypeReference typeReference)
		{
			Name = name;
			Initializer = initializer ?? Expression.Null;
			TypeReference = typeReference;
		}

		public string Name { get; set; }
		public Expression Initializer { get; set; }
		public TypeReference TypeReference { get; set; }
	}

	public class ParameterDeclarationExpression : AbstractNode
	{
		public ParameterDeclarationExpression(TypeReference typeReference, string parameterName, ParameterModifiers paramModifier)
		{
			TypeReference = typeReference;
			ParameterName = parameterName;
			ParamModifier = paramModifier;
		}

		public TypeReference TypeReference { get; set; }
		public string ParameterName { get; set; }
		public ParameterModifiers ParamModifier { get; set; }
	}

	/// <summary>
	/// An expression kept as its source text (the declarations read only initializers' text).
	/// </summary>
	public class Expression : AbstractNode
	{
		public static readonly Expression Null = new Expression(string.Empty);

		readonly string text;

		public Expression(string text)
		{
			this.text = text ?? string.Empty;
		}

		/// <summary>
		/// Here any expression whose text is empty reports IsNull, including one built from an
		/// empty string. In NRefactory, Expression is an abstract base of typed expression nodes,
		/// and only the Expression.Null object reports IsNull.
		/// </summary>
		public bool IsNull { get { return text.Length == 0; } }

		public override string ToString()
		{
			return text;
		}
	}

	/// <summary>
	/// A type as written: Type is the name without type arguments, GenericTypes the arguments.
	/// </summary>
	public class TypeReference : AbstractNode
	{
		public static readonly TypeReference Null = new TypeReference(string.Empty);

		readonly List<TypeReference> genericTypes = new List<TypeReference>();

		public TypeReference(string type)
		{
			Type = type ?? string.Empty;
		}

		public string Type { get; set; }
		public List<TypeReference> GenericTypes { get { return genericTypes; } }
		public int[] RankSpecifier { get; set; }
		public bool IsNull { get { return Type.Length == 0; } }

		/// <summary>
		/// Splits a written type such as "Dictionary&lt;string, List&lt;int&gt;&gt;[]" into name, arguments and array ranks.
		/// </summary>
		public static TypeReference Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
				return Null;
			text = text.Trim();
			var ranks = new List<int>();
			while (text.EndsWith("]"))
			{
				int open = text.LastIndexOf('[');
				if (open < 0)
					break;
				ranks.Insert(0, text.Length - open - 2);
				text = text.Substring(0, open).TrimEnd();
			}
			int lt = text.IndexOfAny(new[] { '<', '(' });
			TypeReference result;
			if (lt > 0 && (text.EndsWith(">") || text.EndsWith(")")) && (text[lt] == '<' || text.Substring(lt + 1).TrimStart().StartsWith("Of ", StringComparison.OrdinalIgnoreCase)))
			{
				result = new TypeReference(text.Substring(0, lt).Trim());
				string args = text.Substring(lt + 1, text.Length - lt - 2).Trim();
				if (text[lt] == '(')
					args = args.Substring(3);
				foreach (string arg in SplitArguments(args))
					result.GenericTypes.Add(Parse(arg));
			}
			else
				result = new TypeReference(text);
			if (ranks.Count > 0)
				result.RankSpecifier = ranks.ToArray();
			return result;
		}

		static IEnumerable<string> SplitArguments(string args)
		{
			int depth = 0, start = 0;
			for (int i = 0; i < args.Length; i++)
			{
				char c = args[i];
				if (c == '<' || c == '(' || c == '[')
					depth++;
				else if (c == '>' || c == ')' || c == ']')
					depth--;
				else if (c == ',' && depth == 0)
				{
					yield return args.Substring(start, i - start);
					start = i + 1;
				}
			}
			yield return args.Substring(start);
		}

		public override string ToString()
		{
			string result = Type;
			if (GenericTypes.Count > 0)
			{
				var names = new List<string>();
				foreach (TypeReference t in GenericTypes)
					names.Add(t.ToString());
				result += "<" + string.Join(",", names) + ">";
			}
			if (RankSpecifier != null)
				foreach (int rank in RankSpecifier)
					result += "[" + new string(',', rank) + "]";
			return result;
		}
	}
}
