// Stand-in for the shell framework's options base (Devart.Shell.Compare), written from its callers:
// the options classes of 005, 006, 007 raise OptionChanged from their setters (006 with a category
// object), batch changes with BeginUpdate/EndUpdate, copy with Assign/AssignInternal and Clone.
using System;
using System.Collections.Generic;

namespace Devart.Shell.Compare
{
  public delegate void CompareOptionsChangeEventHandler(object sender, CompareOptionsChangeEventArgs e);

  /// <summary>
  /// The categories of the options that changed; an option changed without a category counts as
  /// the category null.
  /// </summary>
  public class CompareOptionsChangeEventArgs : EventArgs
  {
    private readonly ICollection<object> categories;

    public CompareOptionsChangeEventArgs(ICollection<object> categories)
    {
      this.categories = categories;
    }

    public bool IsCategoryChanged(object category)
    {
      return categories.Contains(category);
    }
  }

  /// <summary>
  /// OptionChanged comes once per change, or once at the outer EndUpdate for all the changes made
  /// since the outer BeginUpdate (none if nothing changed).
  /// </summary>
  public abstract class CompareOptionsBase : ICloneable
  {
    private int updateCount;
    private HashSet<object> changedCategories = new HashSet<object>();

    public event CompareOptionsChangeEventHandler OptionChanged;

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      updateCount--;
      if (updateCount == 0)
        RaiseOptionChanged();
    }

    protected void OnOptionChanged()
    {
      OnOptionChanged(null);
    }

    protected void OnOptionChanged(object category)
    {
      changedCategories.Add(category);
      if (updateCount == 0)
        RaiseOptionChanged();
    }

    private void RaiseOptionChanged()
    {
      if (changedCategories.Count == 0)
        return;
      CompareOptionsChangeEventArgs e = new CompareOptionsChangeEventArgs(changedCategories);
      changedCategories = new HashSet<object>();
      CompareOptionsChangeEventHandler handler = OptionChanged;
      if (handler != null)
        handler(this, e);
    }

    /// <summary>
    /// Takes the values of other through the setters, as one change.
    /// </summary>
    public void Assign(CompareOptionsBase other)
    {
      BeginUpdate();
      try
      {
        AssignInternal(other);
      }
      finally
      {
        EndUpdate();
      }
    }

    /// <summary>
    /// Each class copies its own values after its base's; this base holds none, so it only checks
    /// that there is something to copy from.
    /// </summary>
    protected virtual void AssignInternal(CompareOptionsBase other)
    {
      if (other == null)
        throw new ArgumentNullException("other");
    }

    /// <summary>
    /// A new object of the same class with the same values and no listeners.
    /// </summary>
    public virtual object Clone()
    {
      CompareOptionsBase clone = (CompareOptionsBase)Activator.CreateInstance(GetType());
      clone.Assign(this);
      return clone;
    }
  }
}
