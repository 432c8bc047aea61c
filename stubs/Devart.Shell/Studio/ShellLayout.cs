// Stand-in for the shell framework's layout (Devart.Shell.Studio), written from its callers: the
// program names an embedded resource (StudioInitParameters.DefaultLayoutResourceAssembly and
// DefaultLayoutResourceName) that says what the shell cannot learn from the modules. This
// stand-in reads it as XML:
//
//   <ShellLayout>
//     <OptionPages>                       pages of Tools > Options, asked of the modules by Name
//       <Page Name="Environment" />
//       <Category Caption="Comparison">   a node of the tree with pages under it
//         <Page Name="Colors" Caption="Colours" />
//       </Category>
//     </OptionPages>
//     <OptionGroups>                      groups exported, imported and reset with the others
//       <Group Name="..." />
//     </OptionGroups>
//     <ToolWindows>                       captions of the modules' tool windows
//       <ToolWindow Id="{guid}" Caption="..." />
//     </ToolWindows>
//     <Shortcuts>                         Context "CommandPanel" is global; Keys as "Ctrl+F4"
//       <Shortcut Context="CommandPanel" Command="name" Group="group" Keys="Escape" Keys2="" />
//     </Shortcuts>
//     <Images>                            command images (AddCommand's image index), resources
//       <Image Id="10000" Resource="..." />   of the same assembly
//     </Images>
//   </ShellLayout>
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Devart.Shell.Studio
{
  internal sealed class ShellLayout
  {
    public sealed class OptionPageInfo
    {
      /// <summary>Null for a category.</summary>
      public string Name;
      public string Caption;
      public readonly List<OptionPageInfo> Children = new List<OptionPageInfo>();
    }

    public sealed class ShortcutInfo
    {
      public string Context;
      public string Command;
      public string Group;
      public Keys Keys;
      public Keys Keys2;
    }

    public readonly List<OptionPageInfo> OptionPages = new List<OptionPageInfo>();
    public readonly List<string> OptionGroups = new List<string>();
    public readonly Dictionary<Guid, string> ToolWindowCaptions = new Dictionary<Guid, string>();
    public readonly List<ShortcutInfo> Shortcuts = new List<ShortcutInfo>();
    public readonly Dictionary<int, Image> Images = new Dictionary<int, Image>();

    /// <summary>The layout of the resource; empty when the program names none or it is missing.</summary>
    public static ShellLayout Load(Assembly assembly, string resourceName)
    {
      ShellLayout layout = new ShellLayout();
      if (assembly == null || string.IsNullOrEmpty(resourceName))
        return layout;
      using (Stream stream = assembly.GetManifestResourceStream(resourceName))
      {
        if (stream == null)
        {
          System.Diagnostics.Trace.WriteLine("The layout resource " + resourceName + " is not in " + assembly.GetName().Name + ".");
          return layout;
        }
        XmlDocument document = new XmlDocument();
        document.Load(stream);
        layout.Read(document.DocumentElement, assembly);
      }
      return layout;
    }

    private void Read(XmlElement root, Assembly assembly)
    {
      XmlElement pages = root["OptionPages"];
      if (pages != null)
        ReadPages(pages, OptionPages);
      foreach (XmlElement group in root.SelectNodes("OptionGroups/Group"))
        OptionGroups.Add(group.GetAttribute("Name"));
      foreach (XmlElement window in root.SelectNodes("ToolWindows/ToolWindow"))
        ToolWindowCaptions[new Guid(window.GetAttribute("Id"))] = window.GetAttribute("Caption");
      KeysConverter converter = new KeysConverter();
      foreach (XmlElement shortcut in root.SelectNodes("Shortcuts/Shortcut"))
      {
        string keys2 = shortcut.GetAttribute("Keys2");
        Shortcuts.Add(new ShortcutInfo
        {
          Context = shortcut.HasAttribute("Context") ? shortcut.GetAttribute("Context") : ShortcutManager.GlobalContext,
          Command = shortcut.GetAttribute("Command"),
          Group = shortcut.GetAttribute("Group"),
          Keys = (Keys)converter.ConvertFromInvariantString(shortcut.GetAttribute("Keys")),
          Keys2 = string.IsNullOrEmpty(keys2) ? Keys.None : (Keys)converter.ConvertFromInvariantString(keys2)
        });
      }
      foreach (XmlElement image in root.SelectNodes("Images/Image"))
      {
        using (Stream stream = assembly.GetManifestResourceStream(image.GetAttribute("Resource")))
          if (stream != null)
            Images[int.Parse(image.GetAttribute("Id"))] = new Bitmap(Image.FromStream(stream));
      }
    }

    private static void ReadPages(XmlElement parent, List<OptionPageInfo> list)
    {
      foreach (XmlNode node in parent.ChildNodes)
      {
        XmlElement element = node as XmlElement;
        if (element == null)
          continue;
        if (element.Name == "Page")
        {
          string name = element.GetAttribute("Name");
          string caption = element.GetAttribute("Caption");
          list.Add(new OptionPageInfo { Name = name, Caption = string.IsNullOrEmpty(caption) ? name : caption });
        }
        else if (element.Name == "Category")
        {
          OptionPageInfo category = new OptionPageInfo { Caption = element.GetAttribute("Caption") };
          ReadPages(element, category.Children);
          list.Add(category);
        }
      }
    }
  }
}
