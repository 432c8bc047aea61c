/*
 * Describes a generic element by name, an optional category, attributes keyed in lower case, and
 * at most seven child descriptions, and scores it against another description. Equal names earn 10
 * points. Further points come from category equality, matching attribute values and matching
 * children, and the rules depend on whether both sides, neither side or only one side has
 * children. A bare name match where both sides are visible gets 5 more; different names score 0.
 */
#region using

using System;
using System.Collections.Generic;
using Devart.FileCompare;

#endregion

sealed class ExtendedDescription: ElementDescriptionBase
{
  const int R_NameMatch=10;
  const int AssociatedElementsLimit=7;

  /// <summary>
  /// The first attribute key ever added is kept in objectName and used by DisplayName.
  /// </summary>
  Dictionary<string, string> objectProperties;
  List<ExtendedDescription> associatedElements;
  string objectName;
  string category;
  bool isVisible;

  public ExtendedDescription(string name): base(name)
  {
    SetVisible(true);
  }

  #region Overrides

  /// <summary>
  /// A category takes precedence and gives "Name.Category". Otherwise the first attribute is shown:
  /// name "Btn" with first attribute Color=red displays as "Btn (color *= red)".
  /// </summary>
  public override string DisplayName
  {
    get
    {
      if (!string.IsNullOrEmpty(GetCategory()))
        return Name+"."+GetCategory();
      if (GetAttributeCount() > 0)
        return string.Format("{0} ({1} *= {2})", Name, objectName, objectProperties[objectName]);
      return base.DisplayName;
    }
  }

  #endregion

  #region Containment

  public bool HasChildren()
  {
    return associatedElements!=null && associatedElements.Count > 0;
  }

  public string GetCategory()
  {
    return category;
  }

  public void SetCategory(string value)
  {
    category=value;
  }

  public bool IsVisible()
  {
    return isVisible;
  }

  public void SetVisible(bool value)
  {
    isVisible=value;
  }

  /// <summary>
  /// Keys are lower-cased, so "Color" and "color" collide, and Dictionary.Add throws
  /// ArgumentException on such a duplicate.
  /// </summary>
  public void AddAttribute(string key, string value)
  {
    key=key.ToLowerInvariant();
    if (objectProperties==null)
    {
      objectProperties=new Dictionary<string, string>();
      objectName=key;
    }
    objectProperties.Add(key, value);
  }

  /// <summary>
  /// Children beyond the seventh are silently dropped.
  /// </summary>
  public void AddChild(ExtendedDescription description)
  {
    if (associatedElements==null)
      associatedElements=new List<ExtendedDescription>();
    if (associatedElements.Count<AssociatedElementsLimit)
      associatedElements.Add(description);
  }

  #endregion

  #region Overrides

  public override ElementType Type
  {
    get { return ElementType.Other; }
  }

  /// <summary>
  /// The cast throws InvalidCastException if a differently typed description has the same name.
  /// </summary>
  public override int GetRelevance(ElementDescriptionBase descr)
  {
    int rel=0;
    if (Name==descr.Name)
    {
      rel+=R_NameMatch;
      var anotherDescription=(ExtendedDescription)descr;

      int absoluteEquality=CalculateApproximateEquality(anotherDescription, out int elementsCount);

      // With no children on either side and both categories set, an equal category adds 60 and the
      // attribute share adds up to 30. Otherwise the attribute share adds up to 90: with 3 of 4
      // attributes matching, 10 + (int)(0.75*90) gives 77.
      if (!HasChildren() && !anotherDescription.HasChildren())
      {
        if (!string.IsNullOrEmpty(GetCategory()) && !string.IsNullOrEmpty(anotherDescription.GetCategory()))
        {
          if (GetCategory()==anotherDescription.GetCategory())
            rel+=60;
          // add relatevely number of matched properties
          if (elementsCount > 0)
            rel+=(int)(absoluteEquality/(double)elementsCount*30);
        }
        else
        {
          // add relatevely number of matched properties
          if (elementsCount > 0)
            rel+=(int)(absoluteEquality/(double)elementsCount*90);
        }

      }
      else if (HasChildren() && anotherDescription.HasChildren())
      {
        int relationsMatches=0;
        // This is at least 1 because both sides have children, so the division below is safe. Only
        // the first complied children of this side are searched for among all of the other side's
        // children. A child without a category matches any category.
        int complied=Math.Min(associatedElements.Count, anotherDescription.associatedElements.Count);
        for (int j=0; j < complied; j++)
        {
          ExtendedDescription elem=anotherDescription.associatedElements.Find(o => o.Name==associatedElements[j].Name &&
            (string.IsNullOrEmpty(o.GetCategory()) || o.GetCategory()==associatedElements[j].GetCategory()));
          if (elem!=null)
            ++relationsMatches;
        }
        int total=System.Math.Max(associatedElements.Count, anotherDescription.associatedElements.Count);
        // Points are added only when matches outweigh the mismatches. Example: with 4 of 4
        // attributes equal and 2 of 3 children matched, 6 >= 4+(3-6) holds, and rel gains
        // (int)(2/3*45)=30 plus 45.
        if (absoluteEquality+relationsMatches >= elementsCount+(total-(absoluteEquality+relationsMatches)))
        {
          rel+=(int)(((double)relationsMatches/(double)complied)*45);
          // add relatevely number of matched properties
          if (elementsCount > 0)
            rel+=(int)(absoluteEquality/(double)elementsCount*45);
        }
      }
      else if (elementsCount>0)
      {
        // add relatevely number of matched properties
        rel+=(int)(absoluteEquality/(double)elementsCount*45);
      }
      // Applies only when nothing beyond the name matched.
      if (rel==R_NameMatch)
      {
        if (IsVisible() && anotherDescription.IsVisible())
          rel +=5;
      }
    }
    return rel;
  }
  #endregion

  #region Containment

  int GetAttributeCount()
  {
    return objectProperties==null ? 0 :objectProperties.Count;
  }

  /// <summary>
  /// The smaller attribute set is checked against the larger, and elementsCount is the larger set's
  /// size, so extra attributes lower the ratio. Example: {a=1,b=2} against {a=1,b=3,c=4} gives 1
  /// match out of 3.
  /// </summary>
  int CalculateApproximateEquality(ExtendedDescription anotherDescription, out int elementsCount)
  {
    ExtendedDescription last=this;
    ExtendedDescription first=anotherDescription;

    if (GetAttributeCount() < anotherDescription.GetAttributeCount())
    {
      last=anotherDescription;
      first=this;
    }

    int matches=0;
    if (last.GetAttributeCount()>0)
      elementsCount=last.objectProperties.Count;
    else
      elementsCount=0;

    if (first.GetAttributeCount()>0)
      foreach (string key in first.objectProperties.Keys)
      {
        string anotherValue;
        if (last.objectProperties.TryGetValue(key, out anotherValue))
        {
          if (first.objectProperties[key]==anotherValue)
            ++matches;
        }
      }
    return matches;
  }
  #endregion
}
