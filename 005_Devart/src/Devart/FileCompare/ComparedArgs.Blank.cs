namespace Devart.FileCompare {
	public partial class ComparedArgs {
		/// <summary>
		/// Initializes the set of a new comparison: two blank files (each opens as an unnamed
		/// document), no close handler, no source control.
		/// </summary>
		public ComparedArgs()
			: this(null, null, default(Devart.Shell.Compare.ComparisonLayout), ComparedFile.Empty, ComparedFile.Empty) {
		}
	}
}
