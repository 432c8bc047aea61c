// Stand-in for the shell framework's miscellaneous helpers (Devart.Shell.Utils.Misc), written from
// the shell's own need: finding the module classes of a program — the IModule classes that carry
// a [Guid], in the entry assembly and in the assemblies beside it that reference the shell.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Devart.Shell.Utils.Misc
{
  public static class ModuleFinder
  {
    /// <summary>
    /// The entry assembly's module classes first, then those of the other assemblies of the
    /// folder (by file name) that reference the shell; each assembly's in name order.
    /// </summary>
    public static IList<Type> FindModuleTypes(Assembly entry, string folder)
    {
      List<Type> result = new List<Type>();
      foreach (Assembly assembly in GetModuleAssemblies(entry, folder))
      {
        Type[] types;
        try
        {
          types = assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
          types = Array.FindAll(e.Types, type => type != null);
        }
        Array.Sort(types, (a, b) => string.CompareOrdinal(a.FullName, b.FullName));
        foreach (Type type in types)
        {
          // A type whose base can't load here (a WPF class under Mono) is no module.
          try
          {
            if (IsModule(type))
              result.Add(type);
          }
          catch (TypeLoadException)
          {
          }
        }
      }
      return result;
    }

    public static bool IsModule(Type type)
    {
      return type.IsClass && !type.IsAbstract && typeof(IModule).IsAssignableFrom(type) && type.IsDefined(typeof(GuidAttribute), false);
    }

    private static List<Assembly> GetModuleAssemblies(Assembly entry, string folder)
    {
      List<Assembly> assemblies = new List<Assembly>();
      if (entry != null)
        assemblies.Add(entry);
      string shellName = typeof(IModule).Assembly.GetName().Name;
      List<string> files = new List<string>(Directory.GetFiles(folder, "*.dll"));
      files.AddRange(Directory.GetFiles(folder, "*.exe"));
      files.Sort(StringComparer.OrdinalIgnoreCase);
      foreach (string file in files)
      {
        AssemblyName name;
        try
        {
          name = AssemblyName.GetAssemblyName(file);
        }
        catch (BadImageFormatException)
        {
          continue;
        }
        if (name.Name == shellName || (entry != null && name.Name == entry.GetName().Name))
          continue;
        try
        {
          Assembly assembly = Assembly.Load(name);
          foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
          {
            if (reference.Name == shellName && !assemblies.Contains(assembly))
            {
              assemblies.Add(assembly);
              break;
            }
          }
        }
        catch (Exception e)
        {
          ServiceManager.TraceException(e);
        }
      }
      return assemblies;
    }
  }
}
