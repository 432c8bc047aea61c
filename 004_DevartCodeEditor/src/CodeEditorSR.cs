namespace Devart.CodeEditor
{
	using System.Reflection;
	
	
	/// <summary>Utility class for localized resources (represents a resource file in this directory).</summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	class CodeEditorSR {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal CodeEditorSR() {
		}
		
		/// <summary>Returns the cached ResourceManager instance used by this class.</summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				// The resource manager is created once on first use and cached; a race only builds
				// a second identical instance.
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.CodeEditor.CodeEditorSR", typeof(CodeEditorSR).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>Overrides the current thread's CurrentUICulture property for all resource lookups using this strongly typed resource class.</summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				// When null, lookups use the current thread's UI culture.
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		/// <summary>Looks up a localized string similar to Code Completion.</summary>
		internal static string EditCodeCompletionBar_DisplayName {
			get {
				// Resource keys use dots where the property names use underscores or run together,
				// so the key strings must stay as they are when renamed.
				return ResourceManager.GetString("EditCodeCompletionBar.DisplayName", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Co&amp;mment.</summary>
		internal static string EditCommentCodeCmdText {
			get {
				// The "&" in the text marks the menu access key.
				return ResourceManager.GetString("EditCommentCodeCmd.Text", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Comment Code.</summary>
		internal static string EditCommentCodeCmdToolTip {
			get {
				return ResourceManager.GetString("EditCommentCodeCmd.ToolTip", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Comp&amp;lete Word.</summary>
		internal static string EditCompleteWordCmdText {
			get {
				return ResourceManager.GetString("EditCompleteWordCmd.Text", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Complete Word.</summary>
		internal static string EditCompleteWordCmdToolTip {
			get {
				return ResourceManager.GetString("EditCompleteWordCmd.ToolTip", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Member List.</summary>
		internal static string EditListMembersCmdText {
			get {
				return ResourceManager.GetString("EditListMembersCmd.Text", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to List Members.</summary>
		internal static string EditListMembersCmdToolTip {
			get {
				return ResourceManager.GetString("EditListMembersCmd.ToolTip", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to &amp;Parameter Info.</summary>
		internal static string EditParameterInfoCmdText {
			get {
				return ResourceManager.GetString("EditParameterInfoCmd.Text", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Parameter Info.</summary>
		internal static string EditParameterInfoCmdToolTip {
			get {
				return ResourceManager.GetString("EditParameterInfoCmd.ToolTip", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to &amp;Quick Info.</summary>
		internal static string EditQuickInfoCmdText {
			get {
				return ResourceManager.GetString("EditQuickInfoCmd.Text", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Quick Info.</summary>
		internal static string EditQuickInfoCmdToolTip {
			get {
				return ResourceManager.GetString("EditQuickInfoCmd.ToolTip", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Un&amp;comment.</summary>
		internal static string EditUncommentCodeCmdText {
			get {
				return ResourceManager.GetString("EditUncommentCodeCmd.Text", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Uncomment Code.</summary>
		internal static string EditUncommentCodeCmdToolTip {
			get {
				return ResourceManager.GetString("EditUncommentCodeCmd.ToolTip", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to &amp;Go To Definition.</summary>
		internal static string GotoDefinitionCmdText {
			get {
				return ResourceManager.GetString("GotoDefinitionCmd.Text", resourceCulture);
			}
		}
		
		/// <summary>Looks up a localized string similar to Go To Definition.</summary>
		internal static string GotoDefinitionCmdToolTip {
			get {
				return ResourceManager.GetString("GotoDefinitionCmd.ToolTip", resourceCulture);
			}
		}
	}
}
