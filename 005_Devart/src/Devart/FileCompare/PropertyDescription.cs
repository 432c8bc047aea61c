/*
 * Describes a parsed property so structure comparison can score how well two properties match. The
 * five-argument constructor passes isStatic as false to the full one. GetRelevance adds the
 * property's own points to the base score.
 */
using System;

namespace Devart.FileCompare
{
	/// <summary>
	/// Represents a property CodeElement
	/// </summary>
	public class PropertyDescription : ElementDescriptionBase, IModifierableElement
	{
		private AccessType visibilityModifier;
		private string propertyType;
		private bool hasGetter;
		private bool hasSetter;
		private bool isStatic;

		public PropertyDescription(string propertyName, AccessType visibilityModifier, string propertyType,
		  bool hasGetter, bool hasSetter)
			: this(propertyName, visibilityModifier, propertyType, hasGetter, hasSetter, false)
		{
		}

		public PropertyDescription(string propertyName, AccessType visibilityModifier, string propertyType,
		  bool hasGetter, bool hasSetter, bool isStatic)
			: base(propertyName)
		{
			this.visibilityModifier = visibilityModifier;
			this.propertyType = propertyType;
			this.hasGetter = hasGetter;
			this.hasSetter = hasSetter;
			this.isStatic = isStatic;
		}

		public override ElementType Type
		{
			get { return ElementType.Property; }
		}

		public AccessType VisibilityModifier
		{
			get { return this.visibilityModifier; }
		}

		public bool IsStatic
		{
			get { return this.isStatic; }
		}

		public string PropertyType
		{
			get { return this.propertyType; }
		}

		public bool HasGetter
		{
			get { return this.hasGetter; }
		}

		public bool HasSetter
		{
			get { return this.hasSetter; }
		}

		/// <summary>
		/// Same visibility adds 2; same type, getter presence and setter presence add 5 each.
		/// </summary>
		public override int GetRelevance(ElementDescriptionBase other)
		{
			int relevance = base.GetRelevance(other);
			PropertyDescription st = other as PropertyDescription;
			// Points are added only when the other element is also a property; otherwise the base
			// score is returned as it is.
			if (st != null)
			{
				if (this.VisibilityModifier == st.VisibilityModifier)
					relevance += 2;
				if (this.PropertyType == st.PropertyType)
					relevance += 5;
				if (this.HasGetter == st.HasGetter)
					relevance += 5;
				if (this.HasSetter == st.HasSetter)
					relevance += 5;
			}
			// For example, two public string properties, one get-only and one read-write, score
			// 2+5+5 = 12 above the base. Identical signatures reach the most, 17.
			return relevance;
		}
	}
}
