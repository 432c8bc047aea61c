/*
 * Sequences yields eight fixed integers, three of them XORed with the seed, and ComputeStreamKey
 * in Strings folds them into its key. LicenseChecker compares the assembly's public key token with
 * two embedded byte arrays. When the check fails, it starts a thread that shows ProductInfoDialog
 * and returns false.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Devart.Shell;

internal static class Sequences
{
	internal static IEnumerable<int> ValueSequence(int seed)
	{
		yield return -397178866;
		yield return seed ^ -695721481;
		yield return 526421700;
		yield return seed ^ -695721481;
		yield return 1516148281;
		yield return seed ^ -340313646;
		yield return 1848693177;
		yield return -405885643;
	}
}

internal static class LicenseChecker
{
	internal static bool CheckLicense(Assembly assembly, IProductInfo productInfo)
	{
		byte[] alternateToken = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		byte[] expectedToken = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
		byte[] token = assembly.GetName().GetPublicKeyToken();
		bool matches = token.Length == expectedToken.Length;
		if (matches)
		{
			for (int i = 0; i < token.Length; i++)
			{
				if (token[i] != expectedToken[i])
				{
					matches = false;
					break;
				}
			}
		}
		bool sameLength = token.Length == alternateToken.Length;
		if (matches)
		{
			for (int i = 0; i < token.Length; i++)
			{
				if (token[i] != alternateToken[i])
				{
					matches = false;
					break;
				}
			}
		}
		if (!sameLength && !matches)
		{
			// With both builds 0, ShowOnce passes its build check because 0 <= 0, and the
			// foreground thread keeps the process alive until the dialog closes.
			Thread thread = new Thread(() => ProductInfoDialog.ShowOnce(productInfo, 0, 0));
			thread.IsBackground = false;
			thread.Start();
			return false;
		}
		return true;
	}
}
