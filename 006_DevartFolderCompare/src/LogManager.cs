/*
 * Collects error text in memory and later shows it in one error dialog, through a message service
 * resolved from the IoC container. Messages stay until Clear is called or ShowMessages is asked to
 * clear them.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Shell.Compare;

namespace Devart.FolderCompare
{
	public sealed class LogManager : ILogService
	{
		private readonly List<string> _messages;
		private readonly IocServiceProvider _context;

		public LogManager(IocServiceProvider serviceProvider)
		{

			_context = serviceProvider;
			_messages = new List<string>();
		}

		private bool IsEmpty()
		{
			return _messages.Count == 0;
		}

		#region ILogService Members
		public void Clear()
		{
			_messages.Clear();
		}

		public void WriteMessage(string message)
		{
			_messages.Add(message);
		}

		public void ShowMessages(bool bClear)
		{
			if (IsEmpty())
				return;

			IMessageService service = _context.TryResolve<IMessageService>();
			if (service != null)
			{
				StringBuilder text = new StringBuilder();
				if (_messages.Count == 1)
				{
					text.AppendLine("During compare some exception or error occured:");
				}
				else
				{
					text.AppendLine("During compare some exceptions or errors occured:");
				}
				// Only the first 10 messages are listed; with 12 messages, entries 0 to 9 are
				// shown and the remaining two are marked only by the trailing ellipsis below.
				foreach (string mes in _messages.Count > 10 ? _messages.GetRange(0, 10) : _messages)
				{
					text.AppendLine(mes);
				}
				if (_messages.Count > 10)
					text.Append("...");

				service.ShowMessage(text.ToString(), MessageBoxIcon.Error);
			}

			// Clearing happens even when no message service was resolved, so the messages are then
			// dropped without being shown.
			if (bClear)
				Clear();
		}
		#endregion
	}
}
