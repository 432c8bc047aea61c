/*
 * Finds an open comparison document that already covers the given files or folders, and checks
 * files before a comparison opens. Both finders scan ServiceManager.Documents in order and return
 * the first document of the wanted type that their predicate accepts. ValidateFiles reports
 * problems through the IMessageService taken from the provider that Initialize stored.
 */
using System;
using Devart.Common;
using System.Collections.Generic;
using Devart.CodeCompare.Studio;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Studio;

/// <summary>
/// Static helpers that locate open comparison documents and validate files before a comparison
/// starts. Initialize must run before ValidateFiles, which reads the provider without a null
/// check.
/// </summary>
internal sealed class ComparisonWindows
{
    private static IServiceProvider serviceProvider;
    public static void Initialize(IServiceProvider provider)
    {
        serviceProvider = provider;
    }

    internal static FileCompareDocument GetComparisonByFile(string[] paths) {
        // A document matches when every requested path appears among its compared files, in any
        // order, by exact case-sensitive string equality. Extra files in the document are allowed.
        // An empty array matches the first FileCompareDocument found.
        return FindDocument<FileCompareDocument>(paths, (fileCompareDocument) =>
        {
            var temp = new List<string>(fileCompareDocument.GetComparedFiles());
            var result = true;
            foreach (var p in paths )
            {
                result &= temp.Contains(p);
            }
            return result;
        });
    }

    internal static CompareDocument2 GetComparisonByFolder(string source, string target) {
        // Accepts either orientation, source and target or target and source.
        return FindDocument<CompareDocument2>(new string[] { source, target }, (resource) =>
        {
            return PathHelper.PathsAreEqual(resource.GetSourcePath(), source) && PathHelper.PathsAreEqual(resource.GetTargetPath(), target) ||
                PathHelper.PathsAreEqual(resource.GetTargetPath(), source) && PathHelper.PathsAreEqual(resource.GetSourcePath(), target);
        });
    }

    internal static bool ValidateFile(string fileName)
    {
        // Wraps the single path as an OpenFile item so it goes through the same checks as a full
        // list.
        var fileCompareItem = new ComparedFile(fileName, string.Empty, string.Empty, ComparedItemType.OpenFile, false);           
        return ValidateFiles(new[] { fileCompareItem });
    }

    internal static bool ValidateFiles(ComparedFile[] items)
    {
        if (items == null || items.Length == 0)
            throw new ArgumentException(ResourceStrings.LoadString(1148280266));

        // Items with a null or empty File are dropped. If none remain, the call returns true
        // without showing anything.
        var list = new List<ComparedFile>(items.Length);
        foreach (var i in items)
        {
            if (!string.IsNullOrEmpty(i.File))
                list.Add(i);
        }

        if (list.Count == 0)
            return true;

        items = list.ToArray();

        var messageService = serviceProvider.GetService(typeof(Devart.Shell.Compare.IMessageService)) as Devart.Shell.Compare.IMessageService;
        foreach (var item in items )
        {
            var message = string.Empty;
            if (!string.IsNullOrEmpty(item.File) && !IsValidPath(item.File, out message))
            {
                messageService.ShowMessage(message, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
        }
        // Compares every pair with ordinal equality, so "a.txt" and "A.txt" are not duplicates.
        // For example, [a, "", a] keeps [a, a] and fails at i=0, j=1 with a warning.
        for (int i = 0; i < items.Length; i++)
        {
            for (int j = i + 1; j < items.Length; j++)
            {
                if (items[i].File == items[j].File)
                {
                    messageService.ShowMessage(CodeCompareSR.MsgFliesAreTheSame, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Path.GetFullPath is called only as a test. Any exception it throws becomes the message shown
    /// to the user, and message stays null on success.
    /// </summary>
    private static bool IsValidPath(string path, out string message)
    {
        message = null;
        try
        {
            System.IO.Path.GetFullPath(path);
            return true;
        }
        catch (Exception e)
        {
            message = e.Message;
            return false;
        }
    }

    /// <summary>
    /// Returns null when no document of type T passes the predicate.
    /// </summary>
    private static T FindDocument<T>(string[] paths, Predicate<T> comparer)
        where T : CompareDocument
    {
        foreach (IDocument doc in ServiceManager.Documents)
        {
            if (doc is T && comparer((T)doc))
                return (T)doc;        
        }            
        return null;
    }
}
