/*
 * Runs an external program with a hidden window and redirected streams, and returns what it
 * printed. Each text Execute overload goes through GetProcessStartInfo and then the private
 * constructor. The constructor starts the process, has the two DataReceived handlers collect
 * standard output and standard error line by line into _resultData and _errorData, and blocks
 * until the process exits. The static Execute(ProcessStartInfo, ...) then copies those buffers and
 * _cancelled into its out parameters. BinaryExecute skips the constructor and reads raw stdout
 * bytes instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace Devart.Common
{
    public class ProcessExecutor
    {
        private readonly StringBuilder _errorData;
        private readonly StringBuilder _resultData;
        private bool _cancelled;

        /// <summary>
        /// All the work happens in the constructor, which returns only after the process has ended,
        /// was killed or failed to start. Problems are reported as text in _errorData, except for
        /// exception types it does not recognize.
        /// </summary>
        private ProcessExecutor(ProcessStartInfo startInfo, bool exitByEsc)
        {
            if (startInfo == null)
                throw new ArgumentNullException("startInfo");

            _errorData = new StringBuilder();
            _resultData = new StringBuilder();
            // A nonempty working directory that does not exist is reported without starting
            // anything; an empty one leaves the default directory in place.
            if (!(string.IsNullOrEmpty(startInfo.WorkingDirectory) || Directory.Exists(startInfo.WorkingDirectory)))
            {
                _errorData.Append(string.Format("The working directory \"{0}\" does not exist.", startInfo.WorkingDirectory));
                return;
            }

            using (Process process = new Process())
            {
                process.OutputDataReceived += ProcessOutputRecieved;
                process.ErrorDataReceived += ProcessErrorReceived;

                try
                {
                    process.StartInfo = startInfo;
                    process.Start();
                    // Asynchronous reading can begin only after Start; from then on the handlers
                    // run on other threads while this thread waits.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine(); 

                    if (exitByEsc)
                    {
                        // Polls every 100 ms so EscapeHelper.IsEscapePressed can interrupt the
                        // wait. After a successful Kill the method returns at once without waiting
                        // for remaining output. If Kill throws, the loop breaks and the normal
                        // wait below follows.
                        while (!process.WaitForExit(100))
                            if (EscapeHelper.IsEscapePressed())
                            {
                                try
                                {
                                    _cancelled = true;
                                    process.Kill();
                                    return;
                                }
                                catch
                                {
                                    break;
                                }  
                            }
                    }
                    // The parameterless wait also waits for the redirected streams to reach their
                    // end, so both buffers are complete afterwards.
                    process.WaitForExit();
                }
                catch (Exception E)
                {
                    // Native error code 2 is the Windows "file not found" code and is reported as
                    // a missing console compiler. Other Win32Exception or
                    // InvalidOperationException messages are followed by the quoted file name, and
                    // anything else is rethrown.
                    if (E is Win32Exception && ((Win32Exception)E).NativeErrorCode == 2)
                        _errorData.Append(string.Format("Couldn't find the console compiler \"{0}\". Check settings in Compiler Setup dialog box.", startInfo.FileName));
                    else if (E is Win32Exception || E is InvalidOperationException)
                        _errorData.Append(string.Format("{0} \"{1}\".", E.Message, startInfo.FileName));
                    else
                        throw;
                }
            }
        }

        /// <summary>
        /// Shortest form: UTF-8, no working directory, no Esc cancellation, and the cancelled flag
        /// is discarded.
        /// </summary>
        public static StringReader Execute(string path, string commandStr, out string errorData)
        {
            bool cancelled;
            return Execute(path, commandStr, true, null, false, null, out cancelled, out errorData);
        }

        public static StringReader Execute(string path, string commandStr, string workingDirectory, out bool cancelled, out string errorData)
        {
            // Unlike the overload above, this one lets Esc cancel the run.
            return Execute(path, commandStr, true, workingDirectory, true, null, out cancelled, out errorData);
        }

        public static StringReader Execute(string path, string commandStr, string workingDirectory, bool exitByEsc, out bool cancelled, out string errorData)
        {
            return Execute(path, commandStr, true, workingDirectory, exitByEsc, null, out cancelled, out errorData);
        }

        public static StringReader Execute(string path, string commandStr, bool useUtf8, string workingDirectory, bool exitByEsc, out bool cancelled, out string errorData)
        {
            return Execute(path, commandStr, useUtf8, workingDirectory, exitByEsc, null, out cancelled, out errorData);
        }

        public static StringReader Execute(string path, string commandStr, bool useUtf8, string workingDirectory, bool exitByEsc, string pathVariable, out bool cancelled, out string errorData)
        {
            var startInfo = GetProcessStartInfo(path, commandStr, useUtf8, workingDirectory, pathVariable);
            // Wraps the text in StringReaderEx so callers can read it line by line or take the
            // whole string back.
            return new StringReaderEx(Execute(startInfo, exitByEsc, out cancelled, out errorData));
        }

        public static byte[] BinaryExecute(string path, string commandStr, bool useUtf8, string workingDirectory, string pathVariable, out string errorData)
        {
            var process = new Process();
            process.StartInfo = GetProcessStartInfo(path, commandStr, useUtf8, workingDirectory, pathVariable);
            process.Start();
            // Standard error is drained asynchronously while stdout is read synchronously, so a
            // child that fills its error pipe cannot stall the stdout read. Result then waits for
            // the collected error text.
            var errorReading = process.StandardError.ReadToEndAsync();
            byte[] data = ReadBytes(process.StandardOutput.BaseStream);
            errorData = errorReading.Result;
            return data;
        }


        public static string Execute(ProcessStartInfo startInfo, bool exitByEsc, out bool cancelled, out string errorData)
        {
            ProcessExecutor processExecutor = new ProcessExecutor(startInfo, exitByEsc);
            // An empty error buffer becomes null, so callers can test errorData against null.
            if (processExecutor._errorData.Length > 0)
                errorData = processExecutor._errorData.ToString();
            else
                errorData = null;
            cancelled = processExecutor._cancelled;
            return processExecutor._resultData.ToString();
        }

        private static ProcessStartInfo GetProcessStartInfo(string path, string commandStr, bool useUtf8, string workingDirectory, string pathVariable)
        {
            var startInfo = new ProcessStartInfo();
            
            if (!string.IsNullOrEmpty(workingDirectory))
				startInfo.WorkingDirectory = workingDirectory;
            
            // A non-null pathVariable is put in front of the child's PATH with a separating
            // semicolon: "C:\tools" becomes "C:\tools;" followed by the existing PATH. A blank one
            // leaves PATH unchanged.
            if (pathVariable != null)
            {
                pathVariable = pathVariable.Trim();
                if (pathVariable.Length > 0)
                {
                    if (pathVariable[pathVariable.Length - 1] != ';')
                        pathVariable += ';';
                    startInfo.EnvironmentVariables["PATH"] = pathVariable + startInfo.EnvironmentVariables["PATH"];
                }
                // When path does not exist as given, its file name is looked up with
                // PathHelper.GetFullPath, which tries the current directory and then each
                // semicolon-separated entry. If nothing is found, the original path is kept.
                if (!File.Exists(path))
                    path = PathHelper.GetFullPath(Path.GetFileName(path), pathVariable) ?? path;
            }
            startInfo.FileName = path;
            startInfo.Arguments = commandStr;
            startInfo.ErrorDialog = false;

            // Redirection requires UseShellExecute to be false; without it the DataReceived
            // handlers and BinaryExecute's stream reads would have nothing to read.
            startInfo.RedirectStandardError = true;
            if (useUtf8)
            {
                startInfo.StandardOutputEncoding = Encoding.UTF8;
                startInfo.StandardErrorEncoding = Encoding.UTF8;
            }
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;

            startInfo.CreateNoWindow = true;
            return startInfo;
        }

        private static byte[] ReadBytes(Stream stream)
        {
            // Copies in 16 KB chunks until Read returns 0 at the end of the stream.
            byte[] buffer = new byte[0x4000];
            using (MemoryStream memoryStream = new MemoryStream())
            {
                while (true)
                {
                    int readBytes = stream.Read(buffer, 0, buffer.Length);
                    if (readBytes <= 0)
                        break;

                    memoryStream.Write(buffer, 0, readBytes);
                }
                return memoryStream.ToArray();
            }
        }

        private void ProcessErrorReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the stream and is skipped; AppendLine restores the line
            // break that the reader strips.
            if (e.Data != null)
                _errorData.AppendLine(e.Data);
        }

        private void ProcessOutputRecieved(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
                _resultData.AppendLine(e.Data);
        }
    }
}
