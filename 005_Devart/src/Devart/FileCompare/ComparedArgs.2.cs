namespace Devart.FileCompare {
	public partial class ComparedArgs {
		/// <summary>
		/// Initializes an empty set: no files, no close handler, no source control.
		/// </summary>
		public ComparedArgs()
			: this(null, null, default(Devart.Shell.Compare.ComparisonLayout)) {
		}
	}
}
