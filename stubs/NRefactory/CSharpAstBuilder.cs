// Stand-in for ICSharpCode.NRefactory 4.x's C# parser: turns a Roslyn C# syntax tree into the old
// declaration tree (ICSharpCode.NRefactory.Ast).
using System.Linq;
using ICSharpCode.NRefactory.Ast;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace ICSharpCode.NRefactory
{
	static class CSharpAstBuilder
	{
		public static CompilationUnit Build(SyntaxTree tree)
		{
			var root = (CompilationUnitSyntax)tree.GetRoot();
			var unit = RoslynParser.Place(new CompilationUnit(), root);
			AddUsings(unit, root.Usings);
			foreach (MemberDeclarationSyntax member in root.Members)
				AddMember(unit, member);
			return unit;
		}

		static void AddUsings(AbstractNode parent, SyntaxList<UsingDirectiveSyntax> usings)
		{
			foreach (UsingDirectiveSyntax u in usings)
			{
				var declaration = RoslynParser.Place(new UsingDeclaration(), u);
				TypeReference alias = u.Alias != null ? new TypeReference(u.Alias.Name.Identifier.ValueText) : null;
				string name = u.Name != null ? u.Name.ToString() : u.NamespaceOrType.ToString();
				var item = RoslynParser.Place(new Using(name, alias), u);
				item.Parent = declaration;
				declaration.Usings.Add(item);
				parent.AddChild(declaration);
			}
		}

		static void AddMember(AbstractNode parent, MemberDeclarationSyntax member)
		{
			var ns = member as BaseNamespaceDeclarationSyntax;
			if (ns != null)
			{
				var declaration = RoslynParser.Place(new NamespaceDeclaration(ns.Name.ToString()), ns);
				AddUsings(declaration, ns.Usings);
				foreach (MemberDeclarationSyntax m in ns.Members)
					AddMember(declaration, m);
				parent.AddChild(declaration);
				return;
			}

			var type = member as TypeDeclarationSyntax;
			if (type != null)
			{
				// The type's attribute lists are not read, so no attributes reach the tree, unlike
				// NRefactory, which records them on the declaration.
				var declaration = RoslynParser.Place(new TypeDeclaration(GetModifiers(type.Modifiers)), type);
				declaration.Name = type.Identifier.ValueText;
				declaration.Type = type is InterfaceDeclarationSyntax ? ClassType.Interface
					: type is StructDeclarationSyntax || type.Keyword.IsKind(SyntaxKind.StructKeyword) ? ClassType.Struct
					: ClassType.Class;
				declaration.BodyStartLocation = RoslynParser.Start(type.OpenBraceToken);
				AddBaseTypes(declaration, type.BaseList);
				// Only the type parameter names are taken from the list. Where-clause constraints
				// are dropped, while NRefactory puts them into each TemplateDefinition's Bases.
				AddTemplates(declaration.Templates, type.TypeParameterList);
				foreach (MemberDeclarationSyntax m in type.Members)
					AddMember(declaration, m);
				parent.AddChild(declaration);
				return;
			}

			var enumSyntax = member as EnumDeclarationSyntax;
			if (enumSyntax != null)
			{
				var declaration = RoslynParser.Place(new TypeDeclaration(GetModifiers(enumSyntax.Modifiers)), enumSyntax);
				declaration.Name = enumSyntax.Identifier.ValueText;
				declaration.Type = ClassType.Enum;
				declaration.BodyStartLocation = RoslynParser.Start(enumSyntax.OpenBraceToken);
				AddBaseTypes(declaration, enumSyntax.BaseList);
				foreach (EnumMemberDeclarationSyntax m in enumSyntax.Members)
				{
					var field = RoslynParser.Place(new FieldDeclaration { Modifier = Modifiers.Public | Modifiers.Const, TypeReference = new TypeReference(declaration.Name) }, m);
					RoslynParser.AddVariable(field, m.Identifier.ValueText, m.EqualsValue?.Value, field.TypeReference, m);
					declaration.AddChild(field);
				}
				parent.AddChild(declaration);
				return;
			}

			var delegateSyntax = member as DelegateDeclarationSyntax;
			if (delegateSyntax != null)
			{
				var declaration = RoslynParser.Place(new DelegateDeclaration { Modifier = GetModifiers(delegateSyntax.Modifiers) }, delegateSyntax);
				declaration.Name = delegateSyntax.Identifier.ValueText;
				declaration.ReturnType = TypeReference.Parse(delegateSyntax.ReturnType.ToString());
				AddParameters(declaration, declaration.Parameters, delegateSyntax.ParameterList.Parameters);
				AddTemplates(declaration.Templates, delegateSyntax.TypeParameterList);
				parent.AddChild(declaration);
				return;
			}

			var method = member as MethodDeclarationSyntax;
			if (method != null)
			{
				var declaration = RoslynParser.Place(new MethodDeclaration { Modifier = GetModifiers(method.Modifiers) }, method);
				declaration.Name = method.Identifier.ValueText;
				declaration.TypeReference = TypeReference.Parse(method.ReturnType.ToString());
				// Only whether a body exists is recorded; its statements are never put in the
				// tree, whatever ParameterMethodBodies says. NRefactory's parser builds the body
				// into a BlockStatement when ParseMethodBodies is true.
				declaration.HasBody = method.Body != null || method.ExpressionBody != null;
				AddParameters(declaration, declaration.Parameters, method.ParameterList.Parameters);
				AddTemplates(declaration.Templates, method.TypeParameterList);
				declaration.IsExtensionMethod = method.ParameterList.Parameters.Count > 0
					&& method.ParameterList.Parameters[0].Modifiers.Any(SyntaxKind.ThisKeyword);
				parent.AddChild(declaration);
				return;
			}

			var op = member as OperatorDeclarationSyntax;
			var conversion = member as ConversionOperatorDeclarationSyntax;
			if (op != null || conversion != null)
			{
				var baseOp = (BaseMethodDeclarationSyntax)member;
				var declaration = RoslynParser.Place(new OperatorDeclaration { Modifier = GetModifiers(baseOp.Modifiers) }, member);
				declaration.Name = op != null ? "op_" + op.OperatorToken.ValueText : (conversion.ImplicitOrExplicitKeyword.IsKind(SyntaxKind.ImplicitKeyword) ? "op_Implicit" : "op_Explicit");
				declaration.TypeReference = TypeReference.Parse(op != null ? op.ReturnType.ToString() : conversion.Type.ToString());
				declaration.HasBody = baseOp.Body != null || baseOp.ExpressionBody != null;
				AddParameters(declaration, declaration.Parameters, baseOp.ParameterList.Parameters);
				parent.AddChild(declaration);
				return;
			}

			var ctor = member as ConstructorDeclarationSyntax;
			if (ctor != null)
			{
				var declaration = RoslynParser.Place(new ConstructorDeclaration { Modifier = GetModifiers(ctor.Modifiers) }, ctor);
				declaration.Name = ctor.Identifier.ValueText;
				AddParameters(declaration, declaration.Parameters, ctor.ParameterList.Parameters);
				parent.AddChild(declaration);
				return;
			}

			var dtor = member as DestructorDeclarationSyntax;
			if (dtor != null)
			{
				var declaration = RoslynParser.Place(new DestructorDeclaration { Modifier = GetModifiers(dtor.Modifiers) }, dtor);
				declaration.Name = dtor.Identifier.ValueText;
				parent.AddChild(declaration);
				return;
			}

			var property = member as BasePropertyDeclarationSyntax;
			if (property is PropertyDeclarationSyntax || property is IndexerDeclarationSyntax)
			{
				var declaration = RoslynParser.Place(new PropertyDeclaration { Modifier = GetModifiers(property.Modifiers) }, property);
				declaration.TypeReference = TypeReference.Parse(property.Type.ToString());
				var indexer = property as IndexerDeclarationSyntax;
				if (indexer != null)
				{
					declaration.Name = "Item";
					declaration.IsIndexer = true;
					AddParameters(declaration, declaration.Parameters, indexer.ParameterList.Parameters);
				}
				else
					declaration.Name = ((PropertyDeclarationSyntax)property).Identifier.ValueText;
				bool expressionBodied = (property as PropertyDeclarationSyntax)?.ExpressionBody != null || indexer?.ExpressionBody != null;
				declaration.HasGetRegion = expressionBodied || HasAccessor(property, SyntaxKind.GetAccessorDeclaration);
				declaration.HasSetRegion = HasAccessor(property, SyntaxKind.SetAccessorDeclaration) || HasAccessor(property, SyntaxKind.InitAccessorDeclaration);
				parent.AddChild(declaration);
				return;
			}

			var eventSyntax = member as EventDeclarationSyntax;
			if (eventSyntax != null)
			{
				var declaration = RoslynParser.Place(new EventDeclaration { Modifier = GetModifiers(eventSyntax.Modifiers) }, eventSyntax);
				declaration.Name = eventSyntax.Identifier.ValueText;
				declaration.TypeReference = TypeReference.Parse(eventSyntax.Type.ToString());
				declaration.HasAddRegion = HasAccessor(eventSyntax, SyntaxKind.AddAccessorDeclaration);
				declaration.HasRemoveRegion = HasAccessor(eventSyntax, SyntaxKind.RemoveAccessorDeclaration);
				parent.AddChild(declaration);
				return;
			}

			var eventField = member as EventFieldDeclarationSyntax;
			if (eventField != null)
			{
				foreach (VariableDeclaratorSyntax v in eventField.Declaration.Variables)
				{
					var declaration = RoslynParser.Place(new EventDeclaration { Modifier = GetModifiers(eventField.Modifiers) }, eventField);
					declaration.Name = v.Identifier.ValueText;
					declaration.TypeReference = TypeReference.Parse(eventField.Declaration.Type.ToString());
					parent.AddChild(declaration);
				}
				return;
			}

			var fieldSyntax = member as FieldDeclarationSyntax;
			if (fieldSyntax != null)
			{
				var declaration = RoslynParser.Place(new FieldDeclaration { Modifier = GetModifiers(fieldSyntax.Modifiers) }, fieldSyntax);
				declaration.TypeReference = TypeReference.Parse(fieldSyntax.Declaration.Type.ToString());
				foreach (VariableDeclaratorSyntax v in fieldSyntax.Declaration.Variables)
				{
					RoslynParser.AddVariable(declaration, v.Identifier.ValueText, v.Initializer?.Value, declaration.TypeReference, v);
				}
				parent.AddChild(declaration);
			}
		}

		static bool HasAccessor(BasePropertyDeclarationSyntax property, SyntaxKind kind)
		{
			return property.AccessorList != null && property.AccessorList.Accessors.Any(a => a.IsKind(kind));
		}

		static void AddBaseTypes(TypeDeclaration declaration, BaseListSyntax baseList)
		{
			if (baseList == null)
				return;
			foreach (BaseTypeSyntax b in baseList.Types)
				declaration.BaseTypes.Add(TypeReference.Parse(b.Type.ToString()));
		}

		static void AddTemplates(System.Collections.Generic.List<TemplateDefinition> templates, TypeParameterListSyntax list)
		{
			if (list == null)
				return;
			foreach (TypeParameterSyntax p in list.Parameters)
				templates.Add(RoslynParser.Place(new TemplateDefinition(p.Identifier.ValueText), p));
		}

		static void AddParameters(AbstractNode owner, System.Collections.Generic.List<ParameterDeclarationExpression> parameters, SeparatedSyntaxList<ParameterSyntax> list)
		{
			foreach (ParameterSyntax p in list)
			{
				var modifier = ParameterModifiers.None;
				foreach (SyntaxToken t in p.Modifiers)
				{
					if (t.IsKind(SyntaxKind.RefKeyword)) modifier |= ParameterModifiers.Ref;
					else if (t.IsKind(SyntaxKind.OutKeyword)) modifier |= ParameterModifiers.Out;
					else if (t.IsKind(SyntaxKind.ParamsKeyword)) modifier |= ParameterModifiers.Params;
					else if (t.IsKind(SyntaxKind.ThisKeyword)) modifier |= ParameterModifiers.This;
					else if (t.IsKind(SyntaxKind.InKeyword)) modifier |= ParameterModifiers.In;
				}
				// A default value only sets the Optional flag, and the value itself is dropped.
				// NRefactory keeps it as an expression in the parameter's DefaultValue.
				if (p.Default != null)
					modifier |= ParameterModifiers.Optional;
				var parameter = RoslynParser.Place(new ParameterDeclarationExpression(
					TypeReference.Parse(p.Type != null ? p.Type.ToString() : string.Empty), p.Identifier.ValueText, modifier), p);
				parameter.Parent = owner;
				parameters.Add(parameter);
			}
		}

		static Modifiers GetModifiers(SyntaxTokenList tokens)
		{
			var result = Modifiers.None;
			foreach (SyntaxToken t in tokens)
			{
				switch (t.Kind())
				{
					case SyntaxKind.PrivateKeyword: result |= Modifiers.Private; break;
					case SyntaxKind.InternalKeyword: result |= Modifiers.Internal; break;
					case SyntaxKind.ProtectedKeyword: result |= Modifiers.Protected; break;
					case SyntaxKind.PublicKeyword: result |= Modifiers.Public; break;
					case SyntaxKind.AbstractKeyword: result |= Modifiers.Abstract; break;
					case SyntaxKind.VirtualKeyword: result |= Modifiers.Virtual; break;
					case SyntaxKind.SealedKeyword: result |= Modifiers.Sealed; break;
					case SyntaxKind.StaticKeyword: result |= Modifiers.Static; break;
					case SyntaxKind.OverrideKeyword: result |= Modifiers.Override; break;
					case SyntaxKind.ReadOnlyKeyword: result |= Modifiers.ReadOnly; break;
					case SyntaxKind.ConstKeyword: result |= Modifiers.Const; break;
					case SyntaxKind.NewKeyword: result |= Modifiers.New; break;
					case SyntaxKind.PartialKeyword: result |= Modifiers.Partial; break;
					case SyntaxKind.ExternKeyword: result |= Modifiers.Extern; break;
					case SyntaxKind.VolatileKeyword: result |= Modifiers.Volatile; break;
					case SyntaxKind.UnsafeKeyword: result |= Modifiers.Unsafe; break;
					case SyntaxKind.AsyncKeyword: result |= Modifiers.Async; break;
				}
			}
			return result;
		}
	}
}
