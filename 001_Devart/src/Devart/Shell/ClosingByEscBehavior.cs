namespace Devart.Shell
{
	/// <summary>
	/// Values are fixed explicitly; Prompt is 0, so an unset field means Prompt.
	/// </summary>
	public enum ClosingByEscBehavior
	{
		Prompt = 0,
		Close = 1,
		None = 2,
		// The names the Esc actions and the Environment page use for the same choices.
		Auto = Prompt,
		AllWindows = Close,
	}
}
