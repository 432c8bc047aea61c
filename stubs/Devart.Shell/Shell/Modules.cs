// Stand-in for the shell framework's host and module contracts (Devart.Shell), written from their
// callers: the modules a program holds (found by the shell, set up, attached), the services they
// serve by GUID, the shell itself and its main window.
using System;
using Devart.Shell.Studio;

namespace Devart.Shell
{
  /// <summary>
  /// A class of the program that the shell creates and attaches. It carries a [Guid], by which
  /// IModuleManager.LoadModule finds it.
  /// </summary>
  public interface IModule
  {
    /// <summary>Adds the module's commands, bars and UI contexts; called before any Attach.</summary>
    void SetupUI();

    /// <summary>Called once the main window and every module's UI exist.</summary>
    void Attach();

    void Detach();

    /// <summary>The control of the module's tool window of that GUID, or null.</summary>
    IToolWindowControl CreateToolWindowControl(Guid toolWindow);

    /// <summary>The module's service of that GUID (a service type's GUID), or null.</summary>
    object GetService(Guid serviceId);
  }

  public interface IModuleManager
  {
    /// <summary>The attached module whose class has that GUID, or null.</summary>
    IModule LoadModule(Guid moduleId);
  }

  public enum IdeType
  {
    Standalone,
    VisualStudio
  }

  public delegate void ModulesUnloadingEventHandler();

  public interface IShell
  {
    IdeType IdeType { get; }

    IProductInfo ProductInfo { get; }

    StudioInitParameters InitParameters { get; }

    CommandLine CommandLine { get; }

    /// <summary>Raised once the main window has closed, before the modules are detached.</summary>
    event ModulesUnloadingEventHandler ModulesUnloading;
  }

  public interface IMainForm
  {
    /// <summary>Raised when the system session ends and asks the window to close.</summary>
    event EventHandler EndSessionQueried;
  }
}
