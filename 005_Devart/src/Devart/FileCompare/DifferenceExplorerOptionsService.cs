using System;

namespace Devart.FileCompare {
	/// <summary>
	/// The static class, which controls the difference explorer options.
	/// </summary>
	public static class DifferenceExplorerOptionsService {
		/// <summary>
		/// Occurs when the difference explorer options changed
		/// </summary>
		public static event EventHandler OptionsChanged;
		private static bool hideIdenticalMembers = true;
		private static bool isTypeAndAlphabeticalSort = true;

		/// <summary>
		/// Indicates whether the identical members hidden
		/// </summary>
		public static bool HideIdenticalMembers {
			get { return hideIdenticalMembers; }
			set {
				if(hideIdenticalMembers != value) {
					hideIdenticalMembers = value;
					// The event is raised only on a real change, so setting the same value again
					// does not cause a refresh.
					OnOptionsChanged();
				}
			}
		}

		/// <summary>
		/// Indicates whether the types sorted by alphabet
		/// </summary>
		public static bool SortByTypeAndAlphabetical {
			get { return isTypeAndAlphabeticalSort; }
			set {
				if(isTypeAndAlphabeticalSort != value) {
					isTypeAndAlphabeticalSort = value;
					OnOptionsChanged();
				}
			}
		}

		private static void OnOptionsChanged() {
			if(OptionsChanged != null)
				OptionsChanged(null, EventArgs.Empty);
		}
	}
}
