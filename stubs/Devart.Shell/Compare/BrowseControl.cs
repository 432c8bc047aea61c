// Stand-in for the shell framework's path bar of a comparison side (Devart.Shell.Compare), written
// from its callers (006 FolderCompareControl, 005 FileCompareUnit/FileCompareControl, 001 and 009
// which build file comparisons, 004 which reads the file filters): a path box with the side's
// history in its drop-down and a browse button; a chosen path goes to the owner's PathChoosing
// delegate. Also the Tab event of the comparison controls and the picture box with a hint.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Devart.IoC;

namespace Devart.Shell.Compare
{
  public enum BrowseControlMode
  {
    /// <summary>A file path, with the side's file history.</summary>
    Active,
    /// <summary>A folder path, with the side's folder history.</summary>
    FolderPathHistoryList
  }

  /// <summary>Asks the owner to open the path; false keeps the typed text for correction.</summary>
  public delegate bool PathChoosing(BrowseControl sender, string path);

  public class TabEventArgs : EventArgs
  {
    public TabEventArgs(bool forward)
    {
      Forward = forward;
    }

    /// <summary>False for Shift+Tab.</summary>
    public bool Forward { get; private set; }
  }

  public delegate void TabEventHandler(object sender, TabEventArgs e);

  /// <summary>A picture box that shows its hint (title and text) as a tooltip.</summary>
  public class HintablePictureBox : PictureBox
  {
    private readonly ToolTip toolTip = new ToolTip();
    private string hint = string.Empty;
    private string hintTitle = string.Empty;

    public HintablePictureBox()
    {
      SizeMode = PictureBoxSizeMode.CenterImage;
    }

    public string Hint
    {
      get { return hint; }
      set
      {
        hint = value ?? string.Empty;
        UpdateToolTip();
      }
    }

    public string HintTitle
    {
      get { return hintTitle; }
      set
      {
        hintTitle = value ?? string.Empty;
        UpdateToolTip();
      }
    }

    public ToolTipIcon HintIcon
    {
      get { return toolTip.ToolTipIcon; }
      set { toolTip.ToolTipIcon = value; }
    }

    private void UpdateToolTip()
    {
      toolTip.ToolTipTitle = hintTitle;
      toolTip.SetToolTip(this, hint.Length > 0 ? hint : hintTitle);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        toolTip.Dispose();
      base.Dispose(disposing);
    }
  }

  public class BrowseControl : UserControl
  {
    /// <summary>Which commands the bar offers.</summary>
    public class Parameters
    {
      public static readonly Parameters Default = new Parameters(false);

      /// <param name="showBrowseButton">Whether the bar has the button that opens a browse dialog.</param>
      public Parameters(bool showBrowseButton)
      {
        ShowBrowseButton = showBrowseButton;
      }

      public bool ShowBrowseButton { get; private set; }
    }

    /// <summary>The file filters of the browse dialog ("Text|*.ext;*.ext"); the last two are the general ones.</summary>
    public static readonly string[] FileExtensions = new string[]
    {
      "C# files (*.cs)|*.cs",
      "Visual Basic files (*.vb)|*.vb",
      "C++ files (*.cpp;*.h)|*.cpp;*.cxx;*.cc;*.c;*.h;*.hpp",
      "JavaScript files (*.js)|*.js",
      "XML files (*.xml)|*.xml;*.config;*.xaml;*.csproj;*.vbproj",
      "HTML files (*.htm;*.html)|*.htm;*.html;*.aspx",
      "SQL files (*.sql)|*.sql",
      "Text files (*.txt)|*.txt",
      "All files (*.*)|*.*"
    };

    private readonly BrowseControlMode mode;
    private readonly PathChoosing pathChoosing;
    private readonly ComboBox pathBox;
    private readonly Button browseButton;
    private readonly ToolTip toolTip = new ToolTip();
    private string initialPath = string.Empty;
    private string title = string.Empty;
    private bool showingInitial = true;
    private bool settingText;

    /// <param name="serviceProvider">The comparison's services; the bar itself needs none of them.</param>
    /// <param name="unitIndex">The side's slot in PathHistoryStore (0 first).</param>
    /// <param name="showNotifications">Whether NotificationPanel is shown.</param>
    public BrowseControl(IocServiceProvider serviceProvider, BrowseControlMode mode, int unitIndex, bool showNotifications,
      PathChoosing pathChoosing, Parameters parameters)
    {
      this.mode = mode;
      this.pathChoosing = pathChoosing;
      UnitIndex = unitIndex;
      parameters = parameters ?? Parameters.Default;

      Height = 26;
      Padding = new Padding(2, 2, 2, 2);

      MarkingPicture = new HintablePictureBox();
      MarkingPicture.Dock = DockStyle.Left;
      MarkingPicture.Width = 18;
      MarkingPicture.Visible = false;

      NotificationPanel = new Panel();
      NotificationPanel.Dock = DockStyle.Right;
      NotificationPanel.Width = 20;
      NotificationPanel.Visible = showNotifications;

      browseButton = new Button();
      browseButton.Text = "...";
      browseButton.Dock = DockStyle.Right;
      browseButton.Width = 28;
      browseButton.TabStop = false;
      browseButton.Visible = parameters.ShowBrowseButton;
      browseButton.Click += delegate { OpenDialog(); };

      pathBox = new ComboBox();
      pathBox.Dock = DockStyle.Top;
      pathBox.DropDownStyle = ComboBoxStyle.DropDown;
      pathBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
      pathBox.AutoCompleteSource = mode == BrowseControlMode.FolderPathHistoryList ? AutoCompleteSource.FileSystemDirectories : AutoCompleteSource.FileSystem;
      pathBox.DropDown += PathBoxDropDown;
      pathBox.SelectionChangeCommitted += PathBoxSelectionChangeCommitted;
      pathBox.KeyDown += PathBoxKeyDown;
      pathBox.Enter += PathBoxEnter;
      pathBox.Leave += PathBoxLeave;
      pathBox.TextChanged += delegate { if (!settingText) showingInitial = false; };

      // The box keeps its own height, at the top of the space the other parts leave.
      Panel pathPanel = new Panel();
      pathPanel.Dock = DockStyle.Fill;
      pathPanel.Controls.Add(pathBox);
      Height = Math.Max(pathBox.Height, 22) + Padding.Vertical;
      Controls.Add(pathPanel);
      Controls.Add(MarkingPicture);
      Controls.Add(NotificationPanel);
      Controls.Add(browseButton);
    }

    public event TabEventHandler TabPressed;
    public event OperationFailedEventHandler OperationFailed;
    public event EventHandler Activated;

    public HintablePictureBox MarkingPicture { get; private set; }

    /// <summary>A place at the right of the path for the owner's indicators.</summary>
    public Panel NotificationPanel { get; private set; }

    public BrowseControlMode Mode
    {
      get { return mode; }
    }

    /// <summary>The side's slot in PathHistoryStore.</summary>
    public int UnitIndex { get; set; }

    /// <summary>The path that is open; the box shows it (or the title) unless the user edits it.</summary>
    public string InitialPath
    {
      get { return initialPath; }
      set
      {
        initialPath = value ?? string.Empty;
        ShowInitial();
      }
    }

    /// <summary>Shown instead of the path while the box is not being edited.</summary>
    public string Title
    {
      get { return title; }
      set
      {
        title = value ?? string.Empty;
        if (showingInitial)
          ShowInitial();
      }
    }

    /// <summary>The path in the box (the open one while the title is shown).</summary>
    public string CurrentPath
    {
      get { return showingInitial ? initialPath : pathBox.Text; }
      set
      {
        if (value == null || value == initialPath)
        {
          ShowInitial();
          return;
        }
        SetText(value);
        showingInitial = false;
      }
    }

    /// <summary>Whether the box holds a path other than the open one.</summary>
    public bool IsChanged
    {
      get { return !showingInitial && !string.Equals(pathBox.Text, initialPath, StringComparison.Ordinal); }
    }

    public bool IsActive
    {
      get { return ContainsFocus; }
    }

    public void SetupTooltip()
    {
      SetupTooltip(mode == BrowseControlMode.FolderPathHistoryList
        ? "Folder to compare. Type a path and press Enter, or pick one from the list."
        : "File to compare. Type a path and press Enter, or pick one from the list.");
    }

    public void SetupTooltip(string text)
    {
      toolTip.SetToolTip(pathBox, text);
      toolTip.SetToolTip(browseButton, text);
    }

    /// <summary>Puts the focus in the path box with the path selected.</summary>
    public void Activate()
    {
      pathBox.Focus();
      pathBox.SelectAll();
    }

    /// <summary>The folder or file dialog; the chosen path is opened.</summary>
    public void OpenDialog()
    {
      string start = CurrentPath;
      if (mode == BrowseControlMode.FolderPathHistoryList)
      {
        using (FolderBrowserDialog dialog = new FolderBrowserDialog())
        {
          if (Directory.Exists(start))
            dialog.SelectedPath = start;
          if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
            ChoosePath(dialog.SelectedPath);
        }
      }
      else
      {
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
          dialog.Filter = string.Join("|", FileExtensions);
          dialog.FilterIndex = FileExtensions.Length;
          dialog.CheckFileExists = false;
          if (!string.IsNullOrEmpty(start))
          {
            try
            {
              dialog.InitialDirectory = Path.GetDirectoryName(start);
              dialog.FileName = Path.GetFileName(start);
            }
            catch (ArgumentException)
            {
            }
          }
          if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
            ChoosePath(dialog.FileName);
        }
      }
    }

    private PathHistory GetHistory()
    {
      return mode == BrowseControlMode.FolderPathHistoryList ? PathHistoryStore.GetFolders(UnitIndex) : PathHistoryStore.GetFiles(UnitIndex);
    }

    /// <summary>Hands the path to the owner; a failure goes to OperationFailed, else is thrown on.</summary>
    private void ChoosePath(string path)
    {
      try
      {
        if (pathChoosing != null && pathChoosing(this, path))
          ShowInitial();
      }
      catch (Exception ex)
      {
        OperationFailedEventArgs e = new OperationFailedEventArgs(ex);
        if (OperationFailed != null)
          OperationFailed(this, e);
        if (!e.Handled)
          throw;
      }
    }

    private void SetText(string text)
    {
      settingText = true;
      try
      {
        pathBox.Text = text;
      }
      finally
      {
        settingText = false;
      }
    }

    private void ShowInitial()
    {
      SetText(!pathBox.Focused && title.Length > 0 ? title : initialPath);
      showingInitial = true;
    }

    private void PathBoxDropDown(object sender, EventArgs e)
    {
      FillHistory();
    }

    /// <summary>
    /// The drop-down lists the side's history; filled when the box gets the focus too, since the
    /// list is sized before the drop-down opens.
    /// </summary>
    private void FillHistory()
    {
      string text = pathBox.Text;
      bool initial = showingInitial;
      pathBox.Items.Clear();
      foreach (string path in GetHistory())
        pathBox.Items.Add(path);
      SetText(text);
      showingInitial = initial;
    }

    private void PathBoxSelectionChangeCommitted(object sender, EventArgs e)
    {
      string path = pathBox.SelectedItem as string;
      if (!string.IsNullOrEmpty(path))
        BeginInvoke(new MethodInvoker(delegate { ChoosePath(path); }));
    }

    private void PathBoxKeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Enter && !pathBox.DroppedDown)
      {
        e.Handled = e.SuppressKeyPress = true;
        ChoosePath(CurrentPath);
      }
      else if (e.KeyCode == Keys.Escape && !pathBox.DroppedDown)
      {
        e.Handled = e.SuppressKeyPress = true;
        SetText(initialPath);
        showingInitial = true;
        pathBox.SelectAll();
      }
    }

    private void PathBoxEnter(object sender, EventArgs e)
    {
      FillHistory();
      if (showingInitial && title.Length > 0)
      {
        SetText(initialPath);
        pathBox.SelectAll();
      }
      if (Activated != null)
        Activated(this, EventArgs.Empty);
    }

    private void PathBoxLeave(object sender, EventArgs e)
    {
      if (showingInitial)
        ShowInitial();
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
      if ((keyData & Keys.KeyCode) == Keys.Tab && (keyData & (Keys.Control | Keys.Alt)) == 0 && TabPressed != null)
      {
        TabPressed(this, new TabEventArgs((keyData & Keys.Shift) == 0));
        return true;
      }
      return base.ProcessDialogKey(keyData);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        toolTip.Dispose();
      base.Dispose(disposing);
    }
  }

  /// <summary>The recent paths of one side, newest first.</summary>
  public class PathHistory : IEnumerable<string>
  {
    public const int MaxCount = 20;

    private readonly List<string> paths = new List<string>();

    public int Count
    {
      get { return paths.Count; }
    }

    public string this[int index]
    {
      get { return paths[index]; }
    }

    /// <summary>Moves the path to the top (adding it when new) and saves the store.</summary>
    public void AddHistory(string path)
    {
      if (string.IsNullOrEmpty(path))
        return;
      Load(path);
      PathHistoryStore.Save();
    }

    internal void Load(string path)
    {
      paths.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
      paths.Insert(0, path);
      if (paths.Count > MaxCount)
        paths.RemoveRange(MaxCount, paths.Count - MaxCount);
    }

    internal void AppendLoaded(string path)
    {
      if (paths.Count < MaxCount && !paths.Contains(path))
        paths.Add(path);
    }

    public IEnumerator<string> GetEnumerator()
    {
      return paths.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// The file and folder histories of the comparison sides, kept in a file (one "kind index TAB
  /// path" line each) in the folder given to InitalizeStore; before that, only in memory.
  /// </summary>
  public static class PathHistoryStore
  {
    public const string FileName = "PathHistory.txt";

    private static readonly Dictionary<string, PathHistory> lists = new Dictionary<string, PathHistory>();
    private static string storeFile;

    public static void InitalizeStore(string folder)
    {
      lock (lists)
      {
        lists.Clear();
        storeFile = Path.Combine(folder, FileName);
        if (!File.Exists(storeFile))
          return;
        foreach (string line in File.ReadAllLines(storeFile))
        {
          int tab = line.IndexOf('\t');
          if (tab > 0 && tab < line.Length - 1)
            Get(line.Substring(0, tab)).AppendLoaded(line.Substring(tab + 1));
        }
      }
    }

    public static PathHistory GetFiles(int index)
    {
      lock (lists)
        return Get("File" + index);
    }

    public static PathHistory GetFolders(int index)
    {
      lock (lists)
        return Get("Folder" + index);
    }

    private static PathHistory Get(string key)
    {
      PathHistory history;
      if (!lists.TryGetValue(key, out history))
      {
        history = new PathHistory();
        lists.Add(key, history);
      }
      return history;
    }

    internal static void Save()
    {
      lock (lists)
      {
        if (storeFile == null)
          return;
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, PathHistory> list in lists)
          foreach (string path in list.Value)
            lines.Add(list.Key + "\t" + path);
        Directory.CreateDirectory(Path.GetDirectoryName(storeFile));
        File.WriteAllLines(storeFile, lines.ToArray());
      }
    }
  }
}
