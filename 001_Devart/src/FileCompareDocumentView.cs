/*
 * Hosts a FileCompareControl inside the document view base and exposes its structure navigator. On
 * construction it takes the comparison arguments stored under the owning document's moniker and
 * builds the control. It then registers itself and an options synchronizer in the shared container
 * and swaps the generic browse action for the studio one. Name changes of the control are pushed
 * to the document, and structure-navigator listeners are notified on creation and on disposal.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.CodeCompare;
using System.Windows.Forms;
using Devart.IoC;
using Devart.FileCompare;

internal sealed class FileCompareDocumentView : DocumentViewControlBase, IStructureNavigateProvider
{
    private FileCompareControl fileCompareControl;
    private EventHandler structureNavigatorCreated;
    private EventHandler structureNavigatorClosed;

    public FileCompareDocumentView(IocServiceProvider services)
        : base(services)
    {
        // The IDocument is already registered here because CompareDocument registers itself before
        // it calls CreateViewControl.
        string name = GetServiceProvider().Resolve<IDocument>().Moniker;
        ComparedArgs args = ComparedArgsMap.Instance[name];
        // The entry is removed right after it is read, so each stored argument set is taken by one
        // view only.
        ComparedArgsMap.Instance.Remove(name);

        fileCompareControl = new FileCompareControl(services, args, new Devart.Shell.Compare.BrowseControl.Parameters(true));
        fileCompareControl.Dock = DockStyle.Fill;
        fileCompareControl.DocumentNameChanged += FileCompareControl_DocumentNameChanged;
        Controls.Add(fileCompareControl);

        InitCompareControl();

        if (structureNavigatorCreated != null)
            structureNavigatorCreated(this, EventArgs.Empty);
    }

    internal override string DocumentName
    {
        get { return fileCompareControl == null ? string.Empty : fileCompareControl.DocumentName; }
    }

    internal override bool Modified
    {
        get { return fileCompareControl.IsModified; }
    }

    protected override void Dispose(bool disposing)
    {
        // The closed notification is raised before the disposing check, so it fires on both the
        // Dispose and the finalizer path.
        if (structureNavigatorClosed != null)
            structureNavigatorClosed(this, EventArgs.Empty);

        if (disposing)
        {
            fileCompareControl.DocumentNameChanged -= FileCompareControl_DocumentNameChanged;
            fileCompareControl.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitCompareControl()
    {
        GetServiceProvider().AddService(typeof(IStructureNavigateProvider), this);
        GetServiceProvider().AddService(typeof(Devart.CodeCompare.Studio.StudioFileCompareOptionsSynchronizer), new Devart.CodeCompare.Studio.StudioFileCompareOptionsSynchronizer(fileCompareControl));

        // The studio browse action replaces the one registered under the BrowseAction key only
        // when it is not already present, so the swap happens once.
        if (!fileCompareControl.ActionService.HasAction<Devart.CodeCompare.Studio.StudioBrowseAction>())
        {
            fileCompareControl.ActionService.UnregisterAction(typeof(Devart.FileCompare.BrowseAction));
            fileCompareControl.ActionService.RegisterAction(typeof(Devart.FileCompare.BrowseAction), typeof(Devart.CodeCompare.Studio.StudioBrowseAction));
        }
    }

    #region Event Handlers

    private void FileCompareControl_DocumentNameChanged(object sender, EventArgs e)
    {
        // Keeps the shell document's name in step with the control, which also supplied the
        // initial name in CompareDocument's constructor.
        IDocument document = GetServiceProvider().Resolve<IDocument>();
        document.Name = DocumentName;
    }

    #endregion

    #region IStructureNavigateProvider Members

    public IStructureNavigator GetStructureNavigator()
    {
        return fileCompareControl == null ? null : fileCompareControl.StructureNavigator;
    }

    public event EventHandler StructureNavigatorCreated
    {
        add { structureNavigatorCreated += value; }
        remove { structureNavigatorCreated -= value; }
    }

    public event EventHandler StructureNavigatorClosed
    {
        add { structureNavigatorClosed += value; }
        remove { structureNavigatorClosed -= value; }
    }
    #endregion
}
