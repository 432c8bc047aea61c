/*
 * Aligns two trees of code elements, a source and a target, and produces pairs of line ranges
 * saying which source lines correspond to which target lines. The constructor runs CompareBranches
 * on the two roots. It recurses into children paired by the CodeElementMap and places each
 * unpaired child against a zero-length range located from its nearest paired neighbour. It then
 * pairs the gap segments queued before elements in a closing pass. Each pair goes through
 * AddSmallResults into m_result and, where elements are known, into those elements' own result
 * lists; BuildResults is the entry point.
 */
using System;
using System.Collections.Generic;

using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;


/// <summary>
/// This class is an element structure comparator
/// </summary>
internal sealed class StructureDiffBuilder
{
	#region Inner Types

	/// <summary>
	/// This class represents a list of block segments
	/// </summary>
	private sealed class SegmentList
	{
		/// <summary>
		/// Holds the segments in insertion order until SortSegments runs; m_rangeListByElement
		/// indexes the same objects by element, so add and remove them only through these methods
		/// to keep both in step.
		/// </summary>
		private readonly List<BlockSegment> m_rangeList;
		private readonly Dictionary<CodeElement, BlockSegment> m_rangeListByElement;

		public SegmentList()
		{
			m_rangeList = new List<BlockSegment>();
			m_rangeListByElement = new Dictionary<CodeElement, BlockSegment>();
		}

		public BlockSegment GetSegment(int index)
		{
			return m_rangeList[index];
		}

		public int GetCount()
		{
			return m_rangeList.Count;
		}

		/// <summary>
		/// Returns null for a null element or when no segment of that element was added.
		/// </summary>
		public BlockSegment FindByElement(CodeElement element)
		{
			if (element == null)
			{
				return null;
			}

			BlockSegment result;
			m_rangeListByElement.TryGetValue(element, out result);
		
			return result;
		}

		/// <summary>
		/// A segment with a null element goes only into the list; a second segment for the same
		/// element makes Dictionary.Add throw ArgumentException.
		/// </summary>
		public void AddSegment(BlockSegment range)
		{
			m_rangeList.Add(range);
			if (range.element != null)
			{
				m_rangeListByElement.Add(range.element, range);
			}
		}

		/// <summary>
		/// Removes range from the list by range object
		/// </summary>
		public void RemoveByElement(BlockSegment range)
		{
			CodeElement element = range.element;
			if (element != null)
			{
				m_rangeListByElement.Remove(element);
			}
			m_rangeList.Remove(range);
		}

		/// <summary>
		/// Removes range from the list by index
		/// </summary>
		public void RemoveSegmentAt(int index)
		{
			CodeElement element = m_rangeList[index].element;
			if (element != null)
			{
				m_rangeListByElement.Remove(element);
			}
			m_rangeList.RemoveAt(index);
		}

		/// <summary>
		/// Orders by start line, then end line, through BlockSegment.CompareTo.
		/// </summary>
		public void SortSegments()
		{
			m_rangeList.Sort();
		}
	}
	#endregion Inner Types

	#region Fields
	/// <summary>
	/// Code element map
	/// </summary>
	private readonly CodeElementMap m_elementMap;

	/// <summary>
	/// Expected structure result
	/// </summary>
	private readonly List<StructureResult> m_result;

	/// <summary>
	/// Source text lines
	/// </summary>
	private readonly string[] m_sourceLines;

	/// <summary>
	/// Target text lines
	/// </summary>
	private readonly string[] m_targetLines;
	#endregion
	
	#region Construction/Destruction

	private StructureDiffBuilder(
		CodeElement sourceRoot,
		CodeElement targetRoot,
		string[] sourceLines,
		string[] targetLines,
		CodeElementMap elementMap)
	{
		m_elementMap = elementMap;
		m_sourceLines = sourceLines;
		m_targetLines = targetLines;
		m_result = new List<StructureResult>();

		var res = new SegmentPair();
	
		// The root contexts have scopeStart, blockStart and blockEnd at 0, so no leading gap
		// segment is queued for the roots themselves.
		CompareBranches(
			new ElementLines(sourceRoot, 0, 0, 0, sourceRoot.Scope.EndLine),
			new ElementLines(targetRoot, 0, 0, 0, targetRoot.Scope.EndLine),
			res);

		// Pairs the first leftover segment of each side, if both sides left any.
		if (res.sourceSegments.GetCount() > 0 && res.targetSegments.GetCount() > 0)
		{
			AddResult(res.sourceSegments.GetSegment(0), res.targetSegments.GetSegment(0));
		}

		m_result.Sort(CompareResults);
	}
	#endregion Construction/Destruction

	#region Public Methods

	public static List<StructureResult> BuildResults(
		CodeElement sourceRoot,
		CodeElement targetRoot,
		string[] sourceLines,
		string[] targetLines,
		CodeElementMap elementMap)
	{
		var comparer = new StructureDiffBuilder(sourceRoot, targetRoot, sourceLines, targetLines, elementMap);

		// Re-sorts with BlockScope.CompareTo on the source scope, then the target scope; this
		// second order is the one the caller receives.
		comparer.m_result.Sort((x, y) =>
			{
				int res;
				var sourceScope = x.SourceScope;
				res = sourceScope.CompareTo(y.SourceScope);
				if (res == 0)
				{
					res = x.TargetScope.CompareTo(y.TargetScope);
				}
				return res;
			}
		);

		return comparer.m_result;
	}
	#endregion

	#region Help Methods

	/// <summary>
	/// A null element yields -1, which the neighbour searches below treat as a position before the
	/// first child.
	/// </summary>
	private int GetIndex(CodeElement element)
	{
		if (element == null)
		{
			return -1;
		}

		return element.Index;
	}

	/// <summary>
	/// Creates a list of element line ranges that contains element, start line, block start, block end and end line.
	/// </summary>
	/// <param name="elementList">List of code elements.</param>
	/// <param name="lines">Lines of text of the file which contains the elements.</param>
	/// <param name="rootEndLine">Line where the root element header ends.</param>
	private List<ElementLines> CreateRangeList(IList<CodeElement> elementList, string[] lines, int rootEndLine)
	{
		int startline, j;

		var rangeList = new List<ElementLines>(elementList.Count);

		int curEndline = rootEndLine;

		// Ranges are built back to back: each one starts where the previous range ended, and the
		// first starts at the parent's header end.
		foreach (CodeElement ce in elementList)
		{
			startline = curEndline;
			// Math.Max keeps a range from ending before it starts, so the next range never starts
			// earlier than this one.
			int endline = Math.Max(startline, ce.Scope.EndLine);
			int ceStartLine = ce.Scope.StartLine;

			// Walks j back from the element's first line over the unbroken run of non-blank lines
			// above it, stopping at a blank line or at the range start. Example: range start 10,
			// element at 14, lines[13] and lines[12] hold text and lines[11] is blank. j stops at
			// 12, giving scopeStart 10, blockStart 12, blockEnd 14.
			for (j = ceStartLine; (j > startline) && (lines[j - 1].Trim().Length > 0); j--)
			{
			}
			rangeList.Add(new ElementLines(ce, startline, j, ceStartLine, endline));
		
			curEndline = endline;
		}

		return rangeList;
	}

	/// <summary>
	/// Returns the next/previous element or null if skipped
	/// </summary>
	private void GetElements(
		bool isSrc,
		IList<CodeElement> curChildList,
		IList<CodeElement> otherChildList,
		CodeElement element,
		Dictionary<int,CodeElement> skipToIndex,
		out CodeElement curElement,
		out CodeElement otherElement)
	{
		// Looks forward from element for the nearest sibling with a mapped counterpart; curElement
		// is that sibling and otherElement its counterpart. A slot recorded in skipToIndex ends
		// the search at once, returning the recorded element as otherElement while curElement may
		// stay null.
		curElement = null;
		otherElement = null;

		if (element == null || element.Parent == null)
		{
			return;
		}

		int numElements = element.Parent.Children.Count;
		// With fewer than two siblings there is no neighbour, so both outputs stay null.
		if (numElements < 2) //there's only one element in the collection
			return;

		int element_index = GetIndex(element);

		//find next
		while (element_index < numElements)
		{
			element_index++;

			CodeElement skippedElement;
			if (skipToIndex != null && skipToIndex.TryGetValue(element_index, out skippedElement))
			{
				otherElement = skippedElement;
				break;
			}

			if (element_index >= numElements) //beyond the collection
				break;

			element = curChildList[element_index];
			CodeElement otherChildElement = m_elementMap.GetMappedElement(element, isSrc);

			if (otherChildElement != null) //if we found something in the other branch
			{
				// The first mapped sibling is kept unless a later one maps to an element that is
				// not moved; the search stops at the first unmoved counterpart.
				if (otherElement == null || !otherChildElement.IsMoved)
				{
					otherElement = otherChildElement;
					curElement = element;
				}
				
				if (!otherElement.IsMoved)
				{
					break;
				}
			}
		}

		//find previous element for otherElement
		if (otherElement != null)
		{
			// Then walks backwards in the other branch while the elements before the counterpart
			// are moved and map back to an index no lower than the one found, shifting both
			// outputs to the earliest such pair.
			int child_index_in_other_branch = GetIndex(m_elementMap.GetMappedElement(otherElement, !isSrc));
			element_index = GetIndex(otherElement);

			for (int i = element_index - 1; i >= 0; i--)
			{
				CodeElement other_child_el = otherChildList[i];

				if (!other_child_el.IsMoved)
					return;

				CodeElement cur_child_el = m_elementMap.GetMappedElement(other_child_el, !isSrc);
				if (cur_child_el == null)
				{
					break;
				}
				
				if (GetIndex(cur_child_el) < child_index_in_other_branch)
					return;

				otherElement = other_child_el;
				curElement = cur_child_el;
			}
		}

	}

	private void FindChildElementOriginal(
		bool isSource,
		IList<CodeElement> curChildList,
		IList<CodeElement> otherChildList,
		CodeElement element,
		Dictionary<int, CodeElement> skipToIndex,
		out CodeElement originalElement,
		out CodeElement movedElement)
	{
		// Mirrors GetElements backwards: originalElement is the nearest earlier sibling with a
		// mapped counterpart and movedElement is that counterpart. skipToIndex is checked before
		// the bounds test, so an entry under key -1 is found once the walk passes the first child.
		originalElement = null;
		movedElement = null;

		int elementIndex = GetIndex(element);
		

		//find movedElement
		while (elementIndex >= 0)
		{
			elementIndex--;
			CodeElement skippedElement;
			if (skipToIndex != null && skipToIndex.TryGetValue(elementIndex, out skippedElement)) //in src branch
			{
				movedElement = skippedElement;
				break;
			}

			if (elementIndex < 0)
			{
				break;
			}

			element = curChildList[elementIndex];
			CodeElement otherChildElement = m_elementMap.GetMappedElement(element, isSource);

			if (otherChildElement != null) //if we found something in the other branch
			{
				if (movedElement == null || !otherChildElement.IsMoved)
				{
					movedElement = otherChildElement;
					originalElement = element;
				}
				
				if (!movedElement.IsMoved)
				{
					break;
				}
			}
		}

		//find next element for movedElement
		if (movedElement != null)
		{
			// Then extends forward over moved elements in the other branch whose counterparts sit
			// at or before the index found.
			int child_index_in_other_branch = GetIndex(m_elementMap.GetMappedElement(movedElement, !isSource));
			elementIndex = GetIndex(movedElement);

			for (int i = elementIndex + 1; i < otherChildList.Count; i++)
			{
				CodeElement other_child_el = otherChildList[i];

				if (!other_child_el.IsMoved)
					return;

				CodeElement cur_child_el = m_elementMap.GetMappedElement(other_child_el, !isSource);
				if (cur_child_el == null)
				{
					break;
				}

				if (GetIndex(cur_child_el) > child_index_in_other_branch)
					return;

				movedElement = other_child_el;
				originalElement = cur_child_el;
			}
		}
	}

	private void GetBody(CodeElement element, out int startLinePos, out int endLinePos, out int endLineBody)
	{
		// endLinePos becomes the header end: the first child's start line, or the scope end for a
		// leaf, lowered to BodyStartLine when that lies after the scope start. endLineBody is the
		// last child's end line, or endLinePos for a leaf. Example: scope 5 to 50, BodyStartLine 7
		// and children from 9 to 48 give 7 and 48.
		startLinePos = element.Scope.StartLine;
		IList<CodeElement> childList = element.Children;
		int bodyBegin = -1;

		var elementDesr = element.Description as IBodyContainer;
		if (elementDesr != null)
		{
			if (elementDesr.BodyStartLine > element.Scope.StartLine)
			{
				bodyBegin = elementDesr.BodyStartLine;
			}
		}
		if (childList.Count == 0) //the element doesn't contain other elements
		{
			endLinePos	= element.Scope.EndLine;
			if(bodyBegin >= 0)
			{
				endLinePos = Math.Min(bodyBegin, endLinePos);
			}
			endLineBody = endLinePos;
			return;
		}
		else
		{
			endLinePos = childList[0].Scope.StartLine;
		}

		if (bodyBegin >= 0)
		{
			endLinePos = Math.Min(bodyBegin, endLinePos);
		}

		endLineBody = childList[childList.Count - 1].Scope.EndLine;
	}

	private void AddSmallResults(
		int sourceStart, int sourceEnd,
		int targetStart, int targetEnd,
		CodeElement sourceElement, CodeElement targetElement)
	{
		// An inverted range becomes an empty range at its start, so source 10..8 against target
		// 20..25 becomes 10..10 against 20..25; a pair where both ranges are empty is dropped.
		if (sourceStart > sourceEnd)
		{
			sourceEnd = sourceStart;
		}
		if(targetStart > targetEnd)
		{
			targetEnd = targetStart;
		}

		if (sourceStart != sourceEnd || targetStart != targetEnd)
		{
			var result = new StructureResult(
				new BlockScope(sourceStart, sourceEnd),
				new BlockScope(targetStart, targetEnd));
			// The same result object is shared by both elements and by m_result.
			if (sourceElement != null)
			{
				sourceElement.GetStructureResults().Add(result);
			}

			if (targetElement != null)
			{
				targetElement.GetStructureResults().Add(result);
			}

			m_result.Add(result);
		}
	}

	private void AddResult(BlockSegment sourceElement, BlockSegment targetElement)
	{
		// Gap segments are paired by their line ranges only and attached to no element.
		AddSmallResults(
			sourceElement.startLine, sourceElement.endLine,
			targetElement.startLine, targetElement.endLine,
			null, null);
	}

	private void AddResult(ElementLines source, ElementLines target, SegmentPair result)
	{
		// The leading run above each element (blockStart..blockEnd) and the element itself
		// (blockEnd..scopeEnd) are paired at once.
		AddSmallResults(
			source.blockStart, source.blockEnd,
			target.blockStart, target.blockEnd,
			source.element, target.element);
		AddSmallResults(
			source.blockEnd, source.scopeEnd,
			target.blockEnd, target.scopeEnd,
			source.element, target.element);

		// The gap before the leading run is not paired here but queued, carrying the other side's
		// blockStart as the anchor used if the gap stays unpaired.
		if (source.element != null && source.scopeStart != source.blockStart)
		{
			result.sourceSegments.AddSegment(new BlockSegment(source.element, source.scopeStart, source.blockStart, target.blockStart, m_sourceLines));
		}

		if (target.element != null && target.scopeStart != target.blockStart)
		{
			result.targetSegments.AddSegment(new BlockSegment(target.element, target.scopeStart, target.blockStart, source.blockStart, m_targetLines));
		}
	}

	private void CompareLists(
		bool isSource,
		List<ElementLines> curList,
		Dictionary<CodeElement, ElementLines> indexToRange,
		SegmentPair result,
		ElementLines curContext,
		ElementLines otherContext,
		int curEndLine,
		int otherEndLine,
		Dictionary<int, CodeElement> skipToIndex,
		bool fromEnd)
	{
		// Places each unmapped element of curList against a zero-length range in the other branch.
		// Both end-line arguments are lines of the other branch; the default start is curEndLine
		// when fromEnd is set, else otherEndLine.
		int start;
		foreach (ElementLines curRange in curList)
		{
			start = fromEnd ? curEndLine : otherEndLine;
			
			int curElementIndex = -1;

			CodeElement curElement;
			CodeElement curChild;

			// FindChildElementOriginal gives the nearest earlier mapped neighbour (curChild here,
			// curElement there), and GetElements gives the nearest later one (curPrevious here,
			// otherPrevious there); skipToIndex is used only in the target pass.
			FindChildElementOriginal(
				isSource,
				curContext.element.Children,
				otherContext.element.Children,
				curRange.element,
				(isSource ? null : skipToIndex),
				out curChild,
				out curElement);

			CodeElement curPrevious;
			CodeElement otherPrevious;

			GetElements(
				isSource,
				curContext.element.Children,
				otherContext.element.Children,
				curRange.element,
				(isSource ? null : skipToIndex),
				out curPrevious,
				out otherPrevious);

			// When both neighbours are found, the one nearer by index is kept, with the later one
			// winning a tie. A neighbour found only through skipToIndex has a null own-branch
			// element, so the other neighbour is kept. Example: element at index 5, earlier
			// neighbour at 4 and later at 7: |4-5| < |7-5|, so the later one is dropped.
			if (curElement != null && otherPrevious != null)
			{
				if (curChild != null && curPrevious != null)
				{
					int curElementIndexToCompare = curRange.element.Index;
					if (Math.Abs(curChild.Index - curElementIndexToCompare) < Math.Abs(curPrevious.Index - curElementIndexToCompare))
					{
						otherPrevious = null;
					}
				}
				else if (curPrevious == null)
				{
					otherPrevious = null;
				}
				else
				{
					curElement = null;
				}
			}

			// Next to a later neighbour the start is its scopeStart, or with fromEnd the scopeEnd
			// of the element before it. Next to an earlier neighbour the start is its scopeEnd, or
			// without fromEnd the scopeStart of the element after it.
			if (otherPrevious != null)
			{
				curElementIndex = otherPrevious.Index;

				if (fromEnd && otherPrevious.Index - 1 >= 0)
				{
					start = indexToRange[otherContext.element.Children[curElementIndex - 1]].scopeEnd;
				}
				else
				{
					start = indexToRange[otherPrevious].scopeStart;
				}
			}
			else if (curElement != null)
			{
				curElementIndex = curElement.Index;

				if (!fromEnd && curElementIndex + 1 < otherContext.element.Children.Count)
				{
					start = indexToRange[otherContext.element.Children[curElementIndex + 1]].scopeStart;
				}
				else
				{
					start = indexToRange[curElement].scopeEnd;
				}
			}
			else
			{
				// With no neighbour, fromEnd uses the last child's blockStart and otherwise the
				// first child's scopeEnd; with no children the default start stays.
				if (otherContext.element.Children.Count > 0)
				{
					if (fromEnd)
					{
						start = indexToRange[otherContext.element.Children[otherContext.element.Children.Count - 1]].blockStart;
					}
					else
					{
						start = indexToRange[otherContext.element.Children[0]].scopeEnd;
					}
				}
			}


			// Records the unmapped source element under the other-branch index it was placed at,
			// or -1 when no neighbour was found, so the target pass treats that slot as taken.
			if (isSource)
			{
				skipToIndex[curElementIndex] = curRange.element;
			}

			if(isSource)
			{
				// A null-element ElementLines makes CompareBranches pair this element's ranges
				// with empty ranges at start.
				CompareBranches(curRange,
					new ElementLines(start),
					result);
			}
			else
			{
				CompareBranches(new ElementLines(start),
					curRange,
					result);
			}
		}
	}

	private void CompareBranches(
		ElementLines sourceContext,
		ElementLines targetContext,
		SegmentPair result)
	{
		// Checks for cancellation at each level of recursion.
		ThreadCanceler.CheckCancel();

		// When either side is a placeholder or both are leaves, only the element's own ranges are
		// paired and nothing is recursed.
		if (targetContext.element == null || sourceContext.element == null || (sourceContext.element.Children.Count == 0 && targetContext.element.Children.Count == 0))
		{
			AddResult(sourceContext, targetContext, result);
			return;
		}

		SegmentPair localResult = new SegmentPair();

		int srcSLine, trgSLine, srcELine, trgELine;
		int srcElBodyELine, trgElBodyELine;

		GetBody(sourceContext.element, out srcSLine, out srcELine, out srcElBodyELine);
		GetBody(targetContext.element, out trgSLine, out trgELine, out trgElBodyELine);

		List<ElementLines> resultSrc = CreateRangeList(sourceContext.element.Children, m_sourceLines, srcELine);
		List<ElementLines> resultTrg = CreateRangeList(targetContext.element.Children, m_targetLines, trgELine);

		// hash structure: CodeElement -> ElementLines
		var indexToRange = new Dictionary<CodeElement, ElementLines>(resultTrg.Count);
		foreach (ElementLines range in resultSrc)
		{
			indexToRange.Add(range.element, range);
		}
		foreach (ElementLines range in resultTrg)
		{
			indexToRange.Add(range.element, range);
		}

		// Pairs each element's leading run and its header, cut at the header end instead of the
		// scope end, and queues its leading gap into the caller's result.
		AddResult(
			new ElementLines(sourceContext.element, sourceContext.scopeStart, sourceContext.blockStart, sourceContext.blockEnd, srcELine),
			new ElementLines(targetContext.element, targetContext.scopeStart, targetContext.blockStart, targetContext.blockEnd, trgELine),
			result);
		// Pairs the tail after the last child up to the scope end.
		AddSmallResults(
			srcElBodyELine, sourceContext.scopeEnd,
			trgElBodyELine, targetContext.scopeEnd,
			sourceContext.element, targetContext.element);

		int s_elind = 0;

		// Mapped children are compared recursively and removed from both lists, leaving only
		// unmapped children for CompareLists; their gap segments collect in localResult.
		while (s_elind < resultSrc.Count)
		{
			ElementLines curSrcElementStructure = resultSrc[s_elind];
			CodeElement srcElement = m_elementMap.GetMappedElement(curSrcElementStructure.element, true);
			if (srcElement != null)
			{
				ElementLines curTrgElementStructure = indexToRange[srcElement];

				CompareBranches(
					curSrcElementStructure,
					curTrgElementStructure,
					localResult);

				resultSrc.RemoveAt(s_elind);
				resultTrg.Remove(curTrgElementStructure);
			}
			else
			{
				s_elind++;
			}
		}

		var skipToIndex = new Dictionary<int, CodeElement>();
		// The source pass runs first so that skipToIndex is filled before the target pass reads
		// it.
		CompareLists(
			true,
			resultSrc,
			indexToRange,
			localResult,
			sourceContext,
			targetContext,
			trgELine,
			trgElBodyELine, skipToIndex, false);

		CompareLists(
			false,
			resultTrg,
			indexToRange,
			localResult,
			targetContext,
			sourceContext,
			srcELine,
			srcElBodyELine, skipToIndex, true);

		CodeElement trgUnmapped = null;
		CodeElement srcUnmapped = null;

		localResult.sourceSegments.SortSegments();
		localResult.targetSegments.SortSegments();

		int i = 0, j = 0;
		// Walks both sorted segment lists together, skipping blank segments, and pairs the current
		// source and target segments unless that would cross a mapped pair. trgUnmapped is the
		// target counterpart of the last source segment taken and srcUnmapped the source
		// counterpart of the latest target segment seen; a segment at or before the respective
		// index is skipped.
		while (i < localResult.sourceSegments.GetCount() && j < localResult.targetSegments.GetCount())
		{
			BlockSegment curSrcElementStructure = localResult.sourceSegments.GetSegment(i);
			if (curSrcElementStructure.isBlank)
			{
				i++;
				continue;
			}

			CodeElement curSrcMappedElement = m_elementMap.GetMappedElement(curSrcElementStructure.element, true) ?? trgUnmapped;
			if (srcUnmapped != null && curSrcElementStructure.element.Index <= srcUnmapped.Index)
			{
				trgUnmapped = curSrcMappedElement;
				i++;
				continue;
			}
			
			BlockSegment curTrgElementStructure = localResult.targetSegments.GetSegment(j);
			if (curTrgElementStructure.isBlank)
			{
				j++;
				continue;
			}

			srcUnmapped = m_elementMap.GetMappedElement(curTrgElementStructure.element, false) ?? srcUnmapped;
			if (curTrgElementStructure.isBlank || (trgUnmapped != null && (curTrgElementStructure.element.Index <= trgUnmapped.Index)))
			{
				j++;
				continue;
			}

			trgUnmapped = curSrcMappedElement;

			AddResult(curSrcElementStructure, curTrgElementStructure);

			localResult.sourceSegments.RemoveSegmentAt(i);
			localResult.targetSegments.RemoveSegmentAt(j);
		}

		// Remaining source segments are paired with the segment of their element's mapped
		// counterpart, where one is left.
		i = 0;
		while (i < localResult.sourceSegments.GetCount())
		{
			BlockSegment curRange = localResult.sourceSegments.GetSegment(i);
			BlockSegment mappedRange = localResult.targetSegments.FindByElement(m_elementMap.GetMappedElement(curRange.element, true));
			if (mappedRange != null)
			{
				AddResult(curRange, mappedRange);
				localResult.sourceSegments.RemoveSegmentAt(i);
				localResult.targetSegments.RemoveByElement(mappedRange);
			}
			else
			{
				i++;
			}
		}

		// Whatever is left on both sides is paired in order, one to one.
		i = 0;
		j = 0;
		while (i < localResult.sourceSegments.GetCount() && j < localResult.targetSegments.GetCount())
		{
			BlockSegment curSrcElement = localResult.sourceSegments.GetSegment(i);
			BlockSegment curTrgElement = localResult.targetSegments.GetSegment(j);
			
			AddResult(curSrcElement, curTrgElement);
			localResult.sourceSegments.RemoveSegmentAt(i);
			localResult.targetSegments.RemoveSegmentAt(j);
		}

		// Unpaired segments are matched to an empty range at their anchor line in the other
		// branch.
		for (i = 0; i < localResult.sourceSegments.GetCount(); i++)
		{
			BlockSegment srcStruct = localResult.sourceSegments.GetSegment(i);
			AddSmallResults(srcStruct.startLine, srcStruct.endLine, srcStruct.scopeStartLine, srcStruct.scopeStartLine, null, null);
		}

		for (j = 0; j < localResult.targetSegments.GetCount(); j++)
		{
			BlockSegment trgStruct = localResult.targetSegments.GetSegment(j);
			AddSmallResults(trgStruct.scopeStartLine, trgStruct.scopeStartLine, trgStruct.startLine, trgStruct.endLine, null, null);
		}
	}

	private static int CompareResults(StructureResult x, StructureResult y)
	{
		// Orders by source start, then source end, then target start; the target end is not
		// compared.
		int result;
		var sourceStart = x.SourceScope.StartLine;
		result = sourceStart.CompareTo(y.SourceScope.StartLine);
		if (result == 0)
		{
			var sourceEnd = x.SourceScope.EndLine;
			result = sourceEnd.CompareTo(y.SourceScope.EndLine);
			if (result == 0)
			{
				var targetStart = x.TargetScope.StartLine;
				result = targetStart.CompareTo(y.TargetScope.StartLine);
			}
		}
		return result;
	}
	#endregion Help Methods

	#region Inner Types

	/// <summary>
	/// This class represents a block of lines in front of a code element
	/// </summary>
	private sealed class BlockSegment : IComparable<BlockSegment>
	{
		/// <summary>
		/// Code element
		/// </summary>
		public readonly CodeElement element;

		/// <summary>
		/// Start line of the block
		/// </summary>
		public readonly int startLine;

		/// <summary>
		/// End line of the block
		/// </summary>
		public readonly int endLine;

		/// <summary>
		/// Start line of the block in the other branch
		/// </summary>
		public readonly int scopeStartLine;

		/// <summary>
		/// True if the block is empty
		/// </summary>
		public readonly bool isBlank;
		
		/// <summary>
		/// Constructs instance of the class
		/// </summary>
		public BlockSegment(CodeElement element, int start, int end, int scopeStart, string[] lines)
		{
			this.element = element;
			startLine = start;
			endLine = Math.Max( start, end);
			scopeStartLine = scopeStart;
			// isBlank stays true for an empty range or when every line from start to end-1 is
			// whitespace.
			isBlank = true;

			for (int i = start; i < end; i++)
			{
				if (lines[i].Trim().Length > 0)
				{
					isBlank = false;
					break;
				}
			}
		}

		public int CompareTo(BlockSegment comparedElementRange)
		{
			// Orders by start line and then end line, which is the order SortSegments uses.
			int result;
			var start = startLine;
			result = start.CompareTo(comparedElementRange.startLine);
			if (result == 0)
			{
				var end = endLine;
				result = end.CompareTo(comparedElementRange.endLine);
			}

			return result;
		}
	}

	/// <summary>
	/// Element comparation result
	/// </summary>
	private sealed class SegmentPair
	{
		/// <summary>
		/// Source branch segments
		/// </summary>
		public readonly SegmentList sourceSegments;

		/// <summary>
		/// Target branch segments
		/// </summary>
		public readonly SegmentList targetSegments;

		public SegmentPair()
		{
			// Holds the segments queued for each branch.
			sourceSegments = new SegmentList();
			targetSegments = new SegmentList();
		}
	}

	/// <summary>
	/// A context for comparison
	/// </summary>
	private sealed class ElementLines
	{
		/// <summary>
		/// Code element
		/// </summary>
		public readonly CodeElement element;

		/// <summary>
		/// Start line of the scope
		/// </summary>
		public readonly int scopeStart;

		/// <summary>
		/// Start line of the block
		/// </summary>
		public readonly int blockStart;

		/// <summary>
		/// End line of the block
		/// </summary>
		public readonly int blockEnd;

		/// <summary>
		/// End line of the scope
		/// </summary>
		public readonly int scopeEnd;

		/// <summary>
		/// Constructs instance of the class
		/// </summary>
		public ElementLines(CodeElement element, int scopeStart, int blockStart, int blockEnd, int scopeEnd)
		{
			this.element = element;
			this.scopeStart = scopeStart;
			this.blockStart = blockStart;
			this.blockEnd = blockEnd;
			this.scopeEnd = scopeEnd;
		}

		/// <summary>
		/// Constructs instance of the class
		/// </summary>
		public ElementLines(int elementLine)
		{
			// A placeholder with no element: all four lines sit at elementLine, giving a
			// zero-length range there.
			element = null;
			scopeStart = elementLine;
			blockStart = elementLine;
			blockEnd = elementLine;
			scopeEnd = elementLine;
		}
	}
	#endregion Inner Types
}
