/*
 * Pairs the children of a source tree and a target tree into a tree of FolderComparerResult nodes,
 * then assigns each node a comparison state from the bottom up. RunComparison chains the stages in
 * order: PrepareTrees builds both roots, CompareRoots matches children and raises
 * RefreshTreeCompleted, and CompleteComparison computes states and raises CompareCompleted.
 * CompareNodeCompleted fires once for each node as its state is settled. File states come from
 * size, then date, then content through the two IFileSystemAccess objects. Options are read from
 * the control on every call, not cached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.FolderCompare;
using Devart.Shell.Compare;

internal sealed class FolderCompareEngine
{
	private readonly FolderCompareControl _control;
	private readonly ITreeProvider sourceProvider;
	private readonly ITreeProvider targetProvider;
	/// <summary>
	/// These reach the source and target sides for availability checks, length and date checks, and
	/// opening streams. They are used even when no tree providers were given.
	/// </summary>
	private readonly IFileSystemAccess _nodeInfoProviderSource;
	private readonly IFileSystemAccess _nodeInfoProviderTarget;
	/// <summary>
	/// Handler lists are changed only through the Add/Remove methods below, which swap them with
	/// CompareExchange. They are raised by the private *Event methods.
	/// </summary>
	private EventHandler<FCCompareNodeCompletedEventArgs> CompareNodeCompleted;
	private EventHandler<FCCompareCompletedEventArgs> CompareCompleted;
	private EventHandler<FCRefreshTreeCompletedEventArgs> RefreshTreeCompleted;

	/// <summary>
	/// Both tree providers are null here, so PrepareTrees returns two null roots for engines built
	/// this way.
	/// </summary>
	public FolderCompareEngine(FolderCompareControl control, IFileSystemAccess nodeInfoProviderSource, IFileSystemAccess nodeInfoProviderTarget)
		: this(control, null, null, nodeInfoProviderSource, nodeInfoProviderTarget)
	{
	}

	public FolderCompareEngine(FolderCompareControl control, ITreeProvider source, ITreeProvider target, IFileSystemAccess nodeInfoProviderSource, IFileSystemAccess nodeInfoProviderTarget)
	{
		_control = control;
		sourceProvider = source;
		targetProvider = target;
		_nodeInfoProviderSource = nodeInfoProviderSource;
		_nodeInfoProviderTarget = nodeInfoProviderTarget;
	}

	private FolderCompareOptions GetOptions()
	{
		return _control.Options;
	}

	/// <summary>
	/// A null provider leaves its root null. Each provider receives the current options when its
	/// tree is built.
	/// </summary>
	public void PrepareTrees(out CompareNode sourceRoot, out CompareNode targetRoot)
	{
		sourceRoot = null;
		targetRoot = null;

		if (sourceProvider != null)
		{
			sourceRoot = sourceProvider.PrepareTree(GetOptions());
		}
		if (targetProvider != null)
		{
			targetRoot = targetProvider.PrepareTree(GetOptions());
		}
	}

	/// <summary>
	/// Builds the whole result tree before any state is computed. Every node starts as Unknown, so
	/// RefreshTreeCompleted sees the structure with no verdicts.
	/// </summary>
	public FolderComparerResult CompareRoots(CompareNode sourceRoot, CompareNode targetRoot)
	{
		FolderComparerResult result = new FolderComparerResult(sourceRoot, targetRoot, ComparisonState.Unknown);


		bool modified;
		// The flag that says whether the subtree holds any file is not needed here. The root
		// itself is kept even when empty folders are hidden.
		AddNodes(result, out modified);

		RefreshTreeCompletedEvent(result);

		return result;
	}

	/// <summary>
	/// When forceCompare is false, files that already carry a state keep it. Only Unknown files are
	/// compared again.
	/// </summary>
	public FolderComparerResult CompleteComparison(FolderComparerResult root, bool forceCompare)
	{
		CompareNodeWithoutStreams(root, forceCompare);

		CompareCompletedEvent(root);

		return root;
	}

	/// <summary>
	/// An exception from any stage stops the run. It is handed to SafeInvoker.BeginInvoke for the
	/// control's OnOperationFailed and is not rethrown.
	/// </summary>
	public void RunComparison()
	{
		try
		{
			CompareNode source;
			CompareNode target;
			PrepareTrees(out source, out target);
			FolderComparerResult result = CompareRoots(source, target);
			CompleteComparison(result, true);
		}
		catch (Exception ex)
		{
			SafeInvoker.BeginInvoke(new Action<Exception>(e => _control.OnOperationFailed(e)), ex);
		}
	}

	/// <summary>
	/// Re-evaluates the given subtree with forced file comparison, without rebuilding its children
	/// or raising CompareCompleted.
	/// </summary>
	public void RefreshResult(FolderComparerResult node)
	{
		CompareNodeWithoutStreams(node, true);
	}

	/// <summary>
	/// Here, modified reports whether the subtree holds at least one file: a file pair counts as
	/// true, and a folder is true when any matched or one-sided descendant holds a file.
	/// </summary>
	private void AddNodes(FolderComparerResult node, out bool modified)
	{
		if (!node.IsFolder)
		{
			modified = true;
			return;
		}

		// A folder result casts its present sides to IFolderNode. Copying the children into lists
		// lets matched entries be removed without touching the trees.
		modified = false;

		List<CompareNode> sourceNodes = new List<CompareNode>();
		if (node.SourceNode != null)
		{
			sourceNodes.AddRange(((IFolderNode)node.SourceNode).Children);
		}

		List<CompareNode> targetNodes = new List<CompareNode>();
		if (node.TargetNode != null)
		{
			targetNodes.AddRange(((IFolderNode)node.TargetNode).Children);
		}

		// Example: source children [a, b, c] and target children [b, d]. At i=1, b matches and
		// both lists shrink to [a, c] and [d]. The i-- then moves the loop on to c. Afterwards a
		// and c are added as only-in-source and d as only-in-target.
		for (int i = 0; i < sourceNodes.Count; i++)
		{
			CompareNode sourceChild = sourceNodes[i];

			// Matching relies on CompareNode's == operator applied to a source node and a target
			// node.
			CompareNode targetChild = Find(targetNodes, sourceChild);
			if (targetChild != null)
			{
				bool modifiedChild;
				FolderComparerResult equalNodes = new FolderComparerResult(sourceChild, targetChild, ComparisonState.Unknown);
				AddNodes(equalNodes, out modifiedChild);
				modified = modified || modifiedChild;

				// When empty folders are hidden, a pair is added only when it holds a file.
				if (!GetOptions().IsHideEmptyFolders || modifiedChild)
				{
					node.Add(equalNodes);
				}

				sourceNodes.Remove(sourceChild);
				targetNodes.Remove(targetChild);

				// Removing the current item shifts the next one into index i, so stepping back
				// keeps it from being skipped.
				i--;
			}
		}

		// Whatever is left unmatched on either side exists on that side only and is added with its
		// whole subtree.
		bool modifiedOnly;
		foreach (CompareNode child in sourceNodes)
		{
			AddOneSidedSubtree(node, child, true, out modifiedOnly);
			modified = modified || modifiedOnly;
		}
		foreach (CompareNode child in targetNodes)
		{
			AddOneSidedSubtree(node, child, false, out modifiedOnly);
			modified = modified || modifiedOnly;
		}
	}

	/// <summary>
	/// Adds node and its whole subtree under parent as only-in-source when isSource is true,
	/// otherwise as only-in-target. hasFiles is true when the subtree holds at least one file.
	/// </summary>
	private void AddOneSidedSubtree(FolderComparerResult parent, CompareNode node, bool isSource, out bool hasFiles)
	{
		// Files set this flag to true. Folders take it from any descendant, so a chain of folders
		// with no files reports false.
		hasFiles = false;

		if (node is IFolderNode)
		{
			FolderComparerResult folder = null;
			if (isSource)
			{
				folder = new FolderComparerResult(node, null, ComparisonState.OnlyInSource);
			}
			else
			{
				folder = new FolderComparerResult(null, node, ComparisonState.OnlyInTarget);
			}

			bool childHasFiles;
			foreach (CompareNode child in ((IFolderNode)node).Children)
			{
				AddOneSidedSubtree(folder, child, isSource, out childHasFiles);
				hasFiles = hasFiles || childHasFiles;
			}

			// The folder's children are attached to it before this check. A hidden empty folder
			// takes its empty subfolders out of the result with it.
			if (!GetOptions().IsHideEmptyFolders || hasFiles)
			{
				parent.Add(folder);
			}
		}
		else if (node is IFileNode)
		{
			hasFiles = true;
			if (isSource)
			{
				parent.Add(new FolderComparerResult(node, null, ComparisonState.OnlyInSource));
			}
			else
			{
				parent.Add(new FolderComparerResult(null, node, ComparisonState.OnlyInTarget));
			}
		}
	}

	/// <summary>
	/// Linear search, so matching a folder's children costs time proportional to the product of the
	/// two child counts.
	/// </summary>
	private CompareNode Find(List<CompareNode> nodes, CompareNode child)
	{
		foreach (CompareNode node in nodes)
		{
			if (node == child)
			{
				return node;
			}
		}
		return null;
	}

	/// <summary>
	/// Recurses in post-order: children get their states and events before their parent. The state
	/// of a one-sided node is fixed from whichever side is present, and its subtree is not visited.
	/// </summary>
	private void CompareNodeWithoutStreams(FolderComparerResult root, bool forceCompare)
	{
		if (root.SourceNode != null && root.TargetNode == null)
		{
			root.State = ComparisonState.OnlyInSource;
		}

		if (root.SourceNode == null && root.TargetNode != null)
		{
			root.State = ComparisonState.OnlyInTarget;
		}

		if (root.State == ComparisonState.OnlyInSource || root.State == ComparisonState.OnlyInTarget)
		{
			CompareNodeCompletedEvent(root);
			return;
		}

		if (root.IsFolder)
		{
			ComparisonState state = ComparisonState.Unknown;

			bool modified = false;
			// State ends as the last child's state. Modified becomes true once two consecutive
			// children differ, unless the earlier of the two is Unknown. For example, [Identical,
			// OnlyInSource] gives Modified.
			foreach (FolderComparerResult node in root)
			{
				CompareNodeWithoutStreams(node, forceCompare);

				if (!modified && state != ComparisonState.Unknown && state != node.State)
				{
					modified = true;
				}

				state = node.State;
			}

			// Reached for a folder with no children, or when the last child is Unknown and no
			// difference was seen. Availability on each side then decides the result, and a folder
			// present on both sides counts as Identical.
			if (!modified && state == ComparisonState.Unknown)
			{
				bool sourceAvailable = _nodeInfoProviderSource.IsNodeAvailable(root.SourceNode);
				bool targetAvailable = _nodeInfoProviderTarget.IsNodeAvailable(root.TargetNode);
				if (!sourceAvailable && targetAvailable)
				{
					state = ComparisonState.OnlyInTarget;
				}
				else if (sourceAvailable && !targetAvailable)
				{
					state = ComparisonState.OnlyInSource;
				}
				else
				{
					state = ComparisonState.Identical;
				}
			}

			// A folder whose children all exist on one side is still present on the other side. So
			// the folder as a whole is Modified, not one-sided.
			if ((state == ComparisonState.OnlyInSource && _nodeInfoProviderTarget.IsNodeAvailable(root.TargetNode))
				|| (state == ComparisonState.OnlyInTarget && _nodeInfoProviderSource.IsNodeAvailable(root.SourceNode)))
			{
				root.State = ComparisonState.Modified;
			}
			else
			{
				root.State = modified ? ComparisonState.Modified : state;
			}
		}
		else if (forceCompare || root.State == ComparisonState.Unknown)
		{
			// Both sides are present here, because one-sided nodes returned earlier. The null
			// checks in GetStateNodeFile guard any direct use.
			root.State = GetStateNodeFile(root.SourceNode, root.TargetNode);
		}

		CompareNodeCompletedEvent(root);
	}

	/// <summary>
	/// Any check that cannot be completed yields Unknown at once. Differing size or date alone does
	/// not settle the result: content is then compared, and its result decides.
	/// </summary>
	private ComparisonState GetStateNodeFile(CompareNode nodeSource, CompareNode nodeTarget)
	{
		if (nodeSource == null)
		{
			throw new ArgumentNullException(SRCommon.nodeSourceCantBeNull);
		}

		if (nodeTarget == null)
		{
			throw new ArgumentNullException(SRCommon.nodeTargetCantBeNull);
		}

		ComparisonState byLength = CompareByLength(nodeSource, nodeTarget);
		if (byLength == ComparisonState.Unknown)
		{
			return ComparisonState.Unknown;
		}

		ComparisonState byDate = CompareByDate(nodeSource, nodeTarget);
		if (byDate == ComparisonState.Unknown)
		{
			return ComparisonState.Unknown;
		}

		bool equal = (byLength == ComparisonState.Identical && byDate == ComparisonState.Identical);
		// Example: equal sizes and dates 10 seconds apart make equal false, so content is read. If
		// the content matches, the result is Identical. With equal size and date and the option
		// off, no stream is opened.
		if (!equal || GetOptions().CompareContentIfSizesAndDatesEqual)
		{
			ComparisonState byContent = CompareByContentStream(nodeSource, nodeTarget);
			if (byContent == ComparisonState.Unknown)
			{
				return ComparisonState.Unknown;
			}
			equal = (byContent == ComparisonState.Identical);
		}

		if (!equal)
		{
			return ComparisonState.Modified;
		}
		return ComparisonState.Identical;
	}

	private ComparisonState CompareByLength(CompareNode nodeSource, CompareNode nodeTarget)
	{
		// The `as` cast passes null for a node that is not an IFileNode. The provider's check
		// decides whether a length can be used.
		if (!((INodeInfoProvider)_nodeInfoProviderSource).CheckFileNodeLength(nodeSource as IFileNode))
		{
			return ComparisonState.Unknown;
		}

		if (!((INodeInfoProvider)_nodeInfoProviderTarget).CheckFileNodeLength(nodeTarget as IFileNode))
		{
			return ComparisonState.Unknown;
		}

		if (((IFileNode)nodeSource).Length != ((IFileNode)nodeTarget).Length)
		{
			return ComparisonState.Modified;
		}

		return ComparisonState.Identical;
	}

	private ComparisonState CompareByDate(CompareNode nodeSource, CompareNode nodeTarget)
	{
		if (!((INodeInfoProvider)_nodeInfoProviderSource).CheckNodeModifiedDate(nodeSource))
		{
			return ComparisonState.Unknown;
		}

		if (!((INodeInfoProvider)_nodeInfoProviderTarget).CheckNodeModifiedDate(nodeTarget))
		{
			return ComparisonState.Unknown;
		}

		// The difference is truncated to whole seconds before the test. A 2.9 second gap becomes 2
		// and counts as Identical; a 3.0 second gap counts as Modified.
		if ((int)Math.Abs(nodeSource.ModifiedDate.Subtract(nodeTarget.ModifiedDate).TotalSeconds) > 2)
		{
			return ComparisonState.Modified;
		}

		return ComparisonState.Identical;
	}

	/// <summary>
	/// The stream must support seeking, because Position is reset after encoding detection. A
	/// nonzero skip selects the detected encoding; otherwise StreamReader's default encoding and
	/// byte-order-mark detection apply.
	/// </summary>
	private StreamReader GetCrossPlatformStreamReader(Stream stream)
	{
		int skip;
		System.Text.Encoding enc;
		StreamCompareHelper.GetEncoding(stream, out enc, out skip);
		stream.Position = 0; // encoding detection move stream position
		return skip != 0 ? new StreamReader(stream, enc) : new StreamReader(stream);
	}

	/// <summary>
	/// Returns true with the next normalized line, or true with null at end of stream. It returns
	/// false when the stream does not read as text.
	/// </summary>
	private bool ReadRulesBasedFileString(StreamReader sr, out string result)
	{
		bool ignoreSpaces = GetOptions().CompareContentRulesBasedIgnoreSpaces;
		bool ignoreLineBreaks = GetOptions().CompareContentRulesBasedIgnoreLineBreaks;
		bool ignoreCase = GetOptions().CompareContentRulesBasedIgnoreCase;

		result = null;
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		while (sr.EndOfStream == false)
		{
			string line;
			try
			{
				line = sr.ReadLine();
			}
			catch
			{
				return false; // not text file
			}
			int whitespaceCount = 0;
			int freakCount = 0;
			// Control characters other than whitespace are counted per line. One such character is
			// tolerated, and a second marks the file as not text.
			for (int i = 0; i < line.Length; i++)
			{
				char ch = line[i];
				bool whitespace = Char.IsWhiteSpace(ch);
				if (whitespace)
				{
					whitespaceCount++;
					if (ignoreSpaces)
					{
						continue; // don't append char
					}
				}
				else if (ch < ' ')
				{
					freakCount++;
					if (freakCount > 1)
					{
						return false; // not text file
					}
				}
				// ToLowerInvariant makes case folding independent of the current culture. For
				// example, " Foo Bar" with spaces and case ignored becomes "foobar".
				if (ignoreCase)
				{
					builder.Append(Char.ToLowerInvariant(ch));
				}
				else
				{
					builder.Append(ch);
				}
			}
			// Only blank or all-whitespace lines (length 0 included) are dropped. Line contents
			// are still compared one line at a time and are never joined.
			if (ignoreLineBreaks)
			{
				if (whitespaceCount >= line.Length) // empty/whitespace line
				{
					builder.Length = 0;
					continue;
				}
			}
			result = builder.ToString();
			return true;
		}
		return true;
	}

	/// <summary>
	/// Lines are compared pair by pair after normalization. A file that ends early yields null
	/// against a string, which counts as Modified. The loop ends with Identical only when both
	/// sides run out together.
	/// </summary>
	private ComparisonState CompareByContentStreamRulesBased(Stream sourceStream, Stream targetStream)
	{
		StreamReader sourceStreamReader = GetCrossPlatformStreamReader(sourceStream);
		StreamReader targetStreamReader = GetCrossPlatformStreamReader(targetStream);

		string source, target;
		do
		{
			if (!ReadRulesBasedFileString(sourceStreamReader, out source))
			{
				return ComparisonState.Unknown;
			}
			if (!ReadRulesBasedFileString(targetStreamReader, out target))
			{
				return ComparisonState.Unknown;
			}
			if (source != target)
			{
				return ComparisonState.Modified;
			}
		}
		while (source != null && target != null);
		return ComparisonState.Identical;
	}

	private ComparisonState CompareByContentStream(CompareNode nodeSource, CompareNode nodeTarget)
	{
		Stream sourceStream;
		Stream targetStream;

		// Binary mode skips the text rules. Text mode falls back to a byte comparison only when
		// either file does not read as text.
		bool isBinary = GetOptions().CompareContentMode == CompareContentMode.Binary;
		try
		{
			// The nested try/finally blocks dispose the source stream even when opening the target
			// throws.
			sourceStream = _nodeInfoProviderSource.OpenRead(NodePath.FromNode(nodeSource));
			try
			{
				targetStream = _nodeInfoProviderTarget.OpenRead(NodePath.FromNode(nodeTarget));
				try
				{
					// If either side opens as null, the method leaves the try block and returns
					// Unknown.
					if (sourceStream != null && targetStream != null)
					{
						if (!isBinary)
						{
							ComparisonState rulesBased = CompareByContentStreamRulesBased(sourceStream, targetStream);
							if (rulesBased != ComparisonState.Unknown) // if stream is not text try binary check
							{
								return rulesBased;
							}
							// The readers have already consumed the streams, so both are rewound
							// before the byte comparison.
							sourceStream.Position = 0;
							targetStream.Position = 0;
						}
						if (StreamCompareHelper.Compare(sourceStream, targetStream))
						{
							return ComparisonState.Identical;
						}
						return ComparisonState.Modified;
					}
				}
				finally
				{
					if (targetStream != null)
					{
						targetStream.Dispose();
					}
				}
			}
			finally
			{
				if (sourceStream != null)
				{
					sourceStream.Dispose();
				}
			}
		}
		catch (UnauthorizedAccessException)
		{
		}
		catch (IOException)
		{
		}
		// Reached when a stream is null or access or I/O fails. Unknown leaves the file unsettled,
		// so a later non-forced comparison will try it again.
		return ComparisonState.Unknown;
	}

	/// <summary>
	/// The three raise methods check the field and then invoke it. The event args wrap the node
	/// whose work has just finished.
	/// </summary>
	private void CompareNodeCompletedEvent(FolderComparerResult node)
	{
		if (CompareNodeCompleted != null)
		{
			CompareNodeCompleted(this, new FCCompareNodeCompletedEventArgs(node));
		}
	}

	private void CompareCompletedEvent(FolderComparerResult node)
	{
		if (CompareCompleted != null)
		{
			CompareCompleted(this, new FCCompareCompletedEventArgs(node));
		}
	}

	private void RefreshTreeCompletedEvent(FolderComparerResult node)
	{
		if (RefreshTreeCompleted != null)
		{
			RefreshTreeCompleted(this, new FCRefreshTreeCompletedEventArgs(node));
		}
	}

	public void AddNodeCompletedHandler(EventHandler<FCCompareNodeCompletedEventArgs> eh)
	{
		EventHandler<FCCompareNodeCompletedEventArgs> oldCompareNodeCompleted = CompareNodeCompleted;
		EventHandler<FCCompareNodeCompletedEventArgs> newCompareNodeCompleted;
		do
		{
			// Lock-free update: the current list is read again on each pass, and the combined list
			// is stored only if no other thread changed the field meanwhile. Otherwise the loop
			// retries. The same pattern is used by every Add and Remove method below.
			oldCompareNodeCompleted = CompareNodeCompleted;
			newCompareNodeCompleted = (EventHandler<FCCompareNodeCompletedEventArgs>)System.Delegate.Combine(oldCompareNodeCompleted, eh);
		}
		while (System.Threading.Interlocked.CompareExchange(ref CompareNodeCompleted, newCompareNodeCompleted, oldCompareNodeCompleted) != oldCompareNodeCompleted);
	}

	public void RemoveNodeCompletedHandler(EventHandler<FCCompareNodeCompletedEventArgs> eh)
	{
		EventHandler<FCCompareNodeCompletedEventArgs> oldCompareNodeCompleted = CompareNodeCompleted;
		EventHandler<FCCompareNodeCompletedEventArgs> newCompareNodeCompleted;
		do
		{
			oldCompareNodeCompleted = CompareNodeCompleted;
			newCompareNodeCompleted = (EventHandler<FCCompareNodeCompletedEventArgs>)System.Delegate.Remove(oldCompareNodeCompleted, eh);
		}
		while (System.Threading.Interlocked.CompareExchange(ref CompareNodeCompleted, newCompareNodeCompleted, oldCompareNodeCompleted) != oldCompareNodeCompleted);
	}

	public void AddCompareCompletedHandler(EventHandler<FCCompareCompletedEventArgs> eh)
	{
		EventHandler<FCCompareCompletedEventArgs> oldCompareCompleted = CompareCompleted;
		EventHandler<FCCompareCompletedEventArgs> newCompareCompleted;
		do
		{
			oldCompareCompleted = CompareCompleted;
			newCompareCompleted = (EventHandler<FCCompareCompletedEventArgs>)System.Delegate.Combine(oldCompareCompleted, eh);
		}
		while (System.Threading.Interlocked.CompareExchange(ref CompareCompleted, newCompareCompleted, oldCompareCompleted) != oldCompareCompleted);
	}

	public void RemoveCompareCompletedHandler(EventHandler<FCCompareCompletedEventArgs> eh)
	{
		EventHandler<FCCompareCompletedEventArgs> oldCompareCompleted = CompareCompleted;
		EventHandler<FCCompareCompletedEventArgs> newCompareCompleted;
		do
		{
			oldCompareCompleted = CompareCompleted;
			newCompareCompleted = (EventHandler<FCCompareCompletedEventArgs>)System.Delegate.Remove(oldCompareCompleted, eh);
		}
		while (System.Threading.Interlocked.CompareExchange(ref CompareCompleted, newCompareCompleted, oldCompareCompleted) != oldCompareCompleted);
	}

	public void AddRefreshTreeCompletedHandler(EventHandler<FCRefreshTreeCompletedEventArgs> eh)
	{
		EventHandler<FCRefreshTreeCompletedEventArgs> oldRefreshTreeCompleted = RefreshTreeCompleted;
		EventHandler<FCRefreshTreeCompletedEventArgs> newRefreshTreeCompleted;
		do
		{
			oldRefreshTreeCompleted = RefreshTreeCompleted;
			newRefreshTreeCompleted = (EventHandler<FCRefreshTreeCompletedEventArgs>)System.Delegate.Combine(oldRefreshTreeCompleted, eh);
		}
		while (System.Threading.Interlocked.CompareExchange(ref RefreshTreeCompleted, newRefreshTreeCompleted, oldRefreshTreeCompleted) != oldRefreshTreeCompleted);
	}

	public void RemoveRefreshTreeCompletedHandler(EventHandler<FCRefreshTreeCompletedEventArgs> eh)
	{
		EventHandler<FCRefreshTreeCompletedEventArgs> oldRefreshTreeCompleted = RefreshTreeCompleted;
		EventHandler<FCRefreshTreeCompletedEventArgs> newRefreshTreeCompleted;
		do
		{
			oldRefreshTreeCompleted = RefreshTreeCompleted;
			newRefreshTreeCompleted = (EventHandler<FCRefreshTreeCompletedEventArgs>)System.Delegate.Remove(oldRefreshTreeCompleted, eh);
		}
		while (System.Threading.Interlocked.CompareExchange(ref RefreshTreeCompleted, newRefreshTreeCompleted, oldRefreshTreeCompleted) != oldRefreshTreeCompleted);
	}
}
