/*
 * Static helpers for the main window and product identity. ShowStudio brings the main window to
 * the front unless ActivateAppFromCmdLine is off and activation is not forced. CloseComparisons
 * uses the stored closing behaviour, and possibly a prompt, to decide whether closing should
 * really close the window or instead close the documents and minimize it. It may also save the
 * user's answer into the options.
 */
using System;
using System.Windows.Forms;
using Devart.Common;
using Devart.IoC;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.CodeCompare
{
  public static class CodeCompareUtils
  {
    public static void ShowStudio()
    {
      ShowStudio(false);
    }


    // Разворачивает и выводит на первый план окно приложения.
    // если forceActivation равно false, то метод ничего не делает, если
    // установлена опция "не выводить окна поверх всех окон"

    public static void ShowStudio(bool forceActivation)
    {
      if (forceActivation || GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().ActivateAppFromCmdLine)
      {
        try
        {
          Devart.Common.NativeMethods.WINDOWINFO windowInfo = new NativeMethods.WINDOWINFO();
          IntPtr handle = AppCloseListener.MainWindowHandle;

          if (handle != IntPtr.Zero)
          {
            UnsafeNativeMethods.GetWindowInfo(handle, ref windowInfo);

            // If style flag 536870912 (0x20000000) is set, the window is restored; otherwise it is
            // only shown. In both cases it is then brought to the foreground. Any exception is
            // caught and ignored.
            if ((windowInfo.dwStyle & 536870912) != 0)
            {
              UnsafeNativeMethods.ShowWindow(handle, (int)ShowStateEnum.Restore);
            }
            else
              UnsafeNativeMethods.ShowWindow(handle, (int)ShowStateEnum.Show);

            UnsafeNativeMethods.SetForegroundWindow(handle);
          }
        }
        catch (Exception)
        {
        }
      }
    }

    public delegate bool CloseInvoker();

    // Закрывает документы(а вместе с ними и приложение),
    // учитывая настройки пользователя
    // Возвращает true, если окно основного приложения можно закрывать, false - иначе
    public static bool CloseComparisons(IocServiceProvider ServiceProvider, string message, bool isVS, CloseInvoker closeDocumentsInvoker)
    {
      // BeginUpdate pairs with the EndUpdate in the finally block, so EndUpdate runs even when the
      // prompt or the close invoker throws.
      bool cancelClosing = false;
      CodeCompareOptions options = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
      options.BeginUpdate();

      try
      {
        ClosingBehavior closingBehavior = options.GetClosingBehavior(isVS);

        // Holding Ctrl alone, or a Close setting, skips all of this. cancelClosing then stays
        // false, so the method returns true and the window closes.
        if (closingBehavior != ClosingBehavior.Close && System.Windows.Forms.Control.ModifierKeys != Keys.Control)
        {
          bool hideInsteadOfClose = true;
          bool documentsClosed = true;

          if (closingBehavior == ClosingBehavior.Hide)
          {
            documentsClosed = closeDocumentsInvoker();
          }
          else
          {
            // The remember checkbox starts checked only for PromptAndRemember, and the dialog can
            // change it through ref.
            bool rememberDialogResult = closingBehavior == ClosingBehavior.PromptAndRemember;

            string resultKey = isVS ? OptionsAccessor.CloseApplication2 : OptionsAccessor.OptionsKey;

            DialogResult dr = CustomMessageBox.Show(message, SR.Messages_CloseCaption, CustomMessageBoxButtons.YesNoCancel,
              MessageBoxIcon.Question, null, ChmHelpProvider.PreventAppClosingDialog, resultKey, SR.CM_remember, null, CustomMessageBoxButtons.Yes,
              ref rememberDialogResult);

            // Yes closes the documents and then minimizes the window. No lets the window close.
            // Cancel aborts without hiding. For example, No with the box checked stores Close, so
            // the next call closes at once.
            if (dr == DialogResult.Cancel)
            {
              cancelClosing = true;

              hideInsteadOfClose = false;
            }
            else
            {
              if (dr == DialogResult.Yes)
              {
                documentsClosed = closeDocumentsInvoker();

                hideInsteadOfClose = true;

                if (rememberDialogResult)
                {
                  options.SetClosingBehavior(isVS, ClosingBehavior.Hide);
                }
              }
              else
              {
                if (rememberDialogResult)
                {
                  options.SetClosingBehavior(isVS, ClosingBehavior.Close);
                }

                hideInsteadOfClose = false;
              }

              // After Yes or No with the box unchecked, PromptAndDontRemember is stored, so the
              // prompt appears again next time with the box unchecked.
              if (!rememberDialogResult)
              {
                options.SetClosingBehavior(isVS, ClosingBehavior.PromptAndDontRemember);
              }
            }
          }

          // Hiding always cancels the close, but the window is minimized only when the invoker
          // reports that the documents were closed.
          if (hideInsteadOfClose)
          {
            cancelClosing = true;

            if (documentsClosed)
            {
              IntPtr hWnd = AppCloseListener.MainWindowHandle;
              UnsafeNativeMethods.ShowWindow(hWnd, (int)ShowStateEnum.ShowMinimized);
            }
          }
        }
      }
      finally
      {
        options.EndUpdate();
      }

      return !cancelClosing;
    }

    public static IProductInfo CreateProductInfo()
    {
      return new AppEnvironment();
    }

    public static Type GetProductInfoType()
    {
      return typeof(AppEnvironment);
    }

    public static Type GetTrialCheckerType()
    {
      return typeof(LicenseTrialChecker);
    }

    /// <summary>
    /// Returns an empty string for any product info that is not an AppEnvironment.
    /// </summary>
    public static string GetFullVersionStr(Devart.Shell.IProductInfo productInfo)
    {
      AppEnvironment pi = productInfo as AppEnvironment;
      if (pi == null)
        return String.Empty;
      else
        return pi.GetVersionText();
    }
  }
}
