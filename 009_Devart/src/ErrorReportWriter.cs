/*
 * Builds the sections of a plain-text error report into a caller's StringBuilder, one section per
 * ErrorReportInfoType value passed to AddErrorReportText. Most section writers start with a
 * delimiter header and then append their data: product and assembly details, the exception chain,
 * solution projects through IVsSolution2, loaded assemblies, packages read by reflection, add-ins,
 * processor, memory and elevation data from Win32 and the registry, and process details. Several
 * writers catch a failing host or system query and write an error line in its place, so one bad
 * query does not stop the report.
 */
#region Using directives
using System.IO;
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;

using Devart.CodeCompare.Vs;
using Devart.Shell;
using Devart.Common;
using Devart.Shell.Utils;

using EnvDTE;
using EnvDTE80;
using Microsoft.Win32;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
#endregion

#region ErrorReportWriter class

internal sealed partial class ErrorReportWriter: ErrorHandlerBase
{
  /// <summary>
  /// Passed as property ids to GetProjectInfoOfProjref in Components. The two results are printed
  /// as the project name and full name lines.
  /// </summary>
  private const int ProjectNamePropertyId = -2012;
  private const int ProjectTypeNamePropertyId = -2030;

  /// <summary>
  /// An infoType outside these cases appends nothing. The Environment case writes EnvironmentInfo
  /// and then Components, and the Components case writes assemblies and then packages.
  /// </summary>
  public override void AddErrorReportText(ErrorReportInfoType infoType, StringBuilder sb, object sender, Exception ex, IProductInfo productInfo) {
    switch (infoType) {
      case ErrorReportInfoType.General:
        ProductInfo(sb, productInfo);
        break;
      case ErrorReportInfoType.Exception:
        ExceptionData(sb, sender, ex, 0);
        break;
      case ErrorReportInfoType.Environment:
        EnvironmentInfo(sb);
        Components(sb);
        break;
      case ErrorReportInfoType.Components:
        LoadedAssemblies(sb);
        LoadedPackages(sb);
        break;
      case ErrorReportInfoType.System:
        OperatingSystem(sb);
        break;
      case ErrorReportInfoType.Miscellaneous:
        GetMemory(sb);
        break;
    }
  }

  #region Private Static Methods
  /// <summary>
  /// XORs each byte with the assembly's public key, reusing the key cyclically (byte i uses key[i %
  /// key.Length]), then decodes with the default code page. The key must be non-null and non-empty,
  /// or indexing and the modulo throw.
  /// </summary>
  private static string DecodeBytes(byte[] data) {
    byte[] key = typeof(ErrorReportWriter).Assembly.GetName().GetPublicKey();
    byte[] result = new byte[data.Length];
    for (int i = 0; i < result.Length; i++) {
      result[i] = (byte)(data[i] ^ key[i % key.Length]);
    }
    return Encoding.Default.GetString(result);
  }

  private static void ProductInfo(StringBuilder sb, IProductInfo productInfo) {
    Assembly assembly = productInfo.GetType().Assembly;
    string productName = Application.ProductName;
    string editionName = productInfo.GetString(ProductInfoString.EditionName);

    // Leading whitespace of DelimiterTop is trimmed here, whereas the other sections prefix their
    // header with a newline.
    sb.AppendFormat("{0}{1}{2}", DelimiterTop.TrimStart(), DelimiterBottom, Environment.NewLine);

    if (!String.IsNullOrEmpty(productName)) {
      sb.Append("Product:\t" + productName + System.Environment.NewLine);
    }
    if (!String.IsNullOrEmpty(editionName)) {
      sb.Append("Edition:\t" + editionName + System.Environment.NewLine);
    }

    sb.Append("Product executable = ");
    sb.Append((assembly.FullName));
    sb.Append(Environment.NewLine);
    sb.Append(assembly.Location);
    // The decoded text goes onto the same line as the assembly location, and only when the product
    // exposes a nonzero status.
    ILaysenseInfo laysenseInfo = productInfo as ILaysenseInfo;
    if (laysenseInfo != null && laysenseInfo.LaysenseStatus != 0) {
      sb.Append(DecodeBytes(new byte[] { 44, 4, 84, 114, 109, 225, 108 }));
    }
    sb.Append(Environment.NewLine);
    sb.Append("Product executable loaded from GAC = ");
    sb.Append(assembly.GlobalAssemblyCache.ToString());
    sb.Append(Environment.NewLine);
    sb.Append(".NET Framework version = ");
    sb.Append(Environment.Version);
  }

  /// <summary>
  /// Recurses through InnerException with nestCount + 1 and stops at a null exception. The header
  /// is written only at depth 0, so the whole chain forms one section.
  /// </summary>
  private static void ExceptionData(StringBuilder sb, object sender, Exception ex, int nestCount) {
    if (ex == null)
      return;

    if (nestCount == 0) {
      sb.AppendFormat("{0}{1}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);
    }

    sb.Append(Environment.NewLine);
    sb.Append("Message:\t");
    sb.Append(ex.Message);
    sb.Append(Environment.NewLine);
    sb.Append("Source:\t");
    sb.Append(ex.Source);
    sb.Append(Environment.NewLine);
    sb.Append("TargetSite:\t");
    sb.Append(ex.TargetSite);
    sb.Append(Environment.NewLine);
    sb.Append("HelpLink:\t");
    sb.Append(ex.HelpLink);
    sb.Append(Environment.NewLine);
    sb.Append("Type:\t");
    sb.Append(ex.GetType().ToString());
    sb.Append(Environment.NewLine);

    string stackTrace = ex.StackTrace;
    if (!string.IsNullOrEmpty(stackTrace)) {
      // Traced example: "C:\src\a.cs" first becomes "C:#src\a.cs", then loses its remaining
      // backslashes to give "C:#srca.cs".
      stackTrace = stackTrace.Replace(@":\", @":#");
      stackTrace = stackTrace.Replace(@"\", string.Empty);
    }

    sb.Append("StackTrace:\t");
    sb.Append(Environment.NewLine);
    sb.Append(stackTrace);
    sb.Append(Environment.NewLine);

    ExceptionData(sb, sender, ex.InnerException, nestCount + 1);

  }

  private static void EnvironmentInfo(StringBuilder sb) {
  }

  private static void Components(StringBuilder sb) {
    sb.AppendFormat("{0}{1}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);
    // Errors from the service lookup are swallowed. A null service writes the no-solution line and
    // ends the section.
    IVsSolution2 vsSolution = null;
    try {
      vsSolution = VsUtils.ServiceProvider.GetService(typeof(SVsSolution)) as IVsSolution2;
    }
    catch { }
    if (vsSolution == null) {
      sb.AppendLine("Current document doesn't have a solution");
      return;
    }
    string[] projectPerFileInSolution = null;
    try {
      uint projectCount;
      // Two-call pattern: the first call, with count 0 and a null array, returns the number of
      // projects, and the second fills an array of that size.
      vsSolution.GetProjectFilesInSolution(0, 0, null, out projectCount);
      projectPerFileInSolution = new string[projectCount];
      vsSolution.GetProjectFilesInSolution(0, projectCount, projectPerFileInSolution, out projectCount);
    }
    catch {
      sb.AppendFormat("Can not load project list");
      return;
    }
    // The flag puts a blank line between consecutive project entries but not before the first. A
    // project whose info query throws writes an error line and is skipped.
    bool first = true;
    foreach (string projectName in projectPerFileInSolution) {
      if (string.IsNullOrEmpty(projectName))
        continue;
      object projName;
      object projFullName;
      try {
        IVsHierarchy pHierarchy;
        vsSolution.GetProjectOfUniqueName(projectName, out pHierarchy);
        string bstrProjref;
        vsSolution.GetProjrefOfProject(pHierarchy, out bstrProjref);

        vsSolution.GetProjectInfoOfProjref(bstrProjref, ProjectNamePropertyId, out projName);
        vsSolution.GetProjectInfoOfProjref(bstrProjref, ProjectTypeNamePropertyId, out projFullName);
      }
      catch {
        sb.AppendFormat("Can not load project information{0}", Environment.NewLine);
        continue;
      }
      if (first)
        first = false;
      else
        sb.AppendLine();
      sb.AppendFormat("Project name = {0}{1}", projName, Environment.NewLine);
      sb.AppendFormat("Project full name = {0}{1}", projFullName, Environment.NewLine);
    }
  }

  private static void LoadedAssemblies(StringBuilder sb) {
    sb.AppendFormat("{0}{1}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);
    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
      AssemblyName assemblyName = assembly.GetName();
      // The file URI prefix is stripped from CodeBase to leave a path. A null CodeBase prints as
      // empty.
      sb.AppendFormat("Name: {0}, Version {1}, Path: {2}{3}",
                      assemblyName.FullName, assemblyName.Version, (assemblyName.CodeBase ?? string.Empty).Replace("file:///", string.Empty), Environment.NewLine);
    }
  }

  private static void LoadedPackages(StringBuilder sb) {
    sb.AppendFormat("{0}{1}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);
    try {
      object shell = VsUtils.ServiceProvider.GetService(typeof(ComponentList));
      if (shell != null) {
        // Calls the public instance method GetLoadedPackages by reflection, and a result that is
        // not IEnumerable lists nothing. Any exception inside the loop, such as a failed cast of a
        // property value, ends the list and writes one error line.
        IEnumerable loadedPackages = shell.GetType().InvokeMember("GetLoadedPackages", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, shell, new object[] { }) as IEnumerable;
        if (loadedPackages != null) {
          foreach (object loadedPackage in loadedPackages) {
            Type typeLoadedPackage = loadedPackage.GetType();
            
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty;

            // GetPackage is read as a property, not called as a method, and packages where it
            // returns null are skipped.
            object result = typeLoadedPackage.InvokeMember("GetPackage", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, loadedPackage, null);
            if (result == null)
              continue;
            Type packageType = result.GetType();

            string name = (string)packageType.InvokeMember("PackageName", bindingFlags, null, result, null);
            Version version = (Version)packageType.InvokeMember("ProductVersion", bindingFlags, null, result, null);
            bool isLoaded = (bool)packageType.InvokeMember("IsLoaded", bindingFlags, null, result, null);
            sb.AppendFormat("Name: {0}, Version {1}{2}{3}", name, version, isLoaded ? (string) ", LOADED" : string.Empty, Environment.NewLine);
            
          }

        }
      }
    }
    catch {
      sb.AppendFormat("Can not get loaded packages information{0}", Environment.NewLine);
    }

    
    // Runs in its own try, so the add-in list is written even when the package listing failed.
    try {
      sb.AppendFormat("{0}{1}{2}", Environment.NewLine, DelimiterTop, DelimiterBottom);
      if (VsUtils.DTE.AddIns.Count == 0)
        sb.AppendFormat("No add-in settings found {0}", Environment.NewLine);
      foreach (AddIn program in VsUtils.DTE.AddIns) {
        sb.AppendFormat("Loaded package: name = {0}, guid = {1}{2}", program.Name, program.Guid, Environment.NewLine);
      }
    }
    catch {
      sb.AppendFormat("Can not get information about add-ins{0}", Environment.NewLine);
    }

  }

  private static void OperatingSystem(StringBuilder sb) {
    sb.AppendFormat("{0}{1}{2}\r\n", Environment.NewLine, DelimiterTop, DelimiterBottom);
    GetNativeSystemArchitecture(sb);
    sb.Append(Environment.NewLine);

    // Only processor 0 is read here. GetNativeSystemArchitecture lists every processor subkey.
    RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor\0");
    if (subKey != null) {
      sb.Append(@"Processor: " + subKey.GetValue(@"ProcessorNameString") + @" - " + GetOSBitness() + Environment.NewLine);
      subKey.Close();
    }

    sb.Append(@"Kernel version: " + Environment.OSVersion + Environment.NewLine);

    // Runs only on major version 6 or later. The EnableSuperfetch value "0", the value "3" and any
    // other value map to three labels, and a missing key or value keeps the default text.
    if (Environment.OSVersion.Version.Major >= 6) {
      string elevationTypeString = @"Elevation is not determined";

      subKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters");
      if (subKey != null) {
        object value = subKey.GetValue("EnableSuperfetch");
        if (value != null) {
          if (value.ToString() == "0") {
            elevationTypeString = @"Not elevated";
          } else if (value.ToString() == "3") {
            elevationTypeString = @"Full elevated";
          } else {
            elevationTypeString = @"Limited elevated";
          }
        }
        subKey.Close();
      }

      sb.Append(@"Elevation: " + elevationTypeString + Environment.NewLine);
      GetNativeRuntimeMode(sb);
    }
  }

  private static string GetOSBitness() {
    if (Environment.Is64BitOperatingSystem) {
      return @"64-bit";
    } else {
      return @"32-bit";
    }
  }

  private static void GetNativeRuntimeMode(StringBuilder sb) {
    IntPtr hProcess = IntPtr.Zero;
    Process curProcess = Process.GetCurrentProcess();
    try {
      hProcess = curProcess.Handle;
      if (hProcess == IntPtr.Zero)
        throw new InvalidOperationException("Process handle is null");
    }
    catch (NotSupportedException ex) {
      sb.AppendFormat("Native runtime mode = ERROR: can not get handle for process (Error: {0}) {1}", ex.Message, Environment.NewLine);
      return;
    }
    catch (InvalidOperationException ex) {
      sb.AppendFormat("Native runtime mode = ERROR: can not get handle for process (Error: {0}) {1}", ex.Message, Environment.NewLine);
      return;
    }

    IntPtr processToken = IntPtr.Zero;
    bool opened = UnsafeNativeMethods.OpenProcessToken(hProcess, 0x0008, out processToken);
    if (!opened) {
      sb.AppendLine("Native runtime mode = ERROR: can not open process token");
      return;
    }

    NativeMethods.TOKEN_ELEVATION_TYPE tokenElevationType = NativeMethods.TOKEN_ELEVATION_TYPE.Default;

    // The buffer holds one Int32. The result is accepted only if the call succeeds and reports
    // exactly that many bytes, and the buffer is freed in finally on every path.
    uint dwReturnLength = (uint)Marshal.SizeOf(typeof(Int32));
    uint dwReturnLength2 = 0;
    IntPtr tokenElevationTypePtr = Marshal.AllocHGlobal((int)dwReturnLength);
    try {
      bool result = UnsafeNativeMethods.GetTokenInformation(processToken, NativeMethods.TOKEN_INFORMATION_CLASS.TokenElevationType, tokenElevationTypePtr, dwReturnLength, out dwReturnLength2);
      if (!result || (dwReturnLength != dwReturnLength2)) {
        sb.AppendLine("Native runtime mode = ERROR: GetTokenInformation failed");
      } else {
        tokenElevationType = (NativeMethods.TOKEN_ELEVATION_TYPE)Marshal.ReadInt32(tokenElevationTypePtr);
        string elevationMode = "ElevationTypeDefault";
        // Only Full and Limited get their own label. Any other value, Default included, prints as
        // ElevationTypeDefault.
        if (tokenElevationType == NativeMethods.TOKEN_ELEVATION_TYPE.Full) {
          elevationMode = "ElevationFull";
        } else if (tokenElevationType == NativeMethods.TOKEN_ELEVATION_TYPE.Limited) {
          elevationMode = "ElevationLimited";
        }
        sb.AppendLine("Native runtime mode = " + elevationMode);
      }
    }
    finally {
      Marshal.FreeHGlobal(tokenElevationTypePtr);
    }

  }

  private static void GetNativeSystemArchitecture(StringBuilder sb) {
    string[] architectureList = new string[] {"Intel x86", "MIPS", "Alpha", "PowerPC", "Renesas SH", 
                                              "ARM",       "Itanium", "Intel Itanium-based x86",
                                              "Intel EM64T https://rapidshare.com/files/483140028/Child_of_Febe_-_BETA_RuNeT.File-XME.com.rar.html Intel EM64T (Extension of Intel 64-bit architecture)",
                                              "AMD64 (x64)",   "Unknown"  };
    sb.Append("System architecture: ");
    NativeMethods.SYSTEMINFO systemInfo = new NativeMethods.SYSTEMINFO();

    // isWow64 first records whether the OS is version 5.1 or newer, which gates the IsWow64Process
    // call. That call then overwrites the flag through ref, which selects GetNativeSystemInfo for
    // WOW64 and GetSystemInfo when the flag ends false.
    bool isWow64 = Environment.OSVersion.Version.Major > 5 || (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1);

    if (isWow64 && UnsafeNativeMethods.IsWow64Process(Process.GetCurrentProcess().Handle, ref isWow64)) {
      if (isWow64) {
        sb.Append(@"Running in WOW64" + Environment.NewLine);
        UnsafeNativeMethods.GetNativeSystemInfo(ref systemInfo);
      }
    }
    if (!isWow64) {
      UnsafeNativeMethods.GetSystemInfo(ref systemInfo);
    }

    // Values from 0 to the array length minus one index the name array, 0xffff prints Unknown, and
    // any other value is printed as a number.
    if (systemInfo.wProcessorArchitecture >= 0 && systemInfo.wProcessorArchitecture < architectureList.Length) {
      sb.Append(architectureList[systemInfo.wProcessorArchitecture]);
    } else if (systemInfo.wProcessorArchitecture == 0xffff) {
      sb.Append("Unknown");
    } else {
      sb.Append(systemInfo.wProcessorArchitecture);
    }

    sb.AppendFormat(", processors: {0}{1}", systemInfo.dwNumberOfProcessors, Environment.NewLine);

    RegistryKey processorKey = Registry.LocalMachine.OpenSubKey(@"Hardware\Description\System\CentralProcessor");
    if (processorKey != null) {
      int processorIndex = 0;
      // Opens subkeys "0", "1", and so on, stopping at the first missing index, so a gap in the
      // numbering ends the list.
      while (true) {
        RegistryKey subKey = processorKey.OpenSubKey(processorIndex.ToString());
        if (subKey == null)
          break;
        sb.AppendFormat(@"Processor = {0}, {1} {2}", subKey.GetValue("~MHZ"), subKey.GetValue("ProcessorNameString"), Environment.NewLine);
        subKey.Close();
        processorIndex++;
      }
      processorKey.Close();
    }

    sb.Append(Environment.NewLine);

    ulong ullTotalPhys = 0;
    ulong ullAvailablePageFile = 0;
    if (Environment.OSVersion.Version.Major >= 5) {
      NativeMethods.MEMORYSTATUSEX memInfo = new NativeMethods.MEMORYSTATUSEX();
      // dwLength must hold the structure size before GlobalMemoryStatusEx is called. Versions
      // below 5 use the older GlobalMemoryStatus call instead.
      memInfo.dwLength = (uint)Marshal.SizeOf(memInfo);
      if (UnsafeNativeMethods.GlobalMemoryStatusEx(ref memInfo)) {
        ullTotalPhys = memInfo.ullTotalPhys;
        ullAvailablePageFile = memInfo.ullAvailPageFile;
      }
    } else {
      NativeMethods.MEMORYSTATUS memInfo = new NativeMethods.MEMORYSTATUS();
      UnsafeNativeMethods.GlobalMemoryStatus(ref memInfo);
      ullTotalPhys = memInfo.dwTotalPhys;
      ullAvailablePageFile = memInfo.dwAvailPageFile;
    }
    // Shifting right by 20 divides by 1,048,576 and truncates to whole megabytes, so 8,589,934,592
    // bytes prints as 8192.
    sb.AppendFormat("Total physical RAM size: {0} MBytes", ullTotalPhys >> 20);
    sb.Append(Environment.NewLine);
    sb.AppendFormat("Available physical RAM size: {0} MBytes", ullAvailablePageFile >> 20);
    sb.Append(Environment.NewLine);
  }

  private static void GetMemory(StringBuilder sb) {
    Process process = Process.GetCurrentProcess();

    // Counts running processes that share the current process name. If that throws or finds none,
    // MiscUtils.GetCurrentProcessInstances is tried, and a count still at 0 selects the second
    // message.
    int processCount = 0;
    try {
      Process[] processes = Process.GetProcessesByName(process.ProcessName);
      if (processes != null)
        processCount = processes.Length;
    }
    catch (InvalidOperationException) {
    }

    if (processCount == 0) {
      try {
        IList<Process> processes = MiscUtils.GetCurrentProcessInstances();
        if (processes != null)
          processCount = processes.Count;
      }
      catch {
      }
    }

    sb.Append(Environment.NewLine);

    if (processCount != 0) {
      sb.Append("Working set peak usage: " + processCount);
    } else {
      sb.Append("Working set peak usage can not get");
    }

    sb.Append(Environment.NewLine);

    sb.Append("OS locale: " + CultureInfo.CurrentCulture.EnglishName);
    sb.Append(Environment.NewLine);

    sb.Append("Application startup time: ");
    try {
      // StartTime can throw InvalidOperationException, and the invariant format keeps the report
      // text the same across locales.
      sb.Append(process.StartTime.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
    }
    catch (InvalidOperationException) {
      sb.Append("System Idle");
    }
    sb.Append(Environment.NewLine);

    sb.Append("Error creation time: " + DateTime.Now.ToString(CultureInfo.InvariantCulture.DateTimeFormat));
  }

  #endregion
}
#endregion
