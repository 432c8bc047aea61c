// Stand-in for the shell framework's StringResourceAttribute (Devart.Shell.Utils), written from its
// caller (the About box): names a string resource of a resource class and reads it. A name the
// class has no resource for (the hidden names the About box asks for) reads as empty.
using System;
using System.Reflection;

namespace Devart.Shell.Utils
{
  [AttributeUsage(AttributeTargets.All)]
  public sealed class StringResourceAttribute : Attribute
  {
    private readonly Type resourceType;
    private readonly string name;

    public StringResourceAttribute(Type resourceType, string name)
    {
      this.resourceType = resourceType;
      this.name = name;
    }

    public string GetValue()
    {
      PropertyInfo property = resourceType.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
      if (property == null || property.PropertyType != typeof(string))
        return string.Empty;
      return (string)property.GetValue(null, null);
    }
  }
}
