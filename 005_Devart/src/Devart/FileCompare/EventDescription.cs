/*
 * Describes an event element by visibility, declared type and whether it has add and remove
 * accessors. It scores how closely another event matches on those points, on top of the base
 * relevance used by the element linker.
 */
using System;

namespace Devart.FileCompare
{
	/// <summary>
	/// Represents C# event CodeElement
	/// </summary>
	public class EventDescription : ElementDescriptionBase, IModifierableElement
	{
		private AccessType visibilityModifier;
		private string returnType;
		private bool hasAdder;
		private bool hasRemover;

		public EventDescription(string propertyName, AccessType visibilityModifier, string returnType,
		  bool hasAdder, bool hasRemover)
			: base(propertyName)
		{
			this.visibilityModifier = visibilityModifier;
			this.returnType = returnType;
			this.hasAdder = hasAdder;
			this.hasRemover = hasRemover;
		}

		#region ElementDescription Members

		public override ElementType Type
		{
			get { return ElementType.Event; }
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

		#region Event specific

		public string ReturnType
		{
			get { return returnType; }
		}

		public bool HasAdder
		{
			get { return this.hasAdder; }
		}

		public bool HasRemover
		{
			get { return this.hasRemover; }
		}

		#endregion

		#region ElementDescripton Members

		/// <summary>
		/// Against another event, equal visibility adds 2, and an equal type, equal adder presence
		/// and equal remover presence add 5 each, for up to 17 over the base. Two events that both
		/// lack an adder still count as matching. Types compare as strings with ==, so two null
		/// types also match. Any other description gets only the base score.
		/// </summary>
		public override int GetRelevance(ElementDescriptionBase other)
		{
			int relevance = base.GetRelevance(other);
			EventDescription st = other as EventDescription;
			if (st != null)
			{
				if (this.VisibilityModifier == st.VisibilityModifier)
				{
					relevance += 2;
				}
				if (this.ReturnType == st.ReturnType)
				{
					relevance += 5;
				}
				if (this.HasAdder == st.HasAdder)
				{
					relevance += 5;
				}
				if (this.HasRemover == st.HasRemover)
				{
					relevance += 5;
				}
			}

			return relevance;
		}

		#endregion
	}
}
