/*
 * Lets items dragged from the Visual Studio Solution Explorer be dropped into a compare pane. The
 * service's factory supplies a drop target that first asks the base class for a file list. Only
 * when that yields nothing does it decode the Visual Studio project-item drag formats. It then
 * resolves each item through the DTE automation model, skips linked items and keeps paths that
 * exist on disk. Before comparing, the list is rejected if a file is already open in an editor or
 * fails document validation, and otherwise goes on to the base checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Vs
{
    public class VsDragDropService : Devart.FileCompare.DragDropService
    {
        protected class VsDropTarget : DropTarget
        {
            public VsDropTarget(FileCompare.FileCompareControl compControl, Devart.Shell.ITextEditor editor,
                                bool isDragDenied)
                : base(compControl, editor, isDragDenied)
            {
            }


            protected override StringCollection GetFileList(IDataObject data)
            {
                StringCollection fileList = base.GetFileList(data);
                // Null means the base found no ordinary file data; a non-null result from the
                // base, even an empty one, is returned unchanged.
                if (fileList == null)
                {
                    fileList = new StringCollection();
                    List<string> items = new List<string>();
                    MemoryStream stream = null;


                    // The "Project" format is checked first, so when both formats are present
                    // CF_VSREFPROJECTITEMS is ignored.
                    if (Array.Exists(data.GetFormats(), delegate(string e) { return e == "Project"; }))
                    {
                        stream = (MemoryStream)data.GetData("Project");
                    }
                    else if (Array.Exists(data.GetFormats(), delegate(string e) { return e == "CF_VSREFPROJECTITEMS"; }))
                    {
                        stream = (MemoryStream)data.GetData("CF_VSREFPROJECTITEMS");
                    }

                    if (stream != null)
                    {
                        byte[] bytes = new byte[stream.Length];
                        stream.Read(bytes, 0, (int)stream.Length);
                        // The payload is read as UTF-16 text whose fields are separated by '|'.
                        string str = Encoding.Unicode.GetString(bytes);
                        string[] res = str.Split('|');

                        // Fields are taken in pairs: the odd index holds the project unique name
                        // and the following even index the item path. Each is cut at its first
                        // '\0'. With 5 fields the pairs are (1,2) and (3,4); field 0 is never
                        // read, and with 4 fields field 3 is left unused.
                        for (int i = 2; i < res.Length; i += 2)
                        {
                            string projectUniqueName = res[i - 1].Split('\0')[0];
                            string itemUniqueName = res[i].Split('\0')[0];

                            try
                            {
                                // First throws when no project has this unique name; the empty
                                // catch below then skips just this pair and continues.
                                EnvDTE.Project p = VsDocumentUtils.DTE.Solution.Projects.OfType<EnvDTE.Project>().First(
                                    delegate(EnvDTE.Project e) { return e.UniqueName == projectUniqueName; });

                                if (p != null)
                                {
                                    // Only the file name is searched for, so the first item with
                                    // that name anywhere in the project tree is the one whose
                                    // properties are checked.
                                    EnvDTE.ProjectItem projectItem = GetProjectItem(p.ProjectItems, Path.GetFileName(itemUniqueName));

                                    if (projectItem != null)
                                    {
                                        // Items that have no IsLink property are kept; items that
                                        // have it are kept only when it is false.
                                        if (projectItem.Properties.OfType<EnvDTE.Property>().Count(delegate(EnvDTE.Property e) { return e.Name == "IsLink"; })
                                            > 0)
                                        {
                                            EnvDTE.Property prop = projectItem.Properties.OfType<EnvDTE.Property>().First(
                                                delegate(EnvDTE.Property e) { return e.Name == "IsLink"; });

                                            if ((bool)prop.Value == false)
                                                items.Add(itemUniqueName);

                                        }
                                        else
                                            items.Add(itemUniqueName);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Only paths that currently exist on disk reach the returned list.
                        foreach (string item in items)
                        {
                            if (File.Exists(item))
                                fileList.Add(item);
                        }
                        stream.Dispose();
                    }
                }
                return fileList;
            }


            /// <summary>
            /// Depth-first search that tests each item's name, ignoring case, before descending
            /// into its children. It returns null when nothing in the tree matches.
            /// </summary>
            private EnvDTE.ProjectItem GetProjectItem(EnvDTE.ProjectItems items, string projectItemName)
            {
                foreach (object item in items)
                {
                    EnvDTE.ProjectItem projectItem = item as EnvDTE.ProjectItem;

                    if (projectItem != null)
                    {
                        if (string.Equals(projectItem.Name, projectItemName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return projectItem;
                        }

                        if (projectItem.ProjectItems != null && projectItem.ProjectItems.Count > 0)
                        {
                            EnvDTE.ProjectItem result = GetProjectItem(projectItem.ProjectItems, projectItemName);

                            if (result != null)
                                return result;
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Stops at the first file that fails. The warning message is shown only for a file
            /// already opened; a failed document validation returns false without a message here.
            /// </summary>
            protected override bool ValidateFileList(StringCollection fileList)
            {
                foreach (string fileName in fileList)
                {
                    if (CompareControl.IsFileAlreadyOpened(fileName))
                    {
                        CompareControl.GetService<IMessageService>().ShowMessage(
                            "File you attempt to compare is already opened in Visual Studio editor. Please close it and try again.",
                            MessageBoxIcon.Warning);
                        return false;
                    }

                    if (!VsDocumentUtils.ValidateFilesBeforeCompare(fileName))
                        return false;
                }

                return base.ValidateFileList(fileList);
            }
        }

        /// <summary>
        /// Factory hook that makes the base service use the Visual Studio-aware drop target.
        /// </summary>
        protected override IDropTarget CreateDropTarget(FileCompare.FileCompareControl compControl, Devart.Shell.ITextEditor editor, bool isDragDenied)
        {
            return new VsDropTarget(compControl, editor, isDragDenied);
        }
    }
}
