/*
 * Sets up product identity on construction: version strings from the executing assembly's version,
 * the window title, the instance description, the config folder, a registry path and several URLs.
 * Most paths join fixed prefixes with CompareResources.ProductName(true). The version text is
 * stored in a private field and returned by GetVersionText.
 */
using System;
using System.Reflection;

using Devart.CodeCompare;

internal sealed class AppEnvironment : CompareResources {
	public AppEnvironment() {
		string productName = "CodeCompare";
		string companyName = "Devart";
		string registrationRoot = "/DevartSoft/";
		string historyRoot = "Laysense ";
		System.Reflection.AssemblyName assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
		string versionCode;
		string text;

		int major = assemblyName.Version.Major;
		// Minor is padded to two digits, so version 5.3 gives "5" + "03" = "503".
		versionCode = major.ToString() + assemblyName.Version.Minor.ToString("D2");

		text = string.Format("AppVer:{0}.{1}.{2}", assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build);
		SetVersionText(text);
		RegisterProduct(new Guid("A820F3AA-4BAC-4F36-ABC1-6711953AD7A4"), new Guid("54B44DAA-70B9-4249-8702-93B6B36F53DF"), versionCode);

		// ProductInfo is read after RegisterProduct; if it is empty the title stays plain
		// "CodeCompare".
		text = ProductInfo;
		if (!string.IsNullOrEmpty(text))
			text = " - " + text;

		SetApplicationTitle("CodeCompare" + text);
		// Doubled braces are format escapes that produce literal braces around the GUID.
		SetInstanceDescription(string.Format("DC {{BB8A8B5F-0B39-4426-A72D-E123C712EBB0}}\nCaption={0}{1}", "CodeCompare", text));
		SetBuildText("Build " + GetBuildYear());

		SetConfigFolder(ProductPaths.ConfigFolderName);
		SetRegistryPath(companyName + CompareResources.ProductName(true) + productName);
		SetUpdateVersionUrl(companyName + productName + "/Update/CompareVersion.txt");
		SetHistoryUrl(historyRoot + CompareResources.ProductName(true) + "/History.htm");

		string productId = "CodeCompare";
		string registrationFormat = registrationRoot + CompareResources.ProductName(true) + productName + "/Reg/CompareReg";
		// registrationFormat is the format string here, so any braces in it must be valid
		// placeholders or string.Format throws FormatException.
		SetRegistrationUrl(string.Format(registrationFormat, productId, Version, System.Globalization.CultureInfo.InvariantCulture));
		SetHelpUrl(null);
		SetKeyboardSchemeUrl(companyName + CompareResources.ProductName(true) + productName + "/Keyboard/DevartCompareKeys.xml");
		SetProductCode("CodeCompare");
		SetAdditionalInfo(null); 
	}
		
	private string versionText;
		        
	public string GetVersionText() {
		return versionText;
	}
		
	private void SetVersionText(string text) {
		versionText = text;
	}
}
