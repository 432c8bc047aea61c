using System;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;
using Devart.Shell;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Kinds of information chunks that make up an error report.
    /// </summary>
    public enum ErrorReportInfoType
    {
        General,
        Exception,
        Configuration,
        Environment,
        Components,
        Specific,
        System,
        Miscellaneous
    }

    public delegate void ExceptionHandler(object sender, Exception exception);
}
