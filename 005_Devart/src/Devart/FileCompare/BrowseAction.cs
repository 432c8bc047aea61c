/*
 * Applies newly chosen files to the compare units. Execute takes either a base unit, the path
 * chosen for it and a confirm flag, or no arguments, which re-applies each unit's own path. With
 * confirm set, the same relative move is proposed for the other visible units. Every resulting
 * path then passes an overridable validation hook and is set on its unit, with memory tracking and
 * the layout hook wrapped around the work.
 */
namespace Devart.FileCompare
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using Devart.Common;
  using Devart.Shell.Compare;
  using Devart.Shell.TextCompare;
  using Devart.IoC;

  public class BrowseAction : IAction
  {
    private readonly IocServiceProvider _serviceProvider;

    private readonly FileCompareControl _compareControl;

    public BrowseAction(IocServiceProvider serviceProvider, FileCompareControl compareControl)
    {
      _serviceProvider = serviceProvider;
      _compareControl = compareControl;
    }

    protected FileCompareControl CompareControl
    {
      get { return _compareControl; }
    }

    protected IocServiceProvider ServiceProvider
    {
      get { return _serviceProvider; }
    }

    /// <summary>
    /// Lets subclasses reject a path before it is set on a unit; the default accepts every path.
    /// </summary>
    protected virtual bool OnValidateFileChoosed(string filePath)
    {
      return true;
    }

    /// <summary>
    /// Runs only when the base unit's file actually changed; its result is not used.
    /// </summary>
    protected virtual bool OnAfterApplyAllFiles(FileCompareUnit baseUnit)
    {
      return true;
    }

    private string GetDefaultDirectory(string baseUnitFilePath)
    {
      // For 'C:\src\a.cs', which is not a directory, this returns 'C:\src\'. An existing directory
      // is returned with a trailing separator, and blank input or a root with no parent yields
      // null.
      baseUnitFilePath = baseUnitFilePath.Trim();

      if (!string.IsNullOrEmpty(baseUnitFilePath))
      {
        string path = Directory.Exists(baseUnitFilePath)
                        ? baseUnitFilePath
                        : Path.GetDirectoryName(baseUnitFilePath);

        if (path != null)
        {
          path = path.Trim();
          if (!string.IsNullOrEmpty(path))
          {
            // The trailing separator makes Uri.MakeRelativeUri treat the last segment as a folder
            // rather than a file.
            if (path[path.Length - 1] != Path.DirectorySeparatorChar)
            {
              path += Path.DirectorySeparatorChar;
            }

            return path;
          }
        }
      }

      return null;
    }

    private string GetRelativePath(string baseUnitFilePath, string fullFilePath)
    {
      var baseDirPath = GetDefaultDirectory(baseUnitFilePath);

      // Gives the path relative to the base unit's folder, so 'C:\src\' to 'C:\src\sub\b.cs'
      // yields 'sub\b.cs'. When the folder is missing, temporary or not a valid URI, only the file
      // name is returned.
      if (!string.IsNullOrEmpty(baseDirPath) && !PathHelper.IsInTempDirectory(baseDirPath))
      {
        try
        {
          var fromUri = new Uri(baseDirPath);
          var toUri = new Uri(fullFilePath);

          Uri relativeUri = fromUri.MakeRelativeUri(toUri);

          return Uri.UnescapeDataString(relativeUri.OriginalString).Replace('/', Path.DirectorySeparatorChar);
        }
        catch (UriFormatException)
        {
        }
      }

      return Path.GetFileName(fullFilePath);
    }

    private string GetFullPath(string baseUnitFilePath, string fileName)
    {
      string baseDirPath = GetDefaultDirectory(baseUnitFilePath);
      if (!string.IsNullOrEmpty(baseDirPath))
      {
        // Resolves the name against the unit's folder and normalizes '..' segments; without a
        // folder the name is returned unchanged.
        return Path.GetFullPath(Path.Combine(baseDirPath, fileName));
      }

      return fileName;
    }

    private bool GetPatches(FileCompareUnit baseUnit, string baseUnitFilePath, bool confirm)
    {
      // No-base mode requires both a null unit and an empty path; a null unit with a non-empty
      // path is rejected.
      bool withoutBaseUnit = baseUnit == null && baseUnitFilePath == string.Empty;

      if (!withoutBaseUnit && baseUnit == null)
      {
        throw new ArgumentNullException("baseUnit");
      }

      bool hasUpdatedUnit = false;

      if (ServiceProvider.CanResolve(typeof(MemoryTrackService)))
      {
        ServiceProvider.Resolve<MemoryTrackService>().BeginTrackMemory();
      }

      try
      {
        var patchPaths = new Dictionary<FileCompareUnit, string>();
        if (confirm)
        {
          try
          {
            // This is the path from the base unit's current file to the newly chosen one,
            // reapplied below from each other visible unit's own current path.
            string relativePath = GetRelativePath(baseUnit.ComparedFile.File, baseUnitFilePath);

            // заполняем список dependent файлов
            foreach (FileCompareUnit unit in CompareControl.UnitsContainer.VisibleUnits)
            {
              if (unit != baseUnit)
              {
                string copyPath = GetFullPath(unit.GetCurrentPath(), relativePath);
                if (!PathHelper.PathsAreEqual(copyPath, unit.ComparedFile.File))
                {
                  patchPaths.Add(unit, copyPath);
                }
              }
            }

            // проверяем, что нет совпадения подмененных файлов с base файлом
            foreach (string fileName in patchPaths.Values)
            {
              if (PathHelper.PathsAreEqual(fileName, baseUnitFilePath))
              {
                patchPaths.Clear();
                break;
              }
            }
          }
          catch
          {
            // Any failure while proposing paths drops all proposals, leaving only the base unit
            // and the units whose browse path changed.
            patchPaths.Clear();
          }
        }

        // добавляем список base файлов в проверяемый список.
        foreach (FileCompareUnit unit in CompareControl.UnitsContainer)
        {
          string path = null;
          if (unit == baseUnit)
          {
            path = baseUnitFilePath;
          }
          else
          {
            // Units that already have a proposed path keep it; others add their browsed path only
            // if it changed.
            if (!patchPaths.ContainsKey(unit) && unit.IsBrowseChanged())
            {
              path = unit.GetCurrentPath();
            }
          }

          // добавляем файлы, которые надо изменить в список файлов перевыбора.
          if (path != null
              && !PathHelper.PathsAreEqual(path, unit.ComparedFile.File))
          {
            patchPaths.Add(unit, path);
          }
        }

        // No path differs from the current files, so there is nothing to apply; the finally block
        // still ends tracking and checks the layout.
        if (patchPaths.Count == 0 && !withoutBaseUnit)
        {
          return false;
        }

        CompareControl.CheckGlobalOptionsChanges();

        // Iterates a copy so the loop does not enumerate the container itself while units switch
        // files.
        foreach (var unit in new List<CompareUnit>(CompareControl.UnitsContainer))
        {
          // The control is checked at every step, and once it is disposed, processing stops with
          // false.
          if (CompareControl.IsDisposed)
          {
            return false;
          }

          var activeUnit = (FileCompareUnit)unit;
          // если в списке сравниваемых файлов, содержится файл, выбранный в текущий момент, то обновляем его имя

          string path;
          bool pathForUnitWasFound = patchPaths.TryGetValue(activeUnit, out path);
          if (!pathForUnitWasFound)
          {
            path = activeUnit.ComparedFile.File;
          }

          bool isBaseUnit = activeUnit == baseUnit;
          if (withoutBaseUnit || pathForUnitWasFound)
          {
            bool isNewFile = false;
            if (_serviceProvider.CanResolve(typeof(IStudioFilesHelper)))
            {
              isNewFile = _serviceProvider.Resolve<IStudioFilesHelper>().IsFileNew(activeUnit);
            }

            // In base mode, only units with a found path are validated and set. In no-base mode,
            // units with a found path are also validated. The rest, unless the studio helper
            // reports them as new, are reloaded from their current file without the flag, and the
            // first failure stops the loop.
            if (!withoutBaseUnit || !isNewFile || pathForUnitWasFound)
            {
              if (!withoutBaseUnit || pathForUnitWasFound)
              {
                if (OnValidateFileChoosed(path))
                {
                  bool hasUnitBeenUpdated = activeUnit.SetFile(path, true);
                  if (hasUnitBeenUpdated)
                  {
                    activeUnit.SetBrowsePath(path);
                  }
                  else
                  {
                    activeUnit.ResetBrowseState();
                  }

                  if (isBaseUnit)
                  {
                    // Only the base unit's outcome decides the return value and whether
                    // OnAfterApplyAllFiles runs.
                    hasUpdatedUnit = hasUnitBeenUpdated;
                  }
                }
              }
              else if (withoutBaseUnit && !activeUnit.SetFile(path, false))
              {
                break;
              }
            }
          }
        }

        if (CompareControl.IsDisposed)
        {
          return false;
        }

        CompareControl.ActiveUnit.Activate();

        // No-base mode reports success once the loop finishes, whatever happened to individual
        // units.
        if (withoutBaseUnit)
        {
          return true;
        }

        if (hasUpdatedUnit)
        {
          OnAfterApplyAllFiles(baseUnit);
        }
      }
      finally
      {
        if (ServiceProvider.CanResolve(typeof(MemoryTrackService)))
        {
          ServiceProvider.Resolve<MemoryTrackService>().EndTrackMemory();
        }

        CheckLayout();
      }

      return hasUpdatedUnit;
    }

    protected virtual void CheckLayout()
    {
    }

    public bool Enabled
    {
      get
      {
        return true;
      }
    }

    public string Description
    {
      get
      {
        return "Browse";
      }
    }

    public bool Execute(params object[] args)
    {
      // The arguments are the base unit, the chosen path and the confirm flag; a non-bool third
      // argument makes the cast throw.
      if (args.Length == 3)
      {
        return GetPatches(
          args[0] as FileCompareUnit, 
          args[1] as string,
          (bool)args[2]);
      }

      if (args.Length == 0)
      {
        return GetPatches(null, string.Empty, false);
      }

      return false;
    }
  }
}
