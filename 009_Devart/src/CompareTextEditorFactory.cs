/*
 * Wraps a Visual Studio window frame into an editor object for the compare view. A supported frame
 * gets a WPF editor adapter. If that throws, the failure is traced and shown, except that some
 * extensions whose inner error is NotSupportedEditorException close the frame with
 * SilentCloseOptions and yield null. All other paths end in a FrameTextEditor.
 */
using System;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.CodeCompare.Vs;

// Implements interface that allows us to create our non-standard view
// in the given document window.
internal sealed class CompareTextEditorFactory : IVsTextEditorFactory
{
  private const uint SilentCloseOptions = 0x10100u;

  public CompareTextEditorFactory()
  {
  }

  public Devart.Shell.ITextEditorEx WrapTextEditor(IServiceProvider serviceProvider, IVsWindowFrame frame)
  {
    string extension, type;

    try
    {
      // Unsupported frames skip the adapter without error and fall through to FrameTextEditor.
      if (VsDocumentUtils.IsFrameSupported(frame))
      {
        return new VsWpfEditorAdapter(serviceProvider, frame);
      }
    }
    catch (Exception exception)
    {
      extension = string.Empty;
      type = string.Empty;

      try
      {
        // Extension and editor type are only for the message; if reading them throws they stay
        // empty.
        extension = Path.GetExtension(VsDocumentUtils.GetDocumentMoniker(frame));
        type = VsDocumentUtils.GetDocumentEditorTypeGuid(frame).ToString();
      }
      catch { }

      if (exception.InnerException is NotSupportedEditorException && VsLanguageServiceUtils.ShouldBeSlientlyClosed(extension.ToLowerInvariant()))
      {
        frame.CloseFrame(SilentCloseOptions);
        return null;
      }

      exception = new InvalidOperationException(String.Format(Devart.CodeCompare.Vs.Properties.Resources.FailedToWrapEditor, extension, type), exception);
      Devart.Shell.Compare.Tracer.WriteException(exception);

      if (serviceProvider.GetService(typeof(Devart.Shell.Compare.IOperationFailedProvider)) != null)
      {
        (serviceProvider.GetService(typeof(Devart.Shell.Compare.IOperationFailedProvider)) as Devart.Shell.Compare.IOperationFailedProvider).ShowError(exception);
      }
    }

    return new FrameTextEditor(serviceProvider, frame);
  }
}
