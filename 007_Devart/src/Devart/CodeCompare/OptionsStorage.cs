using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Devart.Shell.Compare;

namespace Devart.CodeCompare
{
  /// <summary>
  /// One options object per options class for the whole process, made on first request. The
  /// objects are saved to and loaded from the host's settings XML (ExportAll, ImportAll): an
  /// OptionsStorage element holding an element per options object, with its class in the Type
  /// attribute and a child element per public read/write property, as invariant text.
  /// </summary>
  public class OptionsStorage
  {
    private const string StorageElement = "OptionsStorage";
    private const string TypeAttribute = "Type";

    private readonly Dictionary<Type, CompareOptionsBase> options = new Dictionary<Type, CompareOptionsBase>();

    public T GetOptions<T>() where T : CompareOptionsBase, new()
    {
      return (T)GetOptions(typeof(T));
    }

    /// <summary>
    /// With copy the caller gets its own copy of the shared object.
    /// </summary>
    public T GetOptions<T>(bool copy) where T : CompareOptionsBase, new()
    {
      T result = GetOptions<T>();
      return copy ? (T)result.Clone() : result;
    }

    private CompareOptionsBase GetOptions(Type type)
    {
      lock (options)
      {
        CompareOptionsBase result;
        if (!options.TryGetValue(type, out result))
        {
          result = (CompareOptionsBase)Activator.CreateInstance(type);
          options.Add(type, result);
        }
        return result;
      }
    }

    private CompareOptionsBase[] GetAll()
    {
      lock (options)
        return new List<CompareOptionsBase>(options.Values).ToArray();
    }

    /// <summary>
    /// Every options object made so far takes the values of a new one; listeners hear of it.
    /// </summary>
    public void ResetAll()
    {
      foreach (CompareOptionsBase item in GetAll())
        item.Assign((CompareOptionsBase)Activator.CreateInstance(item.GetType()));
    }

    public void ExportAll(XmlWriter writer)
    {
      writer.WriteStartElement(StorageElement);
      foreach (CompareOptionsBase item in GetAll())
      {
        Type type = item.GetType();
        writer.WriteStartElement(type.Name);
        writer.WriteAttributeString(TypeAttribute, type.FullName + ", " + type.Assembly.GetName().Name);
        foreach (PropertyInfo property in GetStoredProperties(type))
          writer.WriteElementString(property.Name, TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(property.GetValue(item, null)));
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Reads the next OptionsStorage element (or the one the reader is on); each options object in
    /// it takes its values as one change.
    /// </summary>
    public void ImportAll(XmlReader reader)
    {
      reader.MoveToContent();
      if (!(reader.NodeType == XmlNodeType.Element && reader.Name == StorageElement) && !reader.ReadToFollowing(StorageElement))
        return;
      XElement storage = (XElement)XNode.ReadFrom(reader);
      foreach (XElement element in storage.Elements())
      {
        Type type = Type.GetType((string)element.Attribute(TypeAttribute), false);
        if (type == null || !typeof(CompareOptionsBase).IsAssignableFrom(type))
          continue;
        CompareOptionsBase item = GetOptions(type);
        item.BeginUpdate();
        try
        {
          foreach (PropertyInfo property in GetStoredProperties(type))
          {
            XElement value = element.Element(property.Name);
            if (value != null)
              property.SetValue(item, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value.Value), null);
          }
        }
        finally
        {
          item.EndUpdate();
        }
      }
    }

    private static IEnumerable<PropertyInfo> GetStoredProperties(Type type)
    {
      foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
      {
        if (property.CanRead && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 &&
          TypeDescriptor.GetConverter(property.PropertyType).CanConvertFrom(typeof(string)))
          yield return property;
      }
    }
  }
}
