using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Shell;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Service for creating edit controls.
	/// </summary>
	public class InlineEditBoxService
	{
		#region Delegates
		/// <summary>
		/// Delegate for OnEditBoxApply event.
		/// </summary>
		/// <param name="sender">InlineEditBoxService sender.</param>
		/// <param name="args">EditBoxApplyEventArgs args.</param>
		public delegate void EditBoxApplyDelegate(object sender, EditBoxApplyEventArgs args);
		#endregion

		#region Fields
		/// <summary>
		/// Hosts at most one inline TextBox at a time. StartEdit throws while one exists, and the
		/// box is removed after every apply or cancel.
		/// </summary>
		private TextBox _editBox;
		/// <summary>
		/// Re-entrancy guard, true only while ApplyEdit runs. LostFocus, KeyDown or CancelEdit
		/// raised from inside the apply handler or the removal then cannot apply a second time.
		/// </summary>
		private bool _isApplying;
		private string _startText;
		private EditBoxApplyDelegate _applyHandler;
		#endregion


		/// <summary>
		/// Initializes an instance of <see cref="InlineEditBoxService"/>.
		/// </summary>
		public InlineEditBoxService()
		{
		}
		#region Properties
		/// <summary>
		/// Gets a value indicating whether edit box control is active.
		/// </summary>
		public bool IsInEditing
		{
			get { return _editBox != null; }
		}
		private TextBox EditBox
		{
			get
			{
				return _editBox;
			}
			set
			{
				_editBox = value;
				// Assign the box only through this property. It keeps the shared
				// InlineEditorAccount flag equal to IsInEditing: true while a box exists, false
				// once it is removed.
				InlineEditorAccount.IsInlineEditorActive = IsInEditing;
			}
		}
		#endregion

		/// <summary>
		/// Creates the edit control.
		/// </summary>
		/// <param name="parent">Parent control for edit box.</param>
		/// <param name="rect">Location and size of edit box.</param>
		/// <param name="text">Initial edit box text.</param>
		/// <param name="editBoxApplyHandler">Handler for EditBoxApply event.</param>
		public void StartEdit(Control parent, Rectangle rect, string text, EditBoxApplyDelegate editBoxApplyHandler)
		{
			if (parent == null) throw new ArgumentNullException("parent");
			if (EditBox != null) throw new ArgumentException("Edit box is already created");

			// Set fields
			_startText = text;
			_isApplying = false;
			_applyHandler = editBoxApplyHandler;

			// Create box
			EditBox = new TextBox();
			// With AutoSize on, a single-line TextBox keeps its font-based height and ignores the
			// height in rect.
			EditBox.AutoSize = false;
			EditBox.Location = rect.Location;
			EditBox.Size = rect.Size;
			EditBox.BorderStyle = BorderStyle.FixedSingle;

			// Add events
			EditBox.LostFocus += new EventHandler(TextBox_LostFocus);
			EditBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);

			// Add edit box
			EditBox.Text = text;
			parent.Controls.Add(EditBox);
			EditBox.Focus();
		}

		/// <summary>
		/// Resize active edit box.
		/// </summary>
		/// <param name="newRect"></param>
		public void ResizeEdit(Rectangle newRect)
		{
			if (EditBox == null) throw new ArgumentException("Edit box is not created");

			// Location and size are applied in one layout pass instead of two.
			EditBox.Parent.SuspendLayout();
			EditBox.Location = newRect.Location;
			EditBox.Size = newRect.Size;
			EditBox.Parent.ResumeLayout(true);
		}

		/// <summary>
		/// Cancel edit mode
		/// </summary>
		public void CancelEdit()
		{
			if (EditBox == null) throw new ArgumentException("Edit box is not created");
			// Ignored while an apply is already running, because the box is being removed.
			if (_isApplying)
				return;

			ApplyEdit(false);
		}

		#region Private methods
		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (_isApplying)
				return;

			// Enter applies and Escape cancels; other keys go to the TextBox.
			if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
			{
				ApplyEdit(e.KeyCode == Keys.Return);
			}
		}

		private void TextBox_LostFocus(object sender, EventArgs e)
		{
			if (_isApplying)
				return;

			// Leaving the box commits the edit, the same as Enter.
			ApplyEdit(true);
		}

		private void ApplyEdit(bool isApply)
		{
			_isApplying = true;

			// The handler runs while the box is still parented, so it can read EditorControl.Text.
			// IsTextChanged is an ordinal comparison with the starting text.
			if (_applyHandler != null)
				_applyHandler(this, new EditBoxApplyEventArgs(EditBox, isApply, _startText != EditBox.Text));
			RemoveEditBox();

			_isApplying = false;
		}

		private void RemoveEditBox()
		{
			if (EditBox == null)
				throw new ArgumentException("Edit box is not created");

			Control parent = EditBox.Parent;
			if (parent == null)
				throw new InvalidOperationException("Edit box control has no parent");

			// Remove events
			EditBox.LostFocus -= new EventHandler(TextBox_LostFocus);
			EditBox.KeyDown -= new KeyEventHandler(TextBox_KeyDown);

			// Remove box
			parent.Controls.Remove(EditBox);
			// Cleared before the parent gets focus, so IsInEditing and the shared flag are already
			// false when focus handlers run.
			EditBox = null;
			parent.Focus();
			parent.Refresh();
		}
		#endregion

		/// <summary>
		/// Provides information about applied edit box.
		/// </summary>
		public class EditBoxApplyEventArgs : EventArgs
		{
			/// <summary>
			/// The box is removed from its parent as soon as the apply handler returns, so read it
			/// only inside the handler.
			/// </summary>
			private readonly TextBox _editBox;
			private readonly bool _isApply;
			private readonly bool _isTextChanged;

			/// <summary>
			/// Creates new instance of EditBoxApplyEventArgs.
			/// </summary>
			/// <param name="editorControl">Editor control</param>
			/// <param name="isApply">If <b>true</b> edit box was applied, otherwise - cancelled.</param>
			/// <param name="isTextChanged">If <b>true</b> edit box text changed.</param>
			public EditBoxApplyEventArgs(TextBox editorControl, bool isApply, bool isTextChanged)
			{
				_editBox = editorControl;
				_isApply = isApply;
				_isTextChanged = isTextChanged;
			}

			/// <summary>
			/// Gets an instance of active edit control.
			/// </summary>
			public TextBox EditorControl
			{
				get { return _editBox; }
			}

			/// <summary>
			/// Gets a value indicating whether edit box was applied. If false, edit box was cancelled.
			/// </summary>
			public bool IsApply
			{
				get { return _isApply; }
			}

			/// <summary>
			/// Gets value indicating whether content text was changed.
			/// </summary>
			public bool IsTextChanged
			{
				get { return _isTextChanged; }
			}
		}
	}
}
