using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare {
	/// <summary>
	/// A set of arguments for comparison process
	/// </summary>
	public partial class ComparedArgs : IEquatable<ComparedArgs> {
		/// <summary>
		/// Invoked by OnCloseCompare; may be null, in which case closing a comparison notifies no
		/// one.
		/// </summary>
		private readonly CodeCompareCloseHandler closeHandler;
		private readonly string sourceControl;
		private readonly ComparisonLayout comparisonLayout;
		/// <summary>
		/// Keyed by slot rather than position, so a removed duplicate can be put back as an empty
		/// file without shifting the other slots.
		/// </summary>
		private readonly Dictionary<UnitIndex, ComparedFile> comparedFiles = new Dictionary<UnitIndex, ComparedFile>();
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.ComparedArgs"/> class.
		/// </summary>
		/// <param name="closeHandler">The code compare close handler.</param>
		/// <param name="sourceControl">The source control.</param>
		/// <param name="comparisonLayout">The comparison layout.</param>
		/// <param name="comparedFiles">The list of <see cref="Devart.FileCompare.ComparedFile"/> container</param>
		public ComparedArgs(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, params ComparedFile[] comparedFiles) {
			this.closeHandler = closeHandler;
			this.comparisonLayout = comparisonLayout;
			this.sourceControl = sourceControl;
			for (int i = 0; i < comparedFiles.Length; i++) {
				// Files are assigned to slots in the order Left, Middle, Right, Common; passing
				// more than four throws IndexOutOfRangeException, and passing none leaves the set
				// empty.
				this.comparedFiles.Add(indexes[i], comparedFiles[i]);
			}
		}

		/// <summary>
		/// This order also sets the order of the array that ToArray returns.
		/// </summary>
		private static readonly UnitIndex[] indexes = new[] { UnitIndex.Left, UnitIndex.Middle, UnitIndex.Right, UnitIndex.Common };

		/// <summary>
		/// Gets the instance of <see cref="Devart.FileCompare.ComparedArgs"/> class wich is Empty.
		/// </summary>
		public static ComparedArgs Empty {
			// Each call returns a new instance, so changing the result never affects later
			// callers.
			get { return new ComparedArgs(); }
		}

		/// <summary>
		/// Gets the <see cref="Devart.Shell.Compare.ComparisonLayout"/> value, describing the comparison layout.
		/// </summary>
		public ComparisonLayout ComparisonLayout {
			get { return comparisonLayout; }
		}

		/// <summary>
		/// Gets the source control.
		/// </summary>
		public string SourceControl {
			get { return sourceControl; }
		}

		/// <summary>
		/// Gets the <see cref="Devart.FileCompare.ComparedFile"/> instance by the specified unit index.
		/// </summary>
		/// <param name="unitIndex">Specifies the container located on the compare view by index. Can take left, center, right or aggregated container as value.</param>
		/// <returns>The <see cref="Devart.FileCompare.ComparedFile"/> instance</returns>
		public ComparedFile GetComparedFile(UnitIndex unitIndex) {
			ComparedFile comparedFile;
			if (comparedFiles.TryGetValue(unitIndex, out comparedFile))
				return comparedFile;
			// A null result means the slot was never filled; a slot cleared as a duplicate holds
			// an empty ComparedFile instead.
			return null;
		}

		/// <summary>
		/// Removes the same <see cref="Devart.FileCompare.ComparedFile"/> instances from the list of comparison files.
		/// </summary>
		public void RemoveSameComparedFiles() {
			// Indexes are collected first and replaced after the loop, because the dictionary
			// cannot change while its keys are being enumerated.
			List<UnitIndex> indicesToDelete = new List<UnitIndex>();
			foreach (var index in comparedFiles.Keys) {
				// Empty names are skipped, so blank slots never count as duplicates of one
				// another.
				if (!String.IsNullOrEmpty(comparedFiles[index].File)) {
					var matchingIndexes = from e in comparedFiles.Keys
										  where e != index &&
										  !String.IsNullOrEmpty(comparedFiles[e].File) &&
										  comparedFiles[e].File == comparedFiles[index].File
										  select e;
					foreach (var unitIndex in matchingIndexes) {
						// Clearing the name here stops the matched slot from later matching the
						// current one again, so for three equal names only the first slot in key
						// order keeps its file.
						comparedFiles[unitIndex].File = String.Empty;
						indicesToDelete.Add(unitIndex);
					}
				}
			}
			foreach (var unitIndex in indicesToDelete) {
				comparedFiles.Remove(unitIndex);
				// The slot stays in place with an empty file, so Count and the positions of the
				// other files do not change.
				comparedFiles.Add(unitIndex, new ComparedFile());
			}
		}

		/// <summary>
		/// Converts the <see cref="Devart.FileCompare.ComparedFile"/> to array.
		/// </summary>
		/// <returns>The array of <see cref="Devart.FileCompare.ComparedFile"/> instances</returns>
		public ComparedFile[] ToArray() {
			// Sized by Count; every key comes from indexes, so each element gets filled.
			ComparedFile[] comparedFilesArray = new ComparedFile[comparedFiles.Count];
			int i = 0;
			ComparedFile file;
			foreach (UnitIndex unitIndex in indexes) {
				file = GetComparedFile(unitIndex);
				if (file != null)
					comparedFilesArray[i++] = file;
			}
			return comparedFilesArray;
		}

		/// <summary>
		/// Called to handle the <see cref="Devart.Shell.Compare.CodeCompareCloseHandler"/> event.
		/// </summary>
		/// <param name="resultComparedFile">After merging compared files, returns a file result instance, otherwise returns null.</param>
		public void OnCloseCompare(ComparedFile resultComparedFile) {
			// The event carries the merged file name only when a result exists; otherwise it uses
			// the arguments with no file.
			if (closeHandler != null)
				if (resultComparedFile != null)
					closeHandler(this, new CodeCompareCloseEventArgs(resultComparedFile.File));
				else
					closeHandler(this, new CodeCompareCloseEventArgs());
		}

		/// <summary>
		/// Compares two arguments
		/// </summary>
		/// <param name="first">The first <see cref="Devart.FileCompare.ComparedArgs"/> instance</param>
		/// <param name="second">The second <see cref="Devart.FileCompare.ComparedArgs"/> instance</param>
		/// <returns><see langword="true"/>, if the arguments are equal; otherwise, <see langword="false"/></returns>
		public static bool operator ==(ComparedArgs first, ComparedArgs second) {
			if (ReferenceEquals(first, null))
				return ReferenceEquals(second, null);
			return first.Equals(second);
		}

		/// <summary>
		/// Compares two arguments
		/// </summary>
		/// <param name="first">The first <see cref="Devart.FileCompare.ComparedArgs"/> instance</param>
		/// <param name="second">The second <see cref="Devart.FileCompare.ComparedArgs"/> instance</param>
		/// <returns><see langword="false"/>, if the arguments are equal; otherwise, <see langword="true"/></returns>
		public static bool operator !=(ComparedArgs first, ComparedArgs second) {
			return !(first == second);
		}

		/// <summary>
		/// Compares the instance of this class with the specified object.
		/// </summary>
		/// <param name="obj">The specified object</param>
		/// <returns><see langword="true"/>, if the specified object is equal to the current instance; otherwise, <see langword="false"/></returns>
		public override bool Equals(object obj) {
			return Equals(obj as ComparedArgs);
		}

		/// <summary>
		/// Serves as a hash function for a particular type
		/// </summary>
		/// <returns>A hash code for the current instance</returns>
		public override int GetHashCode() {
			// The XOR over values ignores slot order, which agrees with Equals matching by key;
			// equal sets always produce equal hashes.
			int hash = 1;
			foreach (var f in comparedFiles.Values) {
				hash ^= f.GetHashCode();
			}
			return hash;
		}

		/// <summary>
		/// Compares the instance of this class with the specified object.
		/// </summary>
		/// <param name="other">The specified object</param>
		/// <returns><see langword="true"/>, if the specified object is equal to the current instance; otherwise, <see langword="false"/></returns>
		public bool Equals(ComparedArgs other) {
			if (other != null) {
				if (comparedFiles.Count == other.comparedFiles.Count) {
					foreach (var kvp in comparedFiles) {
						// Files are matched by slot, so the same files placed in different slots
						// are not equal.
						ComparedFile current = other.comparedFiles.ContainsKey(kvp.Key) ? other.comparedFiles[kvp.Key] : null;
						if (current == null || current != kvp.Value)
							return false;
					}
					return true;
				}
				return false;
			}
			return false;
		}
	}
}
