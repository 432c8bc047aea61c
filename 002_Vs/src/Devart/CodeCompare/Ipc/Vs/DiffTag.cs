using Microsoft.VisualStudio.Text.Tagging;

namespace Devart.CodeCompare.Ipc.Vs
{
    /// <summary>
    /// Адорнер области, находящейся в дифе
    /// </summary>
    public class DiffTag : TextMarkerTag
    {
        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public DiffTag()
            : base(global::ResolvedStrings.ResolveString(551437647))
        {
        }
    }
}
