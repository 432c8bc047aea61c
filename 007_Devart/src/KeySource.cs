/// <summary>
/// Stands in for the obfuscator's key source that Strings reads when it opens its hidden resource.
/// That resource is not in this build, so Strings never gets this far; this is only what compiles.
/// </summary>
internal static class KeySource
{
	internal static long GetValue()
	{
		return 0;
	}
}
