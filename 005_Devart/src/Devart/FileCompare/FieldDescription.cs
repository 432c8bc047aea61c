/*
 * Describes a field element by type, initializer text, visibility and static flag. When compared
 * with another field, it adds to the base relevance for each of these that the two share.
 */
using System;

namespace Devart.FileCompare
{
	/// <summary>
	/// Represents C# field CodeElement
	/// </summary>
	public class FieldDescription : ElementDescriptionBase, IModifierableElement
	{
		private string fieldType;
		private string initExpression;
		private AccessType visibilityModifier;
		private bool isStatic;

		public FieldDescription(string fieldName, string fieldType, string initExpression, AccessType visibilityModifier, bool isStatic)
			: base(fieldName)
		{
			this.fieldType = fieldType;
			this.initExpression = initExpression;
			this.visibilityModifier = visibilityModifier;
			this.isStatic = isStatic;
		}

		#region ElementDescription Members

		public override ElementType Type
		{
			get { return ElementType.Field; }
		}

		#endregion

		#region Field Specific

		public string FieldType
		{
			get
			{
				return this.fieldType;
			}
		}

		public string InitExpression
		{
			get
			{
				return this.initExpression;
			}
		}

		#endregion

		#region IModifiebleElement Members

		public AccessType VisibilityModifier
		{
			get
			{
				return this.visibilityModifier;
			}
		}

		#endregion

		#region IStaticElement Members

		public bool IsStatic
		{
			get
			{
				return this.isStatic;
			}
		}

		#endregion
		#region ElementDescripton Members

		/// <summary>
		/// Against another field, equal visibility adds 2, an equal type adds 5, and an identical
		/// non-empty initializer adds 5. A shared static flag adds 2 if both are static and 1 if
		/// both are not. For example, two instance fields with equal visibility and type and no
		/// initializer gain 2 + 5 + 1 = 8. A property, though linkable with a field, gets only the
		/// base score here.
		/// </summary>
		public override int GetRelevance(ElementDescriptionBase other)
		{
			int relevance = base.GetRelevance(other);
			FieldDescription st = other as FieldDescription;
			if (st != null)
			{
				if (this.VisibilityModifier == st.VisibilityModifier)
				{
					relevance += 2;
				}
				if (this.FieldType == st.FieldType)
				{
					relevance += 5;
				}
				if (!String.IsNullOrEmpty(this.InitExpression) && this.InitExpression == st.InitExpression)
				{
					relevance += 5;
				}
				if (this.IsStatic == st.IsStatic)
				{
					relevance += (this.IsStatic) ? 2 : 1;
				}
			}
			return relevance;
		}

		#endregion
	}
}
