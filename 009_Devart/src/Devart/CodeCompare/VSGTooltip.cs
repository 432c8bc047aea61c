using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Devart.Shell;

namespace Devart.CodeCompare
{
  /// <summary>
  /// The promotion tooltip at the bottom of a comparison pane: the product's page, a link that
  /// turns the tooltips off and a close button.
  /// </summary>
  public class VSGTooltip : UserControl
  {
    public event EventHandler Closed;
    public event EventHandler LinkClicked;

    public VSGTooltip()
    {
      Width = 400;
      Height = 28;
      var text = new TextBlock { Margin = new Thickness(6, 4, 6, 4), VerticalAlignment = VerticalAlignment.Center };
      text.Inlines.Add(new Run(GlobalServices.ProductInfo.GetString(ProductInfoString.ProductPageTitle) + "  "));
      var link = new Hyperlink(new Run("Don't show again"));
      link.Click += delegate { Raise(LinkClicked); };
      text.Inlines.Add(link);
      var close = new Button { Content = "x", Width = 20, Margin = new Thickness(4) };
      close.Click += delegate { Raise(Closed); };
      var panel = new DockPanel();
      DockPanel.SetDock(close, Dock.Right);
      panel.Children.Add(close);
      panel.Children.Add(text);
      Content = panel;
    }

    private void Raise(EventHandler handler)
    {
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
