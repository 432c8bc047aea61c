// Stand-in for the shell framework's application host (Devart.Shell.Studio), written from its
// callers: a program subclasses StudioShell, sets StudioInitParameters and calls Start(), which
// makes the main window, finds the program's modules (IModule classes with a [Guid] in the entry
// assembly and in the assemblies beside it that use the shell), sets up their UI, attaches them
// and runs the window; then OnFirstIdle once, and IdeClosing / ExitInvoking on the way out.
using System;
using Devart.Shell.Interfaces;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Devart.Shell.CommonRes;
using Devart.Shell.Utils.Misc;

namespace Devart.Shell.Studio
{
  public delegate void IdeClosingEventHandler(ref bool cancel);

  public class StudioShell : IShell, IModuleManager, IDisposable
  {
    private readonly StudioInitParameters initParameters;
    private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
    private readonly List<IModule> modules = new List<IModule>();
    private readonly Dictionary<Guid, IModule> modulesById = new Dictionary<Guid, IModule>();
    private CommandLine commandLine;
    private StudioMainForm mainForm;
    private Timer updateTimer;
    private bool started;
    private bool unloaded;
    private bool disposed;

    internal ShellLayout Layout;
    internal CommandService CommandService;
    internal CommandBarService CommandBarService;
    internal UIContextsService UIContextsService;
    internal DocumentService DocumentService;
    internal WindowService WindowService;
    internal OptionService OptionService;
    internal MessageBoxService MessageBoxService;
    internal HelpService HelpService;
    internal ImageService ImageService;
    internal StatusBarService StatusBarService;
    internal VisualStyleService VisualStyleService;
    internal ShortcutManager ShortcutManager;
    internal ShellCommands ShellCommands;

    /// <summary>Raised before the main window closes; a handler may cancel the closing.</summary>
    public event IdeClosingEventHandler IdeClosing;

    /// <summary>Raised when File > Exit is chosen, before the main window is asked to close.</summary>
    public event EventHandler ExitInvoking;

    public event ModulesUnloadingEventHandler ModulesUnloading;

    public StudioShell(StudioInitParameters initParameters)
    {
      if (initParameters == null)
        throw new ArgumentNullException("initParameters");
      this.initParameters = initParameters;
    }

    public StudioInitParameters InitParameters
    {
      get { return initParameters; }
    }

    public IProductInfo ProductInfo
    {
      get { return initParameters.ProductInfo; }
    }

    public IdeType IdeType
    {
      get { return IdeType.Standalone; }
    }

    public CommandLine CommandLine
    {
      get { return commandLine; }
    }

    internal StudioMainForm MainForm
    {
      get { return mainForm; }
    }

    internal IList<IModule> Modules
    {
      get { return modules.AsReadOnly(); }
    }

    /// <summary>
    /// The product's key under HKEY_CURRENT_USER: Software\Devart\ and the product's settings folder
    /// name (its name without spaces when it names none).
    /// </summary>
    internal string RegistryRoot
    {
      get
      {
        ProductInfoBase product = ProductInfo as ProductInfoBase;
        string folder = product != null ? product.ConfigFolder : null;
        if (string.IsNullOrEmpty(folder))
          folder = (initParameters.ApplicationName ?? "Application").Replace(" ", string.Empty);
        return @"Software\Devart\" + folder;
      }
    }

    internal string HelpKeyword
    {
      get { return DefaultHelpKeyword; }
    }

    #region Overridables

    /// <summary>The help topic of F1 when no window names one.</summary>
    protected virtual string DefaultHelpKeyword
    {
      get { return null; }
    }

    /// <summary>The command line the shell reads: switches with '/', values after ':'.</summary>
    protected virtual CommandLine CreateCommandLine()
    {
      return new CommandLine('/', ':');
    }

    /// <summary>
    /// Runs once, when the main window first has nothing to do: opens the files the command line
    /// names.
    /// </summary>
    protected virtual void OnFirstIdle()
    {
      if (!initParameters.Features.AllowNewFileAndOpenCommands || commandLine == null)
        return;
      foreach (string argument in commandLine.Arguments)
        if (File.Exists(argument))
          OpenFile(argument);
    }

    /// <summary>Help > Check for Updates is enabled when the product names an update page.</summary>
    protected virtual void CheckUpdates_Update(ICommand command, ref CommandStatus status, object sender)
    {
      command.Visible = true;
      command.Enabled = UpdatePage != null;
    }

    /// <summary>Opens the product's update page in the browser.</summary>
    protected virtual void CheckUpdates_Invoke(ICommand command, ref CommandStatus status, object sender)
    {
      UpdateHelper.Check(delegate
      {
        string page = UpdatePage;
        if (page == null)
          MessageBoxService.ShowMessage(WindowService.DialogOwner, ShellRes.NoUpdateSource);
        else
          Process.Start(page);
      });
      status = CommandStatus.Executed;
    }

    private string UpdatePage
    {
      get
      {
        foreach (ProductInfoString id in new ProductInfoString[] { ProductInfoString.UpgradeLink, ProductInfoString.ProductPage })
        {
          string page = ProductInfo.GetString(id);
          Uri uri;
          if (!string.IsNullOrEmpty(page) && Uri.TryCreate(page, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            return page;
        }
        return null;
      }
    }

    internal void InvokeCheckUpdates(ICommand command, ref CommandStatus status, object argument)
    {
      CheckUpdates_Invoke(command, ref status, argument);
    }

    internal void UpdateCheckUpdates(ICommand command, ref CommandStatus status, object argument)
    {
      CheckUpdates_Update(command, ref status, argument);
    }

    /// <summary>
    /// The option group of that name: from the modules that provide options, else the shell's own
    /// general and text editor groups; null for any other name.
    /// </summary>
    public virtual IOptionGroup CreateOptionGroup(string name)
    {
      foreach (IModule module in modules)
      {
        IOptionProvider provider = module as IOptionProvider;
        if (provider == null)
          continue;
        IOptionGroup group = provider.CreateOptionGroup(name);
        if (group != null)
          return group;
      }
      if (name == StudioShellOptionGroup.GroupID)
        return new StudioShellOptionGroup();
      if (name == StudioEditorOptionGroup.GroupID)
        return new StudioEditorOptionGroup(initParameters);
      return null;
    }

    #endregion

    #region Start

    /// <summary>Runs the application; returns when the main window has closed.</summary>
    public void Start()
    {
      if (started)
        throw new InvalidOperationException("The shell has already been started.");
      started = true;
      try
      {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
      }
      catch (InvalidOperationException)
      {
        // Windows were made before the shell started; they keep the rendering they have.
      }
      ServiceManager.SetShell(this);
      Application.ThreadException += Application_ThreadException;
      commandLine = CreateCommandLine();
      try
      {
        Layout = ShellLayout.Load(initParameters.DefaultLayoutResourceAssembly, initParameters.DefaultLayoutResourceName);
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
        Layout = new ShellLayout();
      }

      CommandService = new CommandService(this);
      CommandBarService = new CommandBarService(this);
      UIContextsService = new UIContextsService();
      OptionService = new OptionService(this);
      MessageBoxService = new MessageBoxService(this);
      HelpService = new HelpService(this);
      ImageService = new ImageService();
      ShortcutManager = new ShortcutManager(this);
      services[typeof(IShell)] = this;
      services[typeof(IModuleManager)] = this;
      services[typeof(ICommandService)] = CommandService;
      services[typeof(ICommandBarService)] = CommandBarService;
      services[typeof(IUIContextsService)] = UIContextsService;
      services[typeof(IOptionService)] = OptionService;
      services[typeof(IMessageBoxService)] = MessageBoxService;
      services[typeof(IHelpService)] = HelpService;
      services[typeof(IImageService)] = ImageService;
      services[typeof(IShortcutManager)] = ShortcutManager;
      services[typeof(ITextEditorService)] = new Devart.Shell.Services.TextEditorService();
      foreach (KeyValuePair<int, System.Drawing.Image> image in Layout.Images)
        ImageService.RegisterImage(image.Key, image.Value);

      mainForm = new StudioMainForm(this);
      StatusBarService = new StatusBarService(mainForm);
      WindowService = new WindowService(this, mainForm);
      DocumentService = new DocumentService(this);
      VisualStyleService = new VisualStyleService(this);
      services[typeof(IMainForm)] = mainForm;
      services[typeof(IStatusBarService)] = StatusBarService;
      services[typeof(IWindowService)] = WindowService;
      services[typeof(IDocumentService)] = DocumentService;
      services[typeof(IVisualStyleService)] = VisualStyleService;
      foreach (KeyValuePair<Guid, string> caption in Layout.ToolWindowCaptions)
        WindowService.SetToolWindowCaption(caption.Key, caption.Value);
      VisualStyleService.Load();
      OptionService.OptionsChanged += delegate(string name)
      {
        if (name == StudioShellOptionGroup.GroupID)
          VisualStyleService.Load();
      };

      ShellCommands = new ShellCommands(this);
      ShellCommands.Register();
      foreach (ShellLayout.ShortcutInfo shortcut in Layout.Shortcuts)
        ShortcutManager.Scheme.GetOrAdd(shortcut.Context).Bind(shortcut.Command, shortcut.Group, shortcut.Keys, shortcut.Keys2);

      CreateModules();
      foreach (IModule module in modules)
      {
        try
        {
          module.SetupUI();
        }
        catch (Exception e)
        {
          ServiceManager.HandleException(module, e);
        }
      }
      CommandBarService.Build(mainForm);
      UIContextsService.ActiveContextsChanged += delegate { CommandBarService.UpdateBars(); };
      mainForm.Show();
      foreach (IModule module in modules)
      {
        try
        {
          module.Attach();
        }
        catch (Exception e)
        {
          ServiceManager.HandleException(module, e);
        }
      }
      CommandBarService.UpdateBars();

      updateTimer = new Timer { Interval = 300 };
      updateTimer.Tick += delegate
      {
        if (mainForm.Visible && mainForm.WindowState != FormWindowState.Minimized)
          CommandBarService.UpdateToolbarItems();
      };
      updateTimer.Start();
      Application.Idle += Application_FirstIdle;
      Application.Run(mainForm);
      // The main thread's message loop has ended: work is no longer handed to it.
      Devart.Shell.Compare.SafeInvoker.ReleaseMainThread();
    }

    private void Application_FirstIdle(object sender, EventArgs e)
    {
      Application.Idle -= Application_FirstIdle;
      try
      {
        OnFirstIdle();
      }
      catch (Exception x)
      {
        ServiceManager.HandleException(this, x);
      }
    }

    private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
    {
      ServiceManager.HandleException(sender, e.Exception);
    }

    /// <summary>Creates the program's module classes (ModuleFinder), each once.</summary>
    private void CreateModules()
    {
      foreach (Type type in ModuleFinder.FindModuleTypes(Assembly.GetEntryAssembly(), AppDomain.CurrentDomain.BaseDirectory))
      {
        if (modulesById.ContainsKey(type.GUID))
          continue;
        try
        {
          IModule module = (IModule)Activator.CreateInstance(type, true);
          modules.Add(module);
          modulesById.Add(type.GUID, module);
        }
        catch (Exception e)
        {
          ServiceManager.HandleException(this, e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
        }
      }
    }

    #endregion

    #region Services and modules

    /// <summary>The attached module with that GUID, or null.</summary>
    public IModule LoadModule(Guid moduleId)
    {
      IModule module;
      modulesById.TryGetValue(moduleId, out module);
      return module;
    }

    internal object GetService(Type serviceType)
    {
      if (serviceType == null)
        return null;
      object service;
      if (services.TryGetValue(serviceType, out service))
        return service;
      Guid id = serviceType.GUID;
      if (id == Guid.Empty)
        return null;
      foreach (IModule module in modules)
      {
        service = module.GetService(id);
        if (service != null)
          return service;
      }
      return null;
    }

    #endregion

    #region Running

    internal void OpenFile(string fileName)
    {
      try
      {
        IDocument document = DocumentService.CreateDocument(fileName, null, Guid.Empty, false, null, null, null, false);
        WindowService.CreateDocumentWindow(document);
      }
      catch (Exception e)
      {
        ServiceManager.HandleException(this, e);
      }
    }

    internal void OnFilesDropped(List<string> files)
    {
      if (initParameters.Features.AppDropFilesHandler != null)
      {
        try
        {
          initParameters.Features.AppDropFilesHandler(files);
        }
        catch (Exception e)
        {
          ServiceManager.HandleException(this, e);
        }
        return;
      }
      foreach (string file in files)
        if (File.Exists(file))
          OpenFile(file);
    }

    internal void ShowAbout()
    {
      if (initParameters.Features.AppAboutFormHandler != null)
        initParameters.Features.AppAboutFormHandler(ProductInfo);
      else
        MessageBoxService.ShowMessage(WindowService.DialogOwner,
          string.Format(ShellRes.AboutText, ProductInfo.GetString(ProductInfoString.ProductName) ?? initParameters.ApplicationName, ProductInfo.Version));
    }

    /// <summary>File > Exit: ExitInvoking, then the main window is asked to close.</summary>
    internal void Exit()
    {
      if (ExitInvoking != null)
        ExitInvoking(this, EventArgs.Empty);
      mainForm.Close();
    }

    /// <summary>IdeClosing, then every document is closed (asking to save); false keeps the window.</summary>
    internal bool CanClose()
    {
      bool cancel = false;
      if (IdeClosing != null)
        IdeClosing(ref cancel);
      if (cancel)
        return false;
      return DocumentService.CloseDocuments(null, SaveOptions.NotDefined);
    }

    /// <summary>After the main window closed: ModulesUnloading, then each module is detached.</summary>
    internal void Unload()
    {
      if (unloaded)
        return;
      unloaded = true;
      if (updateTimer != null)
        updateTimer.Stop();
      if (ModulesUnloading != null)
        ModulesUnloading();
      for (int i = modules.Count - 1; i >= 0; i--)
      {
        try
        {
          modules[i].Detach();
        }
        catch (Exception e)
        {
          ServiceManager.TraceException(e);
        }
      }
    }

    #endregion

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposed)
        return;
      disposed = true;
      if (!disposing)
        return;
      Unload();
      Application.ThreadException -= Application_ThreadException;
      Application.Idle -= Application_FirstIdle;
      if (updateTimer != null)
        updateTimer.Dispose();
      if (VisualStyleService != null)
        VisualStyleService.Dispose();
      // A hidden tool window is off the form, so it is disposed here rather than with it.
      if (WindowService != null)
        foreach (ToolWindow window in WindowService.ToolWindows)
          window.Page.Dispose();
      if (mainForm != null && !mainForm.IsDisposed)
        mainForm.Dispose();
      if (ServiceManager.Shell == this)
        ServiceManager.SetShell(null);
    }
  }
}
