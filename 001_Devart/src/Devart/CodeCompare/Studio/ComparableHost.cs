/*
 * Hosts the text editor for one side of a file comparison inside a docked user control and passes
 * its painting on to whoever listens. ComparableHostFactory builds it with a shell document and a
 * FileCompareUnit, and it listens for that document closing from then on. The first SetParent call
 * takes the editor from the document's first view, hooks its paint or render event, options and
 * drag-drop, and embeds a window pane for the document. Later calls only move the control. The
 * editor's Closed notification undoes those hooks, and paint output reaches subscribers through
 * the Render event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;


namespace Devart.CodeCompare.Studio
{
	public class ComparableHost : FixedUserControl, IComparableHost
	{
		/// <summary>
		/// Set to null once the shell closes this document, so later setup takes the no-document
		/// path.
		/// </summary>
		private IDocument childDocument;
		private Devart.FileCompare.FileCompareUnit compareUnit = null;

		#region IComparableHost Members
		/// <summary>
		/// Stays null until the first SetParent call assigns it.
		/// </summary>
		private ITextEditorEx contentEditor = null;

		/// <summary>
		/// The handler is attached to a shell-wide event here and detached only in OnClosed.
		/// </summary>
		public ComparableHost( IDocument childDocument, Devart.FileCompare.FileCompareUnit compareUnit )
		{
			this.childDocument = childDocument;
			this.compareUnit = compareUnit;

			ServiceManager.Documents.DocumentClosing += DocumentClosing;
		}

		/// <summary>
		/// Called for every document the shell closes; only this host's own document clears the
		/// reference and makes the unit drop its editor, and cancel is left unchanged.
		/// </summary>
		private void DocumentClosing( IDocument document, ref bool cancel )
		{
			if ( document == childDocument )
			{
				childDocument = null;
				compareUnit.RemoveEditor();
			}
		}

		public ITextEditorEx GetEditor()
		{
			return contentEditor;
		}

		/// <summary>
		/// Makes the editor setup in SetParent run only once.
		/// </summary>
		bool isParentSetRan = false;
		#region ContentRenderrerEventSupport

		StudioDragDropService dragDropService = null;
		Control dragDropControl = null;

		/// <summary>
		/// Example: a second call with the same parent returns at once; a call with a new parent
		/// detaches from the old one, skips setup and attaches to the new one; a null parent only
		/// detaches.
		/// </summary>
		public void SetParent(IServiceProvider svcProvider, Control parentControl)
		{
			if ( Parent == parentControl && isParentSetRan )
				return;

			if ( Parent != null )
				Parent.Controls.Remove( this );

			if ( ! isParentSetRan )
			{
				isParentSetRan = true;
				if ( childDocument != null )
				{
					contentEditor = (ITextEditorEx)childDocument.Views[0].Control;

				}
				else
				{
					// With no document, a WarningTextEditor is created and gets a single border
					// instead of a window pane.
					contentEditor = new WarningTextEditor(childDocument);
				}

				if ( contentEditor is ISyntaxEditor )
				{
					((ISyntaxEditor)contentEditor).LanguageType = LanguageRegistry.DetectLanguage( compareUnit.ComparedFile );
				}

				// Editors that support diff rendering pass their RenderEventArgs straight on; the
				// others use TextPainted, which OnPaintText wraps in a GDI+ renderer, so Render
				// subscribers see one event either way.
				if ( contentEditor is IDiffRendererSupport )
				{
					((IDiffRendererSupport)contentEditor).Render += ( new RenderEventHandler( OnRender ) );
				}
				else
				{
					contentEditor.TextPainted += new PaintEventHandler( OnPaintText );
				}

				if ( contentEditor is Devart.FileCompare.ICloseNotify )
				{
					((Devart.FileCompare.ICloseNotify)contentEditor).Closed += ( new EventHandler( OnClosed ) );
				}

				StudioFileCompareOptionsSynchronizer synchronizer = svcProvider.GetService( typeof( StudioFileCompareOptionsSynchronizer ) ) as StudioFileCompareOptionsSynchronizer;
				if ( synchronizer != null && contentEditor is ISyntaxEditor )
				{
					synchronizer.SynchronizeEditorOptions( (ISyntaxEditor)(contentEditor) );
				}

				Dock = DockStyle.Fill;
			
				if ( childDocument != null )
				{
					IDocumentWindow window = ServiceManager.Windows.CreateDocumentWindowPane( childDocument );
					window.Dock = DockStyle.Fill;
					Controls.Add( window );
				
					if ( contentEditor is ISyntaxEditor )
					{			
						dragDropControl = ((ISyntaxEditor)contentEditor).DragDropTarget;
						
						dragDropService = svcProvider.GetService( typeof( StudioDragDropService ) ) as StudioDragDropService;
						// Drag and drop is registered only for Text or Unknown compared items.
						if ( compareUnit.ComparedFile.Type == ComparedItemType.Text || compareUnit.ComparedFile.Type == ComparedItemType.Unknown )
						{
							dragDropService.RegisterTarget( dragDropControl, contentEditor );
						}
					}
				
					window.Activate();
				}
				else
				{
					BorderStyle = BorderStyle.FixedSingle;
				}
			}
			if ( parentControl != null )
			{
				parentControl.Controls.Add( this );
				BringToFront();
				// Raising SizeChanged after reparenting lets size-dependent code react to the new
				// parent.
				OnSizeChanged( EventArgs.Empty );
			}
		}
		#endregion ContentRenderrerEventSupport


		#endregion

		#region IComparableHost Members

		private RenderEventHandler renderEvent = null;
		/// <summary>
		/// Handlers are kept in renderEvent, which OnPaintText and OnRender invoke with this host
		/// as sender.
		/// </summary>
		public event RenderEventHandler Render
		{
			add
			{
				renderEvent = (RenderEventHandler)Delegate.Combine(renderEvent, value);
			}
			remove
			{
				renderEvent = (RenderEventHandler)Delegate.Remove(renderEvent, value);
			}
		}

		#endregion

		/// <summary>
		/// Reverses the subscriptions made in SetParent; removing a new delegate works because
		/// delegates with the same target and method compare equal.
		/// </summary>
		private void OnClosed( object sender, System.EventArgs e )
		{
			ServiceManager.Documents.DocumentClosing -= DocumentClosing;
			
			if ( dragDropService != null )
				dragDropService.RevokeTarget( dragDropControl );

			if ( contentEditor is IDiffRendererSupport )
			{
				((IDiffRendererSupport)contentEditor).Render -= ( new RenderEventHandler( OnRender ) );
			}
			else
			{
				contentEditor.TextPainted -= ( new PaintEventHandler( OnPaintText ) );
			}
			((Devart.FileCompare.ICloseNotify)contentEditor).Closed -= ( new EventHandler( OnClosed ) );
		}

		void OnPaintText( object sender, PaintEventArgs e )
		{
			if ( renderEvent != null )
			{
				renderEvent( this, new RenderEventArgs( new GdiPlusEditorRenderer( (ITextEditor)contentEditor, e.Graphics ) ) );
			}
		}

		void OnRender( object sender, RenderEventArgs e )
		{
			if ( renderEvent != null )
			{
				renderEvent( this, e );
			}
		}
	}
}
