/*
 * Holds code-comparison settings on top of CompareOptionsBase. These cover closing behaviour (kept
 * separately for VS and standalone runs), activation on command-line calls, scrollbar movement and
 * an optional font size. Each setter raises OnOptionChanged only when the value actually differs.
 * AssignInternal copies another instance's values through those setters.
 */
using Devart.Shell.Compare;

namespace Devart.CodeCompare
{
  public class CodeCompareOptions : CompareOptionsBase
  {
    public CodeCompareOptions()
    {
    }

    #region Properties
    private ClosingBehavior standaloneClosingBehavior;
    public ClosingBehavior StandaloneClosingBehavior
    {
      get
      {
        return standaloneClosingBehavior;
      }

      set
      {
        if (standaloneClosingBehavior != value)
        {
          standaloneClosingBehavior = value;
          OnOptionChanged();
        }
      }
    }

    private ClosingBehavior vSClosingBehavior;
    public ClosingBehavior VSClosingBehavior
    {
      get
      {
        return vSClosingBehavior;
      }

      set
      {
        if (vSClosingBehavior != value)
        {
          vSClosingBehavior = value;
          OnOptionChanged();
        }
      }
    }

    /// <summary>
    /// Both booleans default to true, FontSize defaults to null, and both closing behaviours start
    /// at the enum's zero value.
    /// </summary>
    private bool _ActivateAppFromCmdLine = true;
    public bool ActivateAppFromCmdLine
    {
      get
      {
        return _ActivateAppFromCmdLine;
      }

      set
      {
        if (_ActivateAppFromCmdLine != value)
        {
          _ActivateAppFromCmdLine = value;
          OnOptionChanged();
        }
      }
    }

    private bool _MoveScrollbars = true;
    public bool MoveScrollbars
    {
      get
      {
        return _MoveScrollbars;
      }

      set
      {
        if (_MoveScrollbars != value)
        {
          _MoveScrollbars = value;
          OnOptionChanged();
        }
      }
    }

    private short? _FontSize = null;
    public short? FontSize
    {
      get
      {
        return _FontSize;
      }

      set
      {
        if (_FontSize != value)
        {
          _FontSize = value;
          OnOptionChanged();
        }
      }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// isVS selects between two independent settings, so changing the VS behaviour never alters the
    /// standalone one.
    /// </summary>
    public ClosingBehavior GetClosingBehavior(bool isVS)
    {
      if (!isVS)
        return StandaloneClosingBehavior;
      else
        return VSClosingBehavior;
    }

    public void SetClosingBehavior(bool isVS, ClosingBehavior closingBehavior)
    {
      if (isVS)
        VSClosingBehavior = closingBehavior;
      else
        StandaloneClosingBehavior = closingBehavior;
    }
    #endregion

    /// <summary>
    /// Values are copied only when other is also a CodeCompareOptions. Each assignment goes through
    /// a setter, so every differing value raises its own change notification.
    /// </summary>
    protected override void AssignInternal(CompareOptionsBase other)
    {
      base.AssignInternal(other);

      CodeCompareOptions otherOpts = other as CodeCompareOptions;
      if (otherOpts != null)
      {
        ActivateAppFromCmdLine = otherOpts.ActivateAppFromCmdLine;
        StandaloneClosingBehavior = otherOpts.StandaloneClosingBehavior;
        VSClosingBehavior = otherOpts.VSClosingBehavior;
        FontSize = otherOpts.FontSize;
        MoveScrollbars = otherOpts.MoveScrollbars;
      }
    }
  }
}
