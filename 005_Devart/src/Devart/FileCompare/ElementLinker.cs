/*
 * Pairs the elements of two parsed code trees so that matching parts of a source file and a target
 * file can be compared. Link starts a recursive descent in LinkElements. LinkElements matches
 * children that share a name and passes the rest to LinkSameNamesElements, which links by
 * relevance score and calls LinkElements again for each pair it accepts. All calls share one
 * source-to-target dictionary and a running count of matched line span. Link uses that count to
 * decide whether to keep the structural match or compare the two roots as a whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	#region ElementLinker

	public static class ElementLinker
	{
		/// <summary>
		/// If the matched span is under a tenth of the combined span of both trees' top-level
		/// children, or either tree has no children, only the root pair is kept and both trees'
		/// Children are cleared. For example, top-level spans of 300 and 300 with 50 matched give
		/// 500 &lt; 600, so this fallback applies.
		/// </summary>
		public static CodeElementMap Link(CodeElement sourceTree, CodeElement targetTree, int structureCompareThreshold)
		{
			Dictionary<CodeElement, CodeElement> foundLinks = new Dictionary<CodeElement, CodeElement>();
			var linkesCount = LinkElements(sourceTree, targetTree, foundLinks, structureCompareThreshold);

			int namespaceLength = 0;
			foreach (var childNamespace in sourceTree.Children)
				namespaceLength += GetElementLength(childNamespace);
			foreach (var childNamespace in targetTree.Children)
				namespaceLength += GetElementLength(childNamespace);

			if (linkesCount * 10 < namespaceLength || sourceTree.Children.Count == 0 || targetTree.Children.Count == 0)
			{
				foundLinks.Clear();

				sourceTree.Children.Clear();
				targetTree.Children.Clear();

				foundLinks.Add(sourceTree, targetTree);
			}

			return new CodeElementMap(foundLinks);
		}

		/// <summary>
		/// Equal kinds always link. Otherwise class, interface, struct and module may link with one
		/// another, and so may field and property. Any other mismatch returns false.
		/// </summary>
		public static bool LinkableTypes(ElementType sourceType, ElementType targetType)
		{
			if (sourceType != targetType)
			{
				if ((sourceType == ElementType.Class || sourceType == ElementType.Interface ||
				  sourceType == ElementType.Struct || sourceType == ElementType.Module) &&
				  (targetType == ElementType.Class || targetType == ElementType.Interface ||
				  targetType == ElementType.Struct || targetType == ElementType.Module))
					return true;

				return (sourceType == ElementType.Field || sourceType == ElementType.Property)
					&& (targetType == ElementType.Field || targetType == ElementType.Property);
			}

			return true;
		}

		#region private Links methods

		/// <summary>
		/// Records the given pair, then links their children and returns the span matched in this
		/// subtree. Only a node with no children adds its own span, so the count comes from leaves.
		/// </summary>
		private static int LinkElements(CodeElement currentSourceElement, CodeElement currentTargetElement, 
			Dictionary<CodeElement, CodeElement> foundLinks, int structureCompareThreshold)
		{
			foundLinks.Add(currentSourceElement, currentTargetElement);

			List<CodeElement> sourceScopeSubnodes = new List<CodeElement>(currentSourceElement.Children);
			List<CodeElement> targetScopeSubnodes = new List<CodeElement>(currentTargetElement.Children);

			var linkesCount = (sourceScopeSubnodes.Count > 0 ? 0 : GetElementLength(currentSourceElement)) + (targetScopeSubnodes.Count > 0 ? 0 : GetElementLength(currentTargetElement));
			// When each side has exactly one child, that pair is linked directly without sorting
			// or scoring, as long as the kinds are linkable and the relevance is above zero.
			if (targetScopeSubnodes.Count == 1 && sourceScopeSubnodes.Count == 1 && LinkableTypes(sourceScopeSubnodes[0].Description.Type, targetScopeSubnodes[0].Description.Type) && sourceScopeSubnodes[0].Description.GetRelevance(targetScopeSubnodes[0].Description) > 0)
			{
				linkesCount += LinkElements(sourceScopeSubnodes[0], targetScopeSubnodes[0], foundLinks, structureCompareThreshold);

				return linkesCount;
			}

			// Sorting both copies by name, then by Index, allows a merge walk in which equal names
			// meet at the same step. Smaller names on either side are stepped over.
			List<CodeElement> sortedSourceElements = new List<CodeElement>(sourceScopeSubnodes);
			sortedSourceElements.Sort(SortByName);

			List<CodeElement> sortedTargetElements = new List<CodeElement>(targetScopeSubnodes);
			sortedTargetElements.Sort(SortByName);

			int sourceIndex = 0;
			int targetIndex = 0;
			int compareResult;

			int currentStartSourceIndex = 0, currentStartTargetIndex = 0;

			Dictionary<CodeElement, CodeElement> bestLinks = new Dictionary<CodeElement, CodeElement>();
			while (sourceIndex < sortedSourceElements.Count && targetIndex < sortedTargetElements.Count)
			{
				compareResult = CompareElementNames(sortedSourceElements[sourceIndex], sortedTargetElements[targetIndex]);
				if (compareResult == 0)
				{
					// Both groups of equally named elements, such as two overloads on each side,
					// are scored against each other. Results go to bestLinks first so that the
					// linked children can then be dropped from the unmatched lists.
					LinkSameNamesElements(GetAllElementsWithName(sortedSourceElements, ref sourceIndex),
						GetAllElementsWithName(sortedTargetElements, ref targetIndex), bestLinks, structureCompareThreshold,
						ref linkesCount, out currentStartSourceIndex, out currentStartTargetIndex);
				}
				else if (compareResult < 0)
				{
					sourceIndex++;
				}
				else
				{
					targetIndex++;
				}
			}

			// bestLinks also holds descendants linked through recursion. Removing those from the
			// child lists has no effect; only directly linked children drop out.
			foreach (var kvp in bestLinks)
			{
				foundLinks.Add(kvp.Key, kvp.Value);
				sourceScopeSubnodes.Remove(kvp.Key);
				targetScopeSubnodes.Remove(kvp.Value);
			}

			// When both sides have more than structureCompareThreshold unmatched children,
			// matching runs over windows of that size. Each window starts after the furthest
			// element linked in the previous window.
			if (sourceScopeSubnodes.Count > structureCompareThreshold && targetScopeSubnodes.Count > structureCompareThreshold)
			{
				var startSourceIndex = 0;
				var startTargetIndex = 0;
				currentStartSourceIndex = -1;
				currentStartTargetIndex = -1;
				do
				{
					bestLinks = new Dictionary<CodeElement, CodeElement>();
					startSourceIndex = GetRangeStartIndex(sourceScopeSubnodes, startSourceIndex, currentStartSourceIndex, structureCompareThreshold);
					startTargetIndex = GetRangeStartIndex(targetScopeSubnodes, startTargetIndex, currentStartTargetIndex, structureCompareThreshold);
					LinkSameNamesElements(sourceScopeSubnodes.GetRange(startSourceIndex,
						GetRangeLength(sourceScopeSubnodes.Count, startSourceIndex, structureCompareThreshold)),
						targetScopeSubnodes.GetRange(
						startTargetIndex, GetRangeLength(targetScopeSubnodes.Count, startTargetIndex, structureCompareThreshold)), bestLinks,
						structureCompareThreshold, ref linkesCount, out currentStartSourceIndex, out currentStartTargetIndex);

					foreach (var kvp1 in bestLinks)
					{
						foundLinks.Add(kvp1.Key, kvp1.Value);
					}

					// The loop stops once a window reaches the end of the source list or, through
					// the while condition, the end of the target list.
					if (startSourceIndex + structureCompareThreshold >= sourceScopeSubnodes.Count)
						break;
				} while (startTargetIndex + structureCompareThreshold < targetScopeSubnodes.Count);
			}
			else
			{
				LinkSameNamesElements(sourceScopeSubnodes, targetScopeSubnodes, foundLinks, structureCompareThreshold,
					ref linkesCount, out currentStartSourceIndex, out currentStartTargetIndex);
			}
			return linkesCount;
		}

		/// <summary>
		/// Links two lists in rounds until one list is empty or no candidate is left. In the first
		/// pass of a round, each source takes the first target, scanned circularly, that scores at
		/// least its own self-relevance. In the second pass, the remaining pairs scoring above 10
		/// are ranked and taken greedily, with each element used at most once. Accepted elements
		/// are removed from the given lists. The out values carry the largest Index linked here,
		/// which GetRangeStartIndex uses.
		/// </summary>
		private static void LinkSameNamesElements(List<CodeElement> sortedSourceElements, List<CodeElement> sortedTargetElements,
			Dictionary<CodeElement, CodeElement> foundLinks, int structureCompareThreshold, ref int linkesCount,
			out int startSourceIndex, out int startTargetIndex)
		{
			sortedSourceElements.Sort(SortByName);
			sortedTargetElements.Sort(SortByName);

			startSourceIndex = 0;
			startTargetIndex = 0;
			while (sortedSourceElements.Count > 0 && sortedTargetElements.Count > 0)
			{
				var possibleLinks = new List<LinkCandidate>();
				var nonPossibleLinks = new List<LinkCandidate>();

				int i = 0;
				int targetScanStart = 0;
				while (i < sortedSourceElements.Count && sortedTargetElements.Count > 0)
				{
					ThreadCanceler.CheckCancel();

					var linked = false;
					var sourceElement = sortedSourceElements[i];
					int selfRelevance = sourceElement.Description.GetRelevance(sourceElement.Description);

					int j = targetScanStart;
					do
					{
						var relevanceInfo = new LinkCandidate(sourceElement, sortedTargetElements[j]);
						if (relevanceInfo.Relevance >= selfRelevance)
						{
							linked = true;
							startSourceIndex = startSourceIndex < relevanceInfo.Source.Index ? relevanceInfo.Source.Index : startSourceIndex;
							startTargetIndex = startTargetIndex < relevanceInfo.Target.Index ? relevanceInfo.Target.Index : startTargetIndex;

							linkesCount += LinkElements(relevanceInfo.Source, relevanceInfo.Target, foundLinks, structureCompareThreshold);
							sortedTargetElements.RemoveAt(j);
							if (j >= sortedTargetElements.Count)
							{
								targetScanStart = 0;
								break;
							}

							// The next source resumes scanning where this match was found, because
							// both lists are in name order. If the removed target was the last
							// one, scanning wraps to 0.
							targetScanStart = j;
							break;
						}

						// These weaker pairs are kept only if this source ends up unmatched. Pairs
						// scoring 10 or less are never candidates.
						if (relevanceInfo.Relevance > 10)
						{
							nonPossibleLinks.Add(relevanceInfo);
						}
						j++;
						if (j >= sortedTargetElements.Count)
							j = 0;
					}
					while (j != targetScanStart);

					if (linked)
					{
						sortedSourceElements.RemoveAt(i);
					}
					else
					{
						possibleLinks.AddRange(nonPossibleLinks);
						nonPossibleLinks.Clear();

						// Above 100000 candidates, only those at or above the integer mean
						// relevance stay, in their current order. For relevances 12, 20 and 30 the
						// mean is 20, so 20 and 30 stay. If every kept candidate has the same
						// relevance, the mean cannot split them, so the list is cut to the first
						// 50000.
						if (possibleLinks.Count > 100000)
						{
							// decrease possible links

							int avgRelevance = 0;
							foreach (var linkInfo in possibleLinks)
								avgRelevance += linkInfo.Relevance;
							avgRelevance /= possibleLinks.Count;

							var allDenied = true;
							var currentRelevance = 0;
							foreach (var linkInfo in possibleLinks)
							{
								var relevance = linkInfo.Relevance;
								if (relevance >= avgRelevance)
								{
									allDenied = allDenied && (currentRelevance == 0 || currentRelevance == relevance);
									nonPossibleLinks.Add(linkInfo);
									currentRelevance = relevance;
								}
							}

							var t = nonPossibleLinks;
							nonPossibleLinks = possibleLinks;
							possibleLinks = t;
							nonPossibleLinks.Clear();

							if (allDenied && possibleLinks.Count > 50000)
							{
								possibleLinks.RemoveRange(50000, possibleLinks.Count - 50000);
							}
						}
						i++;
					}
				}

				if (possibleLinks == null)
					break;

				if (possibleLinks.Count == 0)
					return;

				possibleLinks.Sort();

				// Maps each still-unmatched element to the positions of every candidate that
				// involves it. Accepting one pair can then null out all rival candidates of both
				// elements.
				var sortedLinks = new Dictionary<CodeElement, List<int>>();
				foreach (var element in sortedSourceElements)
				{
					sortedLinks.Add(element, new List<int>());
				}
				foreach (var element in sortedTargetElements)
				{
					sortedLinks.Add(element, new List<int>());
				}
				for (i = 0; i < possibleLinks.Count; i++)
				{
					List<int> list;
					if (sortedLinks.TryGetValue(possibleLinks[i].Source, out list))
						list.Add(i);
					if (sortedLinks.TryGetValue(possibleLinks[i].Target, out list))
						list.Add(i);
				}

				i = 0;
				LinkCandidate link;
				List<int> indexes1;
				List<int> indexes2;
				while (i < possibleLinks.Count)
				{
					link = possibleLinks[i];
					// A null entry was blocked by an earlier pair. The lookups also skip
					// candidates whose source or target was already linked during the first pass.
					if (link != null &&
					    sortedLinks.TryGetValue(link.Source, out indexes1) &&
					    sortedLinks.TryGetValue(link.Target, out indexes2))
					{
						sortedSourceElements.Remove(link.Source);
						sortedTargetElements.Remove(link.Target);

						foreach (var index in indexes1)
						{
							possibleLinks[index] = null;
						}
						foreach (var index in indexes2)
						{
							possibleLinks[index] = null;
						}

						startSourceIndex = startSourceIndex < link.Source.Index ? link.Source.Index : startSourceIndex;
						startTargetIndex = startTargetIndex < link.Target.Index ? link.Target.Index : startTargetIndex;

						linkesCount += LinkElements(link.Source, link.Target, foundLinks, structureCompareThreshold);
					}
					i++;
				}
			}
		}

		#endregion

		#region LinkCandidate

		/// <summary>
		/// A scored pair. CompareTo negates its comparisons so that higher Relevance sorts first,
		/// then higher SizePenalty, then the smaller sum of the two Index values.
		/// </summary>
		sealed private class LinkCandidate : IComparable<LinkCandidate>
		{
			public readonly int Relevance;
			public readonly int SizePenalty;
			public readonly CodeElement Source;
			public readonly CodeElement Target;

			public LinkCandidate(CodeElement sourceElement, CodeElement targetElement)
			{
				Source = sourceElement;
				Target = targetElement;

				var r = sourceElement.GetRelevance(targetElement);
				var partialRelevance = 0;
				const int maxPartialRelevance = 20;
				// For two methods both longer than 20 lines with r above 5, a size bonus scales
				// shorter/longer length by 60 when r exceeds 50, otherwise by 5. If r plus the
				// bonus is below 25, r is raised so the two sum to 25. For example, r = 10 with
				// lengths 30 and 60 gives a bonus of 2, so Relevance becomes 23 and SizePenalty
				// becomes -11.
				if (r > 5 && Source.Description.Type == ElementType.Method && Target.Description.Type == ElementType.Method)
				{
					var sourceMethodLength = Source.Scope.EndLine - Source.Scope.StartLine;
					var targetMethodLength = Target.Scope.EndLine - Target.Scope.StartLine;
					if (sourceMethodLength > 20 && targetMethodLength > 20)
					{
						var maxRelevance = r > 50 ? maxPartialRelevance + 40 : 5;
						if (sourceMethodLength > targetMethodLength)
						{
							partialRelevance = maxRelevance * targetMethodLength / sourceMethodLength;
						}
						else
						{
							partialRelevance = maxRelevance * sourceMethodLength / targetMethodLength;
						}
						var diff = (maxPartialRelevance + 5) - (r + partialRelevance);
						if (diff > 0)
						{
							r += diff;
							partialRelevance -= diff;
						}
					}
				}
				Relevance = r;
				SizePenalty = partialRelevance;
			}

			public override string ToString()
			{
				return
					string.Format("{0}: {1} === {2}", Relevance,
					  Source.Description.Name, Target.Description.Name);
			}

			public int CompareTo(LinkCandidate other)
			{
				var result = -Relevance.CompareTo(other.Relevance);
				if (result == 0)
				{
					result = -SizePenalty.CompareTo(other.SizePenalty);
					if (result == 0)
					{
						result = (Source.Index + Target.Index).CompareTo(
						  other.Source.Index + other.Target.Index);
					}
				}

				return result;
			}
		}

		#endregion

		#region Index functions 

		private static int CompareElementNames(CodeElement element1, CodeElement element2)
		{
			return element1.Description.Name.CompareTo(element2.Description.Name);
		}

		/// <summary>
		/// Index breaks ties between equal names, so duplicates sort in a repeatable order.
		/// </summary>
		private static int SortByName(CodeElement element1, CodeElement element2)
		{
			var result = element1.Description.Name.CompareTo(element2.Description.Name);
			if (result == 0)
				result = element1.Index.CompareTo(element2.Index);

			return result;
		}


		/// <summary>
		/// Collects the run of equal names starting at index and leaves index just past it. For
		/// names a, b, b, c with index 1 it returns both b elements and sets index to 3.
		/// </summary>
		private static List<CodeElement> GetAllElementsWithName(List<CodeElement> elements, ref int index)
		{
			var l = new List<CodeElement>();

			l.Add(elements[index]);
			while (index + 1 < elements.Count)
			{
				if (CompareElementNames(elements[index], elements[index + 1]) != 0)
					break;
				l.Add(elements[(++index)]);
			}

			index++;

			return l;
		}

		/// <summary>
		/// Picks the next window start. The candidate is the position just past the element whose
		/// Index equals currentIndex, raised to at least startIndex + 1 and to 95 percent of the
		/// window end. With start 0 and range 100, a match at position 30 gives 95 and a match at
		/// 97 gives 98. The first call returns 0.
		/// </summary>
		private static int GetRangeStartIndex(List<CodeElement> elements, int startIndex, int currentIndex, int range)
		{
			if (currentIndex < 0 && startIndex == 0)
				return 0;
			int result = 0;

			var rangeEndIndex = startIndex + GetRangeLength(elements.Count, startIndex, range);
			for (int i = startIndex; i < rangeEndIndex; i++)
			{
				if (elements[i].Index == currentIndex)
				{
					result = i + 1;
					break;
				}
			}
			var allowNextIndex = Math.Max(result, Math.Max(startIndex + 1, (int)((startIndex + range) * .95f)));

			// If that start would lie past the end of the list, the found position is returned
			// instead, which is 0 when nothing was found.
			if (allowNextIndex > elements.Count)
				return result;
			return allowNextIndex;
		}

		/// <summary>
		/// Clamps a window to the elements that remain: 250 elements with start 200 and range 100
		/// give 50.
		/// </summary>
		private static int GetRangeLength(int elementsCount, int currentIndex, int range)
		{
			if (currentIndex + range > elementsCount)
				return elementsCount - currentIndex;
			return range;
		}

		#endregion

		#region static functions

		/// <summary>
		/// EndLine minus StartLine, so equal start and end lines give 0.
		/// </summary>
		private static int GetElementLength(CodeElement element)
		{
			return element.Scope.EndLine - element.Scope.StartLine;
		}

		#endregion

	}

	#endregion

}
