/*
 * Holds one glyph strip loaded from an embedded resource and maps a code element to an index in
 * it. Each element type has a base index, and fixed offsets are added for the static and
 * visibility modifiers.
 */
using System.Drawing;
using System.Reflection;

using Devart.FileCompare;


// Code Element Image List
internal static class ElementIcons
{
	#region Private Members

	/// <summary>
	/// Loaded once when the class is first used; every caller of GetIconStrip gets this same Image
	/// instance.
	/// </summary>
	private static readonly Image m_image = Image.FromStream(
	 Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.FileComparePlugin.QuickSearchTreeView_TreeView_Glyphs.png"));

	#endregion Private Members

	#region Public Members

	public static Image GetIconStrip()
	{
		return m_image;
	}

	#endregion Public Members

	#region Help Methods

	/// <summary>
	/// Returns -1 for a null element or for a type with no case, so callers must handle that value.
	/// </summary>
	public static int GetIconIndex(CodeElement ce)
	{
		int imageIndex = -1;
		if (ce != null)
		{
			switch (ce.Description.Type)
			{
				case ElementType.Root:
					imageIndex = 0;
					break;
				case ElementType.Import:
					imageIndex = 151;
					break;
				case ElementType.Namespace:
					imageIndex = 1;
					break;
				case ElementType.Interface:
					imageIndex = 13;
					break;
				case ElementType.Class:
					imageIndex = 7;
					break;
				case ElementType.Struct:
					imageIndex = 19;
					break;
				case ElementType.Enum:
					imageIndex = 25;
					break;
				case ElementType.Delegate:
					imageIndex = 31;
					break;
				case ElementType.Method:
					imageIndex = 61;
					break;
				case ElementType.Property:
					imageIndex = 103;
					break;
				case ElementType.Event:
					imageIndex = 139;
					break;
				case ElementType.Field:
					imageIndex = 85;
					break;
				default:
					imageIndex = -1;
					break;
			}
		}

		// This test also guards against a null element, since ce is read only after an index was
		// found for it.
		if (imageIndex != -1)
		{
			var modElem = ce.Description as IModifierableElement;
			if (modElem != null)
			{
				// The offsets add up: a private static method gives 61 + 6 + 4 = 71, while a
				// public element gets no visibility offset.
				if (modElem.IsStatic)
				{
					imageIndex = imageIndex + 6;
				}

				switch (modElem.VisibilityModifier)
				{
					case AccessType.Internal:
						imageIndex = imageIndex + 1;
						break;
					case AccessType.ProtectedInternal:
					case AccessType.Protected:
						imageIndex = imageIndex + 3;
						break;
					case AccessType.Private:
						imageIndex = imageIndex + 4;
						break;
				}
			}
		}

		return imageIndex;
	}

	#endregion Help Methods
}
