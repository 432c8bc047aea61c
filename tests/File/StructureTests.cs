/*
 * Covers the structure comparison pipeline. Parsers turn text into CodeElement trees of typed,
 * named elements with zero-based, end-exclusive line scopes. ElementLinker maps source elements to
 * target elements, ElementMover marks reordered members, StructureDiffBuilder pairs their scopes,
 * and the text engine plus StatePropagator fill in comparison states. Find and Tree let a test
 * locate an element and assert a whole subtree as one string. Further tests check the VB,
 * JavaScript, Java and XML parsers, lexical tokens under the ignore options, and how external
 * parser lines are read by tag key.
 */
using System.Collections.Generic;
using System.Linq;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Xunit;

namespace Devart.Tests.Files
{
    [Collection("FileCompare")]
    public class StructureTests
    {
        /// <summary>
        /// Shape declares Area before Draw, and width starts at 10.
        /// </summary>
        const string SourceCs = @"using System;

namespace Sample
{
    public class Shape
    {
        private int width = 10, height;

        public int Area()
        {
            return width * height;
        }

        public void Draw(string canvas)
        {
            Console.WriteLine(canvas);
        }
    }
}
";
        /// <summary>
        /// Compared with SourceCs, Draw and Area swap places, width starts at 12 and Draw prints a
        /// prefixed text. So Area is moved but its body is unchanged, while Draw is both moved and
        /// modified.
        /// </summary>
        const string TargetCs = @"using System;

namespace Sample
{
    public class Shape
    {
        private int width = 12, height;

        public void Draw(string canvas)
        {
            Console.WriteLine(""on "" + canvas);
        }

        public int Area()
        {
            return width * height;
        }
    }
}
";

        /// <summary>
        /// Search is depth-first and pre-order, starting with the element itself. The lazy
        /// FirstOrDefault stops at the first child subtree that yields a match, and the result is
        /// null when no element has the name.
        /// </summary>
        static CodeElement Find(CodeElement element, string name)
        {
            if (element.Description.Name == name)
                return element;
            return element.Children.Select(c => Find(c, name)).FirstOrDefault(c => c != null);
        }

        static string Tree(CodeElement element)
        {
            // Leaf elements print as "Type:Name@start-end". An element with children adds the
            // children's strings, separated by spaces, in parentheses.
            return element.Description.Type + ":" + element.Description.Name + "@" + element.Scope.StartLine + "-" + element.Scope.EndLine
                + (element.Children.Count > 0 ? "(" + string.Join(" ", element.Children.Select(Tree)) + ")" : string.Empty);
        }

        [Fact]
        public void CSharpMembersAreParsedLinkedComparedAndTheMovedOneIsMarked()
        {
            using (var host = new FileCompareHost())
            {
                var control = host.Open(host.Write("a.cs", SourceCs), host.Write("b.cs", TargetCs));
                var sourceParser = new CSharpStructureParser(SourceCs, control, host.Unit(UnitIndex.First));
                CodeElement source = sourceParser.GetCodeTree();
                CodeElement target = new CSharpStructureParser(TargetCs, control, host.Unit(UnitIndex.Second)).GetCodeTree();

                Assert.Equal("Class:Shape@4-18(Field:width@6-7 Field:height@6-7 Method:Area@8-12 Method:Draw@13-17)",
                    Tree(Find(source, "Shape")));
                // asked again, the parser gives the same tree
                string tree = Tree(source);
                Assert.Equal(tree, Tree(sourceParser.GetCodeTree()));

                CodeElementMap map = ElementLinker.Link(source, target, 150);
                ElementMover.Process(source, map);
                // Draw in the source maps to Draw in the target even though it moved from the
                // second method to the first.
                Assert.Same(Find(target, "Draw"), map.GetMappedElement(Find(source, "Draw"), true));
                // Either member of the swapped pair may be the one marked as moved, so the
                // assertion accepts both.
                Assert.True(Find(source, "Area").IsMoved || Find(source, "Draw").IsMoved);

                List<StructureResult> results = StructureDiffBuilder.BuildResults(source, target,
                    StringSplitHelper.GetLines(SourceCs), StringSplitHelper.GetLines(TargetCs), map);
                Assert.Contains(results, r => r.SourceScope.StartLine == 13 && r.TargetScope.StartLine == 8);

                // the engine fills the pairs' states, which go up the trees as CodeComparer does it
                new FastTextCompareEngine().CompareTexts(StringSplitHelper.GetLines(SourceCs), StringSplitHelper.GetLines(TargetCs),
                    results, new TextLexicalParser(), new TextLexicalParser());
                // States go up from the leaves. Area's unchanged lines leave it Identical, while
                // the added "on " text makes Draw Modified.
                StatePropagator.PropagateState(source, ComparisonState.None);
                Assert.Equal(ComparisonState.Identical, Find(source, "Area").ComparisonState);
                Assert.Equal(ComparisonState.Modified, Find(source, "Draw").ComparisonState);
            }
        }

        [Fact]
        public void TwoLargeVersionsOfAClassWithNoMemberInCommonAreLinkedWithoutHanging()
        {
            using (var host = new FileCompareHost())
            {
                // More members on each side than the threshold, and none of them can pair.
                string fields = "class Big\n{\n" + string.Concat(Enumerable.Range(0, 160).Select(i => "    int f" + i + ";\n")) + "}\n";
                // The source has 160 fields f0 to f159 and the target has 160 methods m0 to m159,
                // so no name or kind matches across the sides.
                string methods = "class Big\n{\n" + string.Concat(Enumerable.Range(0, 160).Select(i => "    void m" + i + "() { }\n")) + "}\n";
                var control = host.Open(host.Write("a.cs", fields), host.Write("b.cs", methods));
                CodeElement source = new CSharpStructureParser(fields, control, host.Unit(UnitIndex.First)).GetCodeTree();
                CodeElement target = new CSharpStructureParser(methods, control, host.Unit(UnitIndex.Second)).GetCodeTree();

                // Linking runs on a pool thread with a 30-second wait, so a hang fails the
                // assertion instead of stalling the test run.
                var link = System.Threading.Tasks.Task.Run(() => ElementLinker.Link(source, target, 150));
                Assert.True(link.Wait(System.TimeSpan.FromSeconds(30)));
            }
        }

        [Fact]
        public void VisualBasicJavaAndJavaScriptFilesGiveTheirMembers()
        {
            using (var host = new FileCompareHost())
            {
                string vb = "Imports System\nModule Tools\n    Sub Run(ByVal x As Integer)\n    End Sub\n    Private count As Integer\nEnd Module\n";
                string js = "var total = 0;\nfunction add(a, b) {\n  function inner() {}\n  return a + b;\n}\nclass Box {\n  get size() { return 1; }\n}\n";
                var control = host.Open(host.Write("a.vb", vb), host.Write("b.js", js));

                // The same CSharpStructureParser class yields the tree for the .vb text. The
                // module comes back as a Class element whose description is static, and the
                // Imports line comes back as an Import element at 0-1.
                CodeElement vbTree = new CSharpStructureParser(vb, control, host.Unit(UnitIndex.First)).GetCodeTree();
                Assert.Equal("Import:System@0-1 Class:Tools@1-6(Method:Run@2-4 Field:count@4-5)",
                    string.Join(" ", vbTree.Children.Select(Tree)));
                Assert.True(((ClassDescription)Find(vbTree, "Tools").Description).IsStatic);

                // The top-level var becomes a Field and functions become Methods, with the nested
                // function as a child. The getter inside the class becomes a Property.
                CodeElement jsTree = new SyntaxTreeStructureParser(js, control, host.Unit(UnitIndex.Second)).GetCodeTree();
                Assert.Equal("Field:total@0-1 Method:add@1-5(Method:inner@2-3) Class:Box@5-8(Property:size@6-7)",
                    string.Join(" ", jsTree.Children.Select(Tree)));

                string java = "package app;\npublic class Box extends Base {\n  private int size;\n  @Override\n  public int get(int i) { return size; }\n}\n";
                // The control is reopened on two .java files before Java text is parsed for the
                // first unit.
                control = host.Open(host.Write("Box.java", java), host.Write("Box2.java", java));
                CodeElement javaTree = new SyntaxTreeStructureParser(java, control, host.Unit(UnitIndex.First)).GetCodeTree();
                Assert.Equal("Namespace:app@0-1 Class:Box@1-6(Field:size@2-3 Method:get@3-5)",
                    string.Join(" ", javaTree.Children.Select(Tree)));
                // The annotation line falls inside get's scope (3-5) and marks the method as an
                // override.
                Assert.True(((MethodDescription)Find(javaTree, "get").Description).IsOverride);
            }
        }

        [Fact]
        public void XmlFilesAreRecognisedAndTheirElementsParsed()
        {
            using (var host = new FileCompareHost())
            {
                string xml = "<?xml version=\"1.0\"?>\n<root>\n  <item id=\"1\">a</item>\n  <other/>\n</root>\n";
                string xmlFile = host.Write("a.xml", xml);
                // The check reads the file at the given path. A text file holding plain words is
                // not taken as XML.
                Assert.True(XmlChecker.IsContentXmlFile(xmlFile));
                Assert.False(XmlChecker.IsContentXmlFile(host.Write("b.txt", "just text\n")));

                var control = host.Open(xmlFile, host.Write("b.xml", xml));
                CodeElement tree = new XmlStructureParser(xml, control, host.Unit(UnitIndex.First)).GetCodeTree();
                // Only the child elements of root are listed, in document order; the id attribute
                // does not appear among them.
                Assert.Equal(new[] { "item", "other" }, Find(tree, "root").Children.Select(c => c.Description.Name).ToArray());
            }
        }

        [Fact]
        public void CodeTokensFollowTheIgnoreCommentsAndCaseOptions()
        {
            using (var host = new FileCompareHost())
            {
                var control = host.Open(host.Write("a.cs", "int X; // note\n"), host.Write("b.cs", "int x;\n"));
                IWrappedParser parser = new CodeCompareLexicalParser(control, host.Unit(UnitIndex.First)).CreateLexicalParser("int X; // note\n");
                // Both ignore options are set before the first NextToken, so "X" comes back as "x"
                // and the comment comes back as white space.
                parser.Options = new CodeLexicalParserOptions { IgnoreComments = true, IgnoreCase = true };
                var tokens = new List<string>();
                while (parser.NextToken())
                    tokens.Add(parser.TokenType + ":" + parser.Token);
                // spaces still count (as delimiters); the comment is passed over as white space
                Assert.Equal(new[] { "Keyword:int", "Delimiter: ", "Identifier:x", "Delimiter:;", "Delimiter: ", "WhiteSpace:// note" }, tokens);
            }
        }

        [Fact]
        public void ExternalParserLinesAreReadByTheirTagKeys()
        {
            // The line is the name followed by tab-separated "key:value" tags. The one-based
            // line:14 reads as 13, and the parameter's default value is dropped, leaving type and
            // name.
            var info = new ElementInfoParser("Draw\tkind:method\tline:14\taccess:protected\tsignature:(int x, string name = \"a\")");
            Assert.Equal("method", info.GetKind());
            Assert.Equal(13, info.GetLineNumber());
            Assert.Equal(AccessType.Protected, info.GetAccessType());
            Assert.Equal(new[] { new Parameter("int", "x"), new Parameter("string", "name") }, info.GetParameters());
        }
    }
}
