/*
 * Serves as the base for view controls hosted by a compare document, holding the IoC container the
 * document shares with it. The IDocumentViewControl members are mostly inert: nothing is
 * serialized, the Changed event keeps no subscribers, and the interface's Modified is always
 * false. The real state goes through the internal abstract DocumentName and Modified. Every
 * ICommandTarget call is forwarded to the IDocument resolved from the container, giving
 * NotSupported or an empty context when that document is not a command target.
 */
using System;
using Devart.Shell;
using Devart.CodeCompare;
using Devart.Shell.Compare;
using System.Windows.Forms;
using System.Drawing;
using Devart.IoC;
using System.Xml;
using Devart.CodeCompare.Ipc;

internal abstract class DocumentViewControlBase : FixedUserControl, ICommandTarget, IDocumentViewControl
{
    private IocServiceProvider services;

    public DocumentViewControlBase(IocServiceProvider services)
    {
        this.services = services;
        InitializeComponent();
    }

    protected IocServiceProvider GetServiceProvider()
    {
        return services;
    }
    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.SuspendLayout();
        this.Name = "DocumentOpenerViewControl";
        this.Size = new System.Drawing.Size(700, 514);
        this.ResumeLayout(false);
    }
    #endregion
    internal abstract string DocumentName { get; }
    /// <summary>
    /// CompareDocument.Modified reads this member, not the explicit IDocumentViewControl.Modified
    /// below, which always returns false.
    /// </summary>
    internal abstract bool Modified { get; }

    #region IDocumentViewControl Members

    event EventHandler IDocumentViewControl.Changed
    {
        add { }
        remove { }
    }

    /// <summary>
    /// Resolved from the container on each read, so it follows whatever IDocument is registered
    /// there; assignments are ignored.
    /// </summary>
    IDocument IDocumentViewControl.Document
    {
        get { return services.Resolve<IDocument>(); }
        set { }
    }

    /// <summary>
    /// With no data to serialize reported, LoadFromXml and SaveToXml below do nothing.
    /// </summary>
    bool IDocumentViewControl.HasDataToSerialize
    {
        get { return false; }
    }

    void IDocumentViewControl.LoadFromXml(System.Xml.XmlReader reader)
    {
    }

    bool IDocumentViewControl.Modified
    {
        get
        {
            return false;
        }
        set
        { }
    }

    void IDocumentViewControl.SaveToXml(System.Xml.XmlWriter xmlWriter)
    {
    }

    #endregion

    #region ICommandTarget Members

    /// <summary>
    /// When the resolved document is a CompareDocument, the command enters its routing, which may
    /// offer it to another active document's window first.
    /// </summary>
    CommandStatus ICommandTarget.InvokeCommand(ICommand command, object arguments)
    {
        ICommandTarget commandTarget = ((IDocumentViewControl)this).Document as ICommandTarget;
        return commandTarget == null ? CommandStatus.NotSupported : commandTarget.InvokeCommand(command, arguments);
    }

    void ICommandTarget.RegisterCommandHandlers(
        string commandGroup, string commandList,
        CommandHandler invokeHandler, CommandHandler updateHandler)
    {
        ICommandTarget commandTarget = ((IDocumentViewControl)this).Document as ICommandTarget;
        if (commandTarget == null)
            return;
        commandTarget.RegisterCommandHandlers(commandGroup, commandList, invokeHandler, updateHandler);
    }

    string ICommandTarget.ShortcutContext
    {
        get
        {
            ICommandTarget commandTarget = ((IDocumentViewControl)this).Document as ICommandTarget;
            return commandTarget == null ? string.Empty : commandTarget.ShortcutContext;
        }
    }

    CommandStatus ICommandTarget.UpdateCommand(ICommand command, object arguments)
    {
        ICommandTarget commandTarget = ((IDocumentViewControl)this).Document as ICommandTarget;
        return commandTarget == null ? CommandStatus.NotSupported : commandTarget.UpdateCommand(command, arguments);
    }

    #endregion
}
