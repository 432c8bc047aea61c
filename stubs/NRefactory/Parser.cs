// Stand-in for ICSharpCode.NRefactory 4.x: SupportedLanguage, Location, ParserFactory, IParser and
// the parser's error list. The text is parsed by Roslyn (Microsoft.CodeAnalysis.CSharp /
// .VisualBasic) and its declarations are turned into the old Ast node types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.NRefactory.Ast;
using ICSharpCode.NRefactory.Parser;
using Microsoft.CodeAnalysis;

namespace ICSharpCode.NRefactory
{
	public enum SupportedLanguage
	{
		CSharp,
		VBNet
	}

	/// <summary>
	/// A position in the text, 1-based like the old parser's (Column = X, Line = Y).
	/// </summary>
	public struct Location : IComparable<Location>
	{
		public static readonly Location Empty = new Location(0, 0);

		public Location(int column, int line)
		{
			X = column;
			Y = line;
		}

		public int X { get; set; }
		public int Y { get; set; }
		public int Column { get { return X; } }
		public int Line { get { return Y; } }
		public bool IsEmpty { get { return X <= 0 && Y <= 0; } }

		public int CompareTo(Location other)
		{
			return Y != other.Y ? Y.CompareTo(other.Y) : X.CompareTo(other.X);
		}

		public override string ToString()
		{
			return string.Format("(Line {0}, Col {1})", Y, X);
		}
	}

	public interface IParser : IDisposable
	{
		Errors Errors { get; }
		CompilationUnit CompilationUnit { get; }
		bool ParseMethodBodies { get; set; }
		void Parse();
	}

	public static class ParserFactory
	{
		public static IParser CreateParser(SupportedLanguage language, TextReader textReader)
		{
			if (textReader == null)
				throw new ArgumentNullException("textReader");
			return new RoslynParser(language, textReader);
		}
	}

	/// <summary>
	/// Reads the whole text on Parse, parses it with Roslyn and builds the declaration tree.
	/// Method bodies are never put into the tree (ParseMethodBodies only is kept for the caller).
	/// </summary>
	sealed class RoslynParser : IParser
	{
		readonly SupportedLanguage language;
		TextReader reader;
		readonly Errors errors = new Errors();
		CompilationUnit compilationUnit;

		public RoslynParser(SupportedLanguage language, TextReader reader)
		{
			this.language = language;
			this.reader = reader;
			ParseMethodBodies = true;
		}

		public Errors Errors { get { return errors; } }
		public CompilationUnit CompilationUnit { get { return compilationUnit; } }
		public bool ParseMethodBodies { get; set; }

		public void Parse()
		{
			string text = reader.ReadToEnd();
			SyntaxTree tree = language == SupportedLanguage.CSharp
				? Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(text)
				: Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(text);
			foreach (Diagnostic d in tree.GetDiagnostics().Where(d => d.Severity == DiagnosticSeverity.Error))
			{
				var pos = d.Location.GetLineSpan().StartLinePosition;
				errors.Add(pos.Line + 1, pos.Character + 1, d.GetMessage());
			}
			compilationUnit = language == SupportedLanguage.CSharp
				? CSharpAstBuilder.Build(tree)
				: VBAstBuilder.Build(tree);
		}

		public void Dispose()
		{
			reader = null;
		}

		internal static Location Start(SyntaxNode node)
		{
			var p = node.GetLocation().GetLineSpan().StartLinePosition;
			return new Location(p.Character + 1, p.Line + 1);
		}

		internal static Location End(SyntaxNode node)
		{
			var p = node.GetLocation().GetLineSpan().EndLinePosition;
			return new Location(p.Character + 1, p.Line + 1);
		}

		internal static Location Start(SyntaxToken token)
		{
			var p = token.GetLocation().GetLineSpan().StartLinePosition;
			return new Location(p.Character + 1, p.Line + 1);
		}

		/// <summary>A variable of the field, with its initializer text when it has one.</summary>
		internal static void AddVariable(FieldDeclaration field, string name, SyntaxNode initializer, TypeReference type, SyntaxNode source)
		{
			var variable = Place(new VariableDeclaration(name, initializer != null ? new Expression(initializer.ToString()) : null, type), source);
			variable.Parent = field;
			field.Fields.Add(variable);
		}

		internal static T Place<T>(T node, SyntaxNode source) where T : AbstractNode
		{
			node.StartLocation = Start(source);
			node.EndLocation = End(source);
			return node;
		}
	}
}

namespace ICSharpCode.NRefactory.Parser
{
	/// <summary>
	/// Syntax errors found by the parser.
	/// </summary>
	public class Errors
	{
		readonly List<string> messages = new List<string>();

		public int Count { get { return messages.Count; } }

		public string ErrorOutput { get { return string.Join(Environment.NewLine, messages); } }

		internal void Add(int line, int column, string message)
		{
			messages.Add(string.Format("-- line {0} col {1}: {2}", line, column, message));
		}
	}
}
