using System.Collections.Generic;

namespace Devart.FileCompare {
	/// <summary>
	/// Actually keeps list of <see cref="Devart.FileCompare.ComparedArgs"/> class
	/// </summary>
	public sealed class ComparedArgsMap : Dictionary<string, ComparedArgs> {
		/// <summary>
		/// The private constructor keeps Instance as the only map; one map serves every comparison
		/// document in the process.
		/// </summary>
		private ComparedArgsMap() { }
		private static readonly ComparedArgsMap instance = new ComparedArgsMap();
		/// <summary>
		/// Gets the instance of this class (singleton)
		/// </summary>
		public static ComparedArgsMap Instance {
			get { return instance; }
		}

		/// <summary>
		/// Gets the <see cref="Devart.FileCompare.ComparedArgs"/> instance by the specified key, or if there is no key, returns <see cref="Devart.FileCompare.ComparedArgs.Empty"/>
		/// </summary>
		/// <param name="moniker">Moniker of diff document</param>
		/// <returns>The <see cref="Devart.FileCompare.ComparedArgs"/> instance</returns>
		public ComparedArgs GetArguments(string moniker) {
			ComparedArgs args;
			if (TryGetValue(moniker, out args))
				return args;
			// An unknown moniker returns a new empty set rather than null or an exception, so
			// callers need no null check.
			return ComparedArgs.Empty;
		}
		/// <summary>
		/// Gets the <see cref="Devart.FileCompare.ComparedArgs"/> instance by the specified key, or if there is no key, returns <see cref="Devart.FileCompare.ComparedArgs.Empty"/>
		/// </summary>
		public new ComparedArgs this[string moniker] {
			get {
				return GetArguments(moniker);
			}
		}
	}
}
