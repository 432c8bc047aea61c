using System.ComponentModel.Composition;
using System.Windows.Media;

using Microsoft.VisualStudio.Text.Classification;
using Microsoft.VisualStudio.Utilities;
using Devart.CodeCompare.Vs;

namespace Devart.CodeCompare.Ipc.Vs
{
    /// <summary>
    /// Класс, описывающий формат выделения различий
    /// </summary>
    [Export(typeof(EditorFormatDefinition))]
    [UserVisible(true)]
    [Name(DiffTagManager.TagName)]
    public class DiffTagFormatDefinition : MarkerFormatDefinition
    {
        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public DiffTagFormatDefinition()
        {
            // The highlight colour is opaque light blue, with RGB values 191, 234, 255.
            BackgroundColor = Color.FromArgb(0xFF, 0xBF, 0xEA, 0xFF);
            // A transparent foreground leaves the text colour unchanged, so only the background is
            // painted.
            ForegroundColor = Colors.Transparent;
            DisplayName = global::ResolvedStrings.ResolveString(551437690);
            // The ZOrder decides whether this marker is drawn above or below other markers on the
            // same text.
            ZOrder = 5;
        }
    }

    /// <summary>
    /// The same format under the name DiffTag's marker type has in this build (hidden string
    /// 551437647 gives the placeholder made from its id): the two names agree only once decoded.
    /// </summary>
    [Export(typeof(EditorFormatDefinition))]
    [Name("20de454f-0000-0000-0000-000000000000")]
    public class DiffTagFormatDefinitionByMarkerName : DiffTagFormatDefinition
    {
    }
}
