/*
 * Base class for the Avalonia dialog handlers, tied to one parent visual. It finds the window that
 * owns that visual, which serves as the owner for modal dialogs, and the storage provider used for
 * file pickers. It builds each dialog with its view model as DataContext and records the owner
 * window at that moment. It also returns focus to the parent or the browser after a dialog closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;
using DotNetBrowser.AvaloniaUi.Extensions;
using DotNetBrowser.Browser;
using DotNetBrowser.Net.Certificates;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

public class DialogHandlerBase
{
    public Visual Parent { get; }

    internal Window? Owner { get; private set; }

    public DialogHandlerBase(Visual parent)
    {
        // A null parent is rejected here, so every member can use Parent without a check.
        Parent = parent ?? throw new ArgumentNullException(nameof(parent));
    }

    /// <summary>
    /// Focus is posted through BeginInvoke so it runs on the UI thread after the dialog closes;
    /// parents that are not input elements are left alone.
    /// </summary>
    protected internal void FocusParent()
    {
        Parent.BeginInvoke(
            () => (Parent as IInputElement)?.Focus()
        );
    }

    protected internal IStorageProvider? GetStorageProvider()
    {
        // This is null when the parent is not attached to a top level.
        return TopLevel.GetTopLevel(Parent)?.StorageProvider;
    }
        
    /// <summary>
    /// Only in off-screen rendering mode, the handler subscribes to FocusLost before calling
    /// Unfocus so it catches the resulting event. The handler then unsubscribes itself and focuses
    /// the browser again unless it has been disposed. In other modes nothing happens.
    /// </summary>
    protected internal void UnfocusFocusBrowser(IBrowser browser)
    {
        if (browser.Engine.Options.RenderingMode == DotNetBrowser.Engine.RenderingMode.OffScreen)
        {
            browser.FocusLost += OnFocusLost;
            browser.Unfocus();

            void OnFocusLost(object? sender, Browser.Events.FocusLostEventArgs e)
            {
                browser.FocusLost -= OnFocusLost;

                if (!((IAutoDisposable)browser).IsDisposed)
                {
                    browser.Focus();
                }
            }
        }
    }

    internal ActionDialog CreateActionDialog(ActionDialogViewModel model)
    {
        var dialog = new ActionDialog
        {
            DataContext = model
        };

        // Each Create method stores the current owner window in Owner.
        Owner = GetOwnerWindow();
        return dialog;
    }

    internal AuthenticationDialog CreateAuthenticationDialog(AuthenticationDialogViewModel model)
    {
        var dialog = new AuthenticationDialog
        {
            DataContext = model
        };

        Owner = GetOwnerWindow();
        return dialog;
    }

    internal CustomizableDialog CreateCustomizableDialog(CustomizableDialogViewModel model)
    {
        var dialog = new CustomizableDialog
        {
            DataContext = model
        };
        Owner = GetOwnerWindow();
        return dialog;
    }

    /// <summary>
    /// Example: for "Images" with ["png", "jpg"], the result is one type with "*.png" and "*.jpg"
    /// plus All. With isAllFilesEnabled false, only the Images type remains. With no extensions,
    /// the result is only All, whatever the flag.
    /// </summary>
    internal IReadOnlyList<FilePickerFileType> CreateFilter(string filterDescription, IEnumerable<string> acceptableExtensions,
        bool isAllFilesEnabled = true
    )
    {
        var extensions = acceptableExtensions.ToArray();
        var fileFilters = new List<FilePickerFileType>();
        if (extensions.Length > 0)
        {
            fileFilters.Add(new FilePickerFileType(filterDescription)
            {
                 Patterns = extensions.Select(e => "*." + e).ToList()
            });
        }

        if (extensions.Length == 0 || isAllFilesEnabled)
        {
            fileFilters.Add(FilePickerFileTypes.All);
        }

        return fileFilters;
    }

    internal SelectCertificateDialog CreateSelectCertificateDialog(SelectCertificateDialogViewModel model,
        List<Certificate> certificates)
    {
        var dialog = new SelectCertificateDialog(certificates)
        {
            DataContext = model
        };
        Owner = GetOwnerWindow();
        return dialog;
    }

    internal UserDataProfileDialog CreateUserDataProfileDialog(UserDataProfileDialogViewModel model)
    {
        var dialog = new UserDataProfileDialog
        {
            DataContext = model
        };
        Owner = GetOwnerWindow();
        return dialog;
    }

    internal Window? GetOwnerWindow()
    {
        // This is null when the parent's top level is not a Window or is missing; ShowDialog
        // callers pass that value as the owner.
        return TopLevel.GetTopLevel(Parent) as Window;
    }
}
