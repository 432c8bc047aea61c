using System;
using System.Collections.Generic;

namespace Devart.FileCompare {
	/// <summary>
	/// The specific description of delegates
	/// </summary>
	public class DelegateDescription : ElementDescriptionBase, IModifierableElement {
		private AccessType accessType;
		private string returnType;
		private List<Parameter> delegateParameters;

		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.DelegateDescription"/> class.
		/// </summary>
		/// <param name="methodName">The name of method</param>
		/// <param name="visibilityModifier">Visibility modifier of the delegate</param>
		/// <param name="returnType">Returned values</param>
		/// <param name="delegateParameters">Parameters of the delegate</param>
		public DelegateDescription(string methodName, AccessType visibilityModifier, string returnType, List<Parameter> delegateParameters)
			: base(methodName) {
			this.accessType = visibilityModifier;
			this.returnType = returnType;
			this.delegateParameters = delegateParameters;
		}

		/// <summary>
		/// Identifies the type of element that is described by instance of this class.
		/// </summary>
		public override ElementType Type {
			get { return ElementType.Delegate; }
		}

		/// <summary>
		/// Gets the access type of the delegate
		/// </summary>
		public AccessType VisibilityModifier {
			get { return accessType; }
		}

		/// <summary>
		/// Gets a value indicating whether the type is <see langword="static"/>
		/// </summary>
		public virtual bool IsStatic {
			get {return false; }
		}

		/// <summary>
		/// Gets the return value of the delegate
		/// </summary>
		public string ReturnType {
			get { return returnType; }
		}

		/// <summary>
		/// Gets the delegate's parameters
		/// </summary>
		public Parameter[] Parameters {
			get { return delegateParameters.ToArray(); }
		}

		/// <summary>
		/// Gets the relevance between the specified delegate and the delegate in the <paramref name="other"/> parameters
		/// </summary>
		/// <param name="other">The specified delegate description</param>
		public override int GetRelevance(ElementDescriptionBase other) {
			DelegateDescription otherMethod = other as DelegateDescription;
			int relevance = base.GetRelevance(other);
			if (otherMethod != null) {
				if (VisibilityModifier == otherMethod.VisibilityModifier)
					relevance+=2;
				int identicalParameters = 0;
				int parameterListWeight = 5;
				// Parameters builds a new array on every call.
				int maxCount = Math.Max(delegateParameters.Count, otherMethod.Parameters.Length);
				int minCount = Math.Min(delegateParameters.Count, otherMethod.Parameters.Length);
				// A shared parameter list weighs 5 when it is empty, 10 with one parameter and 20
				// with more.
				if (minCount == 1)
					parameterListWeight += 5;
				else if (minCount > 1)
					parameterListWeight += 15;
				if (ReturnType == otherMethod.ReturnType)
					identicalParameters++;
				// Each parameter match counts 2 and a matching return type counts 1; both use
				// Parameter equality.
				foreach (Parameter p in otherMethod.Parameters)
					if (delegateParameters.Contains(p))
						identicalParameters+=2;
				// Example: two matching parameters out of 2 with the same return type give 20*5/5
				// = 20 points; the +1 keeps the divisor above zero.
				relevance += parameterListWeight * identicalParameters / (maxCount * 2 + 1);
			}
			return relevance;
		}
	}
}
