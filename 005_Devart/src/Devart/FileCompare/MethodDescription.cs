/*
 * Describes a parsed method so structure comparison can score how well it matches another element.
 * The constructor keeps the signature parts, the getters expose them, and GetRelevance adds
 * signature similarity to the base score. A null parameter list becomes an empty one, so the
 * counts in GetRelevance never dereference null.
 */
using System;
using System.Collections.Generic;

namespace Devart.FileCompare
{
	/// <summary>
	/// Represents a method CodeElement
	/// </summary>
	public class MethodDescription : ElementDescriptionBase, IModifierableElement
	{
		private AccessType visibilityModifier;
		private string returnType;
		private List<Parameter> parameters;
		private bool isStatic;
		private bool isGeneric;
		private bool isAbstract;
		private bool isOverride;

		public MethodDescription(string methodName, AccessType visibilityModifier, string returnType, List<Parameter> parameters,
		  bool isStatic, bool isGeneric, bool isAbstract, bool isOverride)
			: base(methodName)
		{
			this.visibilityModifier = visibilityModifier;
			this.returnType = returnType;
			this.parameters = parameters ?? new List<Parameter>();
			this.isStatic = isStatic;
			this.isGeneric = isGeneric;
			this.isAbstract = isAbstract;
			this.isOverride = isOverride;
		}

		public override ElementType Type
		{
			get { return ElementType.Method; }
		}

		public AccessType VisibilityModifier
		{
			get { return this.visibilityModifier; }
		}

		public bool IsStatic
		{
			get { return this.isStatic; }
		}

		public bool IsGeneric
		{
			get { return this.isGeneric; }
		}

		public bool IsAbstract
		{
			get { return this.isAbstract; }
		}

		public bool IsOverride
		{
			get { return this.isOverride; }
		}

		public string ReturnType
		{
			get { return this.returnType; }
		}

		public Parameter[] Parameters
		{
			// ToArray returns a new array, so callers cannot change the stored parameters through
			// it.
			get { return this.parameters.ToArray(); }
		}

		/// <summary>
		/// Same visibility adds 2 and same return type 5; the parameter lists add as for delegates
		/// (up to 20 for two or more shared parameters); each shared flag adds 1.
		/// </summary>
		public override int GetRelevance(ElementDescriptionBase other)
		{
			int relevance = base.GetRelevance(other);
			MethodDescription otherMethod = other as MethodDescription;
			if (otherMethod != null)
			{
				if (VisibilityModifier == otherMethod.VisibilityModifier)
					relevance += 2;
				if (ReturnType == otherMethod.ReturnType)
					relevance += 5;
				int identicalParameters = 0;
				int parameterListWeight = 5;
				int maxCount = Math.Max(parameters.Count, otherMethod.parameters.Count);
				int minCount = Math.Min(parameters.Count, otherMethod.parameters.Count);
				// The weight grows with the shorter list: 5 when either list is empty, 10 when the
				// shorter has one parameter, 20 when it has two or more.
				if (minCount == 1)
					parameterListWeight += 5;
				else if (minCount > 1)
					parameterListWeight += 15;
				// Equal lengths score 1. Each of the other method's parameters found here scores
				// 2, matched by Parameter.Equals on type and name.
				if (parameters.Count == otherMethod.parameters.Count)
					identicalParameters++;
				foreach (Parameter p in otherMethod.parameters)
					if (parameters.Contains(p))
						identicalParameters += 2;
				// Integer division by 2×max+1 keeps the share at or below the weight and never
				// divides by zero. For (int a, string b) against (int a, string c), the weight is
				// 20 and the score is 1+2=3, so 20*3/5 adds 12. With no parameters on either side,
				// it adds 5*1/1=5.
				relevance += parameterListWeight * identicalParameters / (maxCount * 2 + 1);
				if (IsStatic == otherMethod.IsStatic)
					relevance++;
				if (IsGeneric == otherMethod.IsGeneric)
					relevance++;
				if (IsAbstract == otherMethod.IsAbstract)
					relevance++;
				if (IsOverride == otherMethod.IsOverride)
					relevance++;
			}
			return relevance;
		}
	}
}
