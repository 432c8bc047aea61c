// Stand-in for ICSharpCode.NRefactory 4.x's VB.NET parser: turns a Roslyn Visual Basic syntax tree
// into the old declaration tree (ICSharpCode.NRefactory.Ast).
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.NRefactory.Ast;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace ICSharpCode.NRefactory
{
	static class VBAstBuilder
	{
		public static CompilationUnit Build(SyntaxTree tree)
		{
			var root = (CompilationUnitSyntax)tree.GetRoot();
			var unit = RoslynParser.Place(new CompilationUnit(), root);
			foreach (ImportsStatementSyntax imports in root.Imports)
			{
				// One Imports statement gives one UsingDeclaration holding all its clauses.
				var declaration = RoslynParser.Place(new UsingDeclaration(), imports);
				foreach (ImportsClauseSyntax clause in imports.ImportsClauses)
				{
					var simple = clause as SimpleImportsClauseSyntax;
					string name = simple != null ? simple.Name.ToString() : clause.ToString();
					TypeReference alias = simple != null && simple.Alias != null ? new TypeReference(simple.Alias.Identifier.ValueText) : null;
					var item = RoslynParser.Place(new Using(name, alias), clause);
					item.Parent = declaration;
					declaration.Usings.Add(item);
				}
				unit.AddChild(declaration);
			}
			foreach (StatementSyntax member in root.Members)
				AddMember(unit, member);
			return unit;
		}

		static void AddMember(AbstractNode parent, StatementSyntax member)
		{
			var ns = member as NamespaceBlockSyntax;
			if (ns != null)
			{
				var declaration = RoslynParser.Place(new NamespaceDeclaration(ns.NamespaceStatement.Name.ToString()), ns);
				foreach (StatementSyntax m in ns.Members)
					AddMember(declaration, m);
				parent.AddChild(declaration);
				return;
			}

			var type = member as TypeBlockSyntax;
			if (type != null)
			{
				TypeStatementSyntax statement = type.BlockStatement;
				// Attribute blocks on the type are not read, so the tree carries no attributes,
				// unlike NRefactory's VB parser.
				var declaration = RoslynParser.Place(new TypeDeclaration(GetModifiers(statement.Modifiers)), type);
				declaration.Name = statement.Identifier.ValueText;
				declaration.Type = type is ModuleBlockSyntax ? ClassType.Module
					: type is InterfaceBlockSyntax ? ClassType.Interface
					: type is StructureBlockSyntax ? ClassType.Struct
					: ClassType.Class;
				declaration.BodyStartLocation = RoslynParser.End(statement);
				foreach (InheritsStatementSyntax inherits in type.Inherits)
					foreach (TypeSyntax t in inherits.Types)
						declaration.BaseTypes.Add(TypeReference.Parse(t.ToString()));
				foreach (ImplementsStatementSyntax implements in type.Implements)
					foreach (TypeSyntax t in implements.Types)
						declaration.BaseTypes.Add(TypeReference.Parse(t.ToString()));
				// Only the names of the Of parameters are taken. Their As constraints are dropped,
				// while NRefactory records them in each TemplateDefinition's Bases.
				AddTemplates(declaration.Templates, statement.TypeParameterList);
				foreach (StatementSyntax m in type.Members)
					AddMember(declaration, m);
				parent.AddChild(declaration);
				return;
			}

			var enumBlock = member as EnumBlockSyntax;
			if (enumBlock != null)
			{
				var declaration = RoslynParser.Place(new TypeDeclaration(GetModifiers(enumBlock.EnumStatement.Modifiers)), enumBlock);
				declaration.Name = enumBlock.EnumStatement.Identifier.ValueText;
				declaration.Type = ClassType.Enum;
				declaration.BodyStartLocation = RoslynParser.End(enumBlock.EnumStatement);
				foreach (EnumMemberDeclarationSyntax m in enumBlock.Members.OfType<EnumMemberDeclarationSyntax>())
				{
					var field = RoslynParser.Place(new FieldDeclaration { Modifier = Modifiers.Public | Modifiers.Const, TypeReference = new TypeReference(declaration.Name) }, m);
					RoslynParser.AddVariable(field, m.Identifier.ValueText, m.Initializer?.Value, field.TypeReference, m);
					declaration.AddChild(field);
				}
				parent.AddChild(declaration);
				return;
			}

			var delegateStatement = member as DelegateStatementSyntax;
			if (delegateStatement != null)
			{
				var declaration = RoslynParser.Place(new DelegateDeclaration { Modifier = GetModifiers(delegateStatement.Modifiers) }, delegateStatement);
				declaration.Name = delegateStatement.Identifier.ValueText;
				declaration.ReturnType = AsType(delegateStatement.AsClause);
				AddParameters(declaration, declaration.Parameters, delegateStatement.ParameterList);
				AddTemplates(declaration.Templates, delegateStatement.TypeParameterList);
				parent.AddChild(declaration);
				return;
			}

			// Members with a body (Sub/Function/Operator/Sub New blocks) and those without one
			// (interface members, Declare, MustOverride) are read alike from their statement.
			var block = member as MethodBlockBaseSyntax;
			MethodBaseSyntax methodBase = block != null ? block.BlockStatement : member as MethodBaseSyntax;
			var constructor = methodBase as SubNewStatementSyntax;
			if (constructor != null)
			{
				var declaration = RoslynParser.Place(new ConstructorDeclaration { Modifier = GetModifiers(constructor.Modifiers) }, member);
				declaration.Name = "New";
				AddParameters(declaration, declaration.Parameters, constructor.ParameterList);
				parent.AddChild(declaration);
				return;
			}

			var operatorStatement = methodBase as OperatorStatementSyntax;
			if (operatorStatement != null)
			{
				var declaration = RoslynParser.Place(new OperatorDeclaration { Modifier = GetModifiers(operatorStatement.Modifiers) }, member);
				declaration.Name = "op_" + operatorStatement.OperatorToken.ValueText;
				declaration.TypeReference = AsType(operatorStatement.AsClause);
				declaration.HasBody = block != null;
				AddParameters(declaration, declaration.Parameters, operatorStatement.ParameterList);
				parent.AddChild(declaration);
				return;
			}

			var methodStatement = methodBase as MethodStatementSyntax;
			var declareStatement = methodBase as DeclareStatementSyntax;
			if (methodStatement != null || declareStatement != null)
			{
				// The method's Handles and Implements clauses are not read. NRefactory's
				// MethodDeclaration keeps them in HandlesClause and InterfaceImplementations.
				var declaration = RoslynParser.Place(new MethodDeclaration { Modifier = GetModifiers(methodBase.Modifiers) }, member);
				declaration.Name = methodStatement != null ? methodStatement.Identifier.ValueText : declareStatement.Identifier.ValueText;
				declaration.TypeReference = AsType(methodStatement != null ? methodStatement.AsClause : declareStatement.AsClause);
				// A Declare statement becomes a plain MethodDeclaration with Extern added, and its
				// Lib, Alias and Charset parts are dropped. NRefactory gives it a
				// DeclareDeclaration of its own that keeps them.
				if (declareStatement != null)
					declaration.Modifier |= Modifiers.Extern;
				// Only whether a body exists is recorded, and the statements are not parsed.
				// NRefactory's VB parser builds them into the method's Body.
				declaration.HasBody = block != null;
				AddParameters(declaration, declaration.Parameters, methodBase.ParameterList);
				if (methodStatement != null)
					AddTemplates(declaration.Templates, methodStatement.TypeParameterList);
				parent.AddChild(declaration);
				return;
			}

			var propertyBlock = member as PropertyBlockSyntax;
			var propertyStatement = propertyBlock != null ? propertyBlock.PropertyStatement : member as PropertyStatementSyntax;
			if (propertyStatement != null)
			{
				var declaration = RoslynParser.Place(new PropertyDeclaration { Modifier = GetModifiers(propertyStatement.Modifiers) }, member);
				declaration.Name = propertyStatement.Identifier.ValueText;
				declaration.TypeReference = AsType(propertyStatement.AsClause);
				AddParameters(declaration, declaration.Parameters, propertyStatement.ParameterList);
				bool readOnly = propertyStatement.Modifiers.Any(t => t.IsKind(SyntaxKind.ReadOnlyKeyword));
				bool writeOnly = propertyStatement.Modifiers.Any(t => t.IsKind(SyntaxKind.WriteOnlyKeyword));
				if (propertyBlock != null)
				{
					declaration.HasGetRegion = propertyBlock.Accessors.Any(a => a.IsKind(SyntaxKind.GetAccessorBlock));
					declaration.HasSetRegion = propertyBlock.Accessors.Any(a => a.IsKind(SyntaxKind.SetAccessorBlock));
				}
				else
				{
					declaration.HasGetRegion = !writeOnly;
					declaration.HasSetRegion = !readOnly;
				}
				parent.AddChild(declaration);
				return;
			}

			var eventBlock = member as EventBlockSyntax;
			var eventStatement = eventBlock != null ? eventBlock.EventStatement : member as EventStatementSyntax;
			if (eventStatement != null)
			{
				var declaration = RoslynParser.Place(new EventDeclaration { Modifier = GetModifiers(eventStatement.Modifiers) }, member);
				declaration.Name = eventStatement.Identifier.ValueText;
				declaration.TypeReference = AsType(eventStatement.AsClause);
				AddParameters(declaration, declaration.Parameters, eventStatement.ParameterList);
				if (eventBlock != null)
				{
					declaration.HasAddRegion = eventBlock.Accessors.Any(a => a.IsKind(SyntaxKind.AddHandlerAccessorBlock));
					declaration.HasRemoveRegion = eventBlock.Accessors.Any(a => a.IsKind(SyntaxKind.RemoveHandlerAccessorBlock));
				}
				parent.AddChild(declaration);
				return;
			}

			var fieldSyntax = member as FieldDeclarationSyntax;
			if (fieldSyntax != null)
			{
				// "Dim a, b As Integer, c As String" holds several declarators, each with names.
				var declaration = RoslynParser.Place(new FieldDeclaration { Modifier = GetModifiers(fieldSyntax.Modifiers) }, fieldSyntax);
				foreach (VariableDeclaratorSyntax declarator in fieldSyntax.Declarators)
				{
					TypeReference typeReference = AsType(declarator.AsClause);
					if (declaration.TypeReference == null)
						declaration.TypeReference = typeReference;
					foreach (ModifiedIdentifierSyntax name in declarator.Names)
					{
						RoslynParser.AddVariable(declaration, name.Identifier.ValueText, declarator.Initializer?.Value, typeReference, name);
					}
				}
				parent.AddChild(declaration);
			}
		}

		static TypeReference AsType(AsClauseSyntax asClause)
		{
			var simple = asClause as SimpleAsClauseSyntax;
			if (simple != null)
				return TypeReference.Parse(simple.Type.ToString());
			var asNew = asClause as AsNewClauseSyntax;
			if (asNew != null)
				return TypeReference.Parse(asNew.NewExpression.Type().ToString());
			return new TypeReference("Object");
		}

		static void AddTemplates(List<TemplateDefinition> templates, TypeParameterListSyntax list)
		{
			if (list == null)
				return;
			foreach (TypeParameterSyntax p in list.Parameters)
				templates.Add(RoslynParser.Place(new TemplateDefinition(p.Identifier.ValueText), p));
		}

		static void AddParameters(AbstractNode owner, List<ParameterDeclarationExpression> parameters, ParameterListSyntax list)
		{
			if (list == null)
				return;
			foreach (ParameterSyntax p in list.Parameters)
			{
				var modifier = ParameterModifiers.None;
				foreach (SyntaxToken t in p.Modifiers)
				{
					if (t.IsKind(SyntaxKind.ByRefKeyword)) modifier |= ParameterModifiers.Ref;
					else if (t.IsKind(SyntaxKind.ParamArrayKeyword)) modifier |= ParameterModifiers.Params;
					else if (t.IsKind(SyntaxKind.OptionalKeyword)) modifier |= ParameterModifiers.Optional;
					else if (t.IsKind(SyntaxKind.ByValKeyword)) modifier |= ParameterModifiers.In;
				}
				// The Optional keyword sets the flag, but the default value after "=" is dropped.
				// NRefactory keeps it in the parameter's DefaultValue.
				var parameter = RoslynParser.Place(new ParameterDeclarationExpression(AsType(p.AsClause), p.Identifier.Identifier.ValueText, modifier), p);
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
					case SyntaxKind.FriendKeyword: result |= Modifiers.Internal; break;
					case SyntaxKind.ProtectedKeyword: result |= Modifiers.Protected; break;
					case SyntaxKind.PublicKeyword: result |= Modifiers.Public; break;
					case SyntaxKind.MustInheritKeyword:
					case SyntaxKind.MustOverrideKeyword: result |= Modifiers.Abstract; break;
					case SyntaxKind.OverridableKeyword: result |= Modifiers.Virtual; break;
					case SyntaxKind.NotInheritableKeyword:
					case SyntaxKind.NotOverridableKeyword: result |= Modifiers.Sealed; break;
					case SyntaxKind.SharedKeyword: result |= Modifiers.Static; break;
					case SyntaxKind.OverridesKeyword: result |= Modifiers.Override; break;
					case SyntaxKind.ReadOnlyKeyword: result |= Modifiers.ReadOnly; break;
					case SyntaxKind.ConstKeyword: result |= Modifiers.Const; break;
					case SyntaxKind.ShadowsKeyword: result |= Modifiers.New; break;
					case SyntaxKind.PartialKeyword: result |= Modifiers.Partial; break;
					case SyntaxKind.AsyncKeyword: result |= Modifiers.Async; break;
					case SyntaxKind.WithEventsKeyword: result |= Modifiers.WithEvents; break;
					case SyntaxKind.OverloadsKeyword: result |= Modifiers.Overloads; break;
					case SyntaxKind.DefaultKeyword: result |= Modifiers.Default; break;
				}
			}
			return result;
		}
	}
}
