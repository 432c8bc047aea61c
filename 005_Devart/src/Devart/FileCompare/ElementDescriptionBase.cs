using System;
using System.Linq;

namespace Devart.FileCompare {
	/// <summary>
	/// Description elements base
	/// </summary>
	public abstract class ElementDescriptionBase {
		private char[] cached = null;
		private string displayName;
		private string name;

		/// <summary>
		/// Identifies the type of element that is described by instance of this class.
		/// </summary>
		public abstract ElementType Type { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.ElementDescriptionBase"/> class.
		/// </summary>
		/// <param name="name">Element name</param>
		public ElementDescriptionBase(string name) {
			SetName(name);
		}

		/// <summary>
		/// Gets the name of element
		/// </summary>
		public string Name {
			get { return name; }
		}
		private void SetName(string value) {
			name = value;
		}
		/// <summary>
		/// Gets or sets the name of element for displaying
		/// </summary>
		public virtual string DisplayName { get { return displayName ?? Name; } set { displayName = value; } }

		/// <summary>
		/// Gets the relevance between the specified element and the element in the <paramref name="other"/> parameters
		/// </summary>
		/// <param name="other">The specified element description</param>
		public virtual int GetRelevance(ElementDescriptionBase other) {
			if (other != null && ElementLinker.LinkableTypes(Type, other.Type)) {
				// Linkable elements of different types top out at 90, so an exact match of the
				// same type always ranks above them.
				int maxResult = (Type == other.Type ? 100 : 90);

				// A missing name on either side gives 0, even when the types match.
				if (String.IsNullOrEmpty(Name) || String.IsNullOrEmpty(other.Name))
					return 0;
				if (Name == other.Name)
					return maxResult;
				string lower_name = Name.ToLowerInvariant(), lower_other = other.Name.ToLowerInvariant();
				int result1 = 0;
				if (lower_name.Length > lower_other.Length)
				{
					// Containment scores by length ratio: "Load" in "LoadFile" gives 75*4/8 = 37.
					if (lower_name.Contains(lower_other))
						result1 = 75 * lower_other.Length / lower_name.Length;
				}
				else if (lower_other.Contains(lower_name)) //Length of Name is less than or equal to Other
					result1 = 75 * lower_name.Length / lower_other.Length;

				// 60 or more means one name covers at least 80% of the other, so the character
				// comparison is skipped.
				if (result1 >= 60)	//there are no comparisons with a weight greater than 70%, break
					return result1 * maxResult / 100;
				
				char[] chars = GetSortedChars();
 				char[] chars_other = other.GetSortedChars();

				int i = 0, j = 0, identityCount = 0;
				// A merge walk over both sorted arrays counts shared characters, repeats included,
				// in linear time.
				while (i < chars.Length && j < chars_other.Length) {
					int result = chars[i].CompareTo(chars_other[j]);
					if (result == 0) {
						identityCount++;
						i++; j++;
					}
					else if (result < 0)
						i++;
					else
						j++;
				}
				// Shared characters scaled to 60, for example 6 shared across 8+8 characters gives
				// 60*12/16 = 45.
				int result2 = 60 * (identityCount * 2) / (chars.Length + chars_other.Length);
				if (result2 >= 25 && result2 > result1) //A threshold value of 25%
					return result2 * maxResult / 100;
				return result1 * maxResult / 100;
			}
			return 0;
		}

		private char[] GetSortedChars() {
			// The sorted array is cached on first use; SetName runs only in the constructor, so
			// the cache never goes stale.
			if (cached == null) {
				cached = Name.ToCharArray();
				//Sort character array
				Array.Sort(cached);
			}
			return cached;
		}
	}
}
