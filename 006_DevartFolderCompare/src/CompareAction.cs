/*
 * Opens the file comparer on the row pair selected in the two trees. GetNodesForCompare turns the
 * left and right selections into a source and a target node, and both Enabled and Execute rely on
 * it. Execute then resolves each node to a file path through its tree before handing both paths to
 * FileComparer.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Devart.IoC;
using Devart.Shell.Compare;

#endregion

namespace Devart.FolderCompare
{
  public class CompareAction : IAction, ICaptionProvider
  {
    private readonly IocServiceProvider serviceProvider;
    private readonly FolderCompareControl compareControl;

    public CompareAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
    {
      this.serviceProvider = serviceProvider;
      this.compareControl = compareControl;
    }

    /// <summary>
    /// One row on each side pairs the left row's SourceNode with the right row's TargetNode. A
    /// single row on one side only supplies both nodes from that row. Any other selection, such as
    /// two left rows, leaves both nodes null.
    /// </summary>
    private void GetNodesForCompare(out CompareNode sourceNode, out CompareNode targetNode)
    {
      sourceNode = null;
      targetNode = null;
      List<CompareItem> sourceRows = compareControl.GetLeftSelectedItems();
      List<CompareItem> targetRows = compareControl.GetRightSelectedItems();
      if (sourceRows.Count == 1 && targetRows.Count == 1)
      {
        sourceNode = sourceRows[0].GetItem().SourceNode;
        targetNode = targetRows[0].GetItem().TargetNode;
      }
      else if (sourceRows.Count == 1 && targetRows.Count == 0)
      {
        sourceNode = sourceRows[0].GetItem().SourceNode;
        targetNode = sourceRows[0].GetItem().TargetNode;
      }
      else if (targetRows.Count == 1 && sourceRows.Count == 0)
      {
        sourceNode = targetRows[0].GetItem().SourceNode;
        targetNode = targetRows[0].GetItem().TargetNode;
      }
    }

    public bool Enabled
    {
      get
      {
        if (!compareControl.HasTreeFocus())
        {
          return false;
        }
        CompareNode sourceNode = null;
        CompareNode targetNode = null;
        GetNodesForCompare(out sourceNode, out targetNode);
        // A null node is not a WaitNode, so a row present on only one side passes this check.
        if (sourceNode is WaitNode || targetNode is WaitNode)
        {
          return false;
        }
        if (sourceNode == null && targetNode == null)
        {
          return false;
        }
        return true;
      }
    }

    public string Description
    {
      get { return "Compare"; }
    }

    public bool Execute(params object[] args)
    {
      CompareNode sourceNode = null;
      CompareNode targetNode = null;
      GetNodesForCompare(out sourceNode, out targetNode);
      bool res = false;
      if (compareControl.FileComparer != null)
      {
        // Each node that is present must pass CanModifyNode for its side (true for source) before
        // the comparer runs; a refusal returns false.
        if (sourceNode != null && !compareControl.GetActions().CanModifyNode(true, sourceNode, false))
        {
          return false;
        }
        if (targetNode != null && !compareControl.GetActions().CanModifyNode(false, targetNode, false))
        {
          return false;
        }
        string sourceFilePath = String.Empty;
        string targetFilePath = String.Empty;
        bool leftTemp = false;
        if (sourceNode != null)
        {
          // An absent node leaves its path empty. The tree reports whether the path it returns is
          // a temporary file, and that flag is passed on to Compare.
          sourceFilePath = compareControl.GetLeftTree().GetFilePath(NodePath.FromNode(sourceNode), out leftTemp);
        }
        bool rightTemp = false;
        if (targetNode != null)
        {
          targetFilePath = compareControl.GetRightTree().GetFilePath(NodePath.FromNode(targetNode), out rightTemp);
        }
        try
        {
          compareControl.FileComparer.Compare(sourceFilePath, targetFilePath, String.Empty, String.Empty, leftTemp, rightTemp);
          res = true;
        }
        catch (Exception exc)
        {
          // Comparer failures, such as CommandLineFileComparer's missing-program
          // ArgumentException, are rethrown wrapped, with the original as the inner exception.
          throw new Exception("FileComparer error!", exc);
        }
      }
      else
      {
        return false;
      }
      return res;
    }
    
    public string Caption
    {
      get { return "Compare"; }
    }
  }
}
