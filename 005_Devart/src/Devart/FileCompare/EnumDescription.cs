/*
 * Describes an enum element for linking. It reports the Enum kind, holds the visibility and the
 * line where the body starts, and adds to the base relevance when compared with another enum.
 */
using System;

namespace Devart.FileCompare
{
	/// <summary>
	/// Represents C# enum CodeElement
	/// </summary>
	public class EnumDescription : ElementDescriptionBase, IBodyContainer, IModifierableElement
	{
		private AccessType visibilityModifier;
		private int bodyStartLine;

		public EnumDescription(string enumName, AccessType visibilityModifier, int bodyStartLine)
			: base(enumName)
		{
			this.visibilityModifier = visibilityModifier;
			this.bodyStartLine = bodyStartLine;
		}

		#region ElementDescription Implementation

		public override ElementType Type
		{
			get { return ElementType.Enum; }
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

		public virtual bool IsStatic
		{
			get
			{
				// NOTE: always return false
				return false;
			}
		}

		#endregion

		#region ElementDescripton Members

		/// <summary>
		/// Another enum with equal visibility adds 2 to the base score. Any other description gets
		/// only the base score.
		/// </summary>
		public override int GetRelevance(ElementDescriptionBase other)
		{
			int relevance = base.GetRelevance(other);
			EnumDescription st = other as EnumDescription;
			if (st != null)
			{
				if (this.VisibilityModifier == st.VisibilityModifier)
				{
					relevance += 2;
				}
			}
			return relevance;
		}

		#endregion 

		#region IBodyContainer Members

		/// <summary>
		/// Unlike the visibility, this value can be reassigned after construction.
		/// </summary>
		public int BodyStartLine
		{
			get { return this.bodyStartLine; }
			set { this.bodyStartLine = value; }
		}

		#endregion
	}
}
