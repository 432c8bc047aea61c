/*
 * Reports whether the product-info service's license status is nonzero, validating first when
 * showErrors is set.
 */
using Devart.CodeCompare;
using Devart.Shell;

internal sealed class LicenseTrialChecker : Devart.Shell.Compare.ITrialChecker  { 
	public System.Boolean CheckTrial(System.Boolean showErrors) {
		ILaysenseInfo laysense = (ILaysenseInfo)GlobalServices.ProductInfo;
		if (showErrors)
			laysense.ValidateLaysense(15);

		// Masking to 16 bits gives 0–65535, so status <= 0 means exactly zero.
		int status = laysense.LaysenseStatus & 0xFFFF;

		if (status <= 0)
			return false;

		return true;
	} 
}
