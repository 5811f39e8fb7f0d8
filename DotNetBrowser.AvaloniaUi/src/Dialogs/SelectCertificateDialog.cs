/*
 * Shows the offered certificates in the shared dialog window and keeps the view model's
 * SelectedCertificate in step with the list. When a SelectCertificateDialogViewModel becomes the
 * data context, the message and the list are laid out and the current selection is copied over.
 * After that, each selection change updates the model.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using DotNetBrowser.AvaloniaUi.Dialogs.ViewModels;
using DotNetBrowser.Net.Certificates;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

/// <summary>
/// Lists the offered certificates under the message, with the first one selected.
/// </summary>
internal class SelectCertificateDialog : DialogWindow
{
    private readonly ListBox certificateList;

    public SelectCertificateDialog(List<Certificate> certificates)
    {
        certificateList = new ListBox { ItemsSource = certificates, SelectedIndex = 0 };
        certificateList.SelectionChanged += (_, _) =>
        {
            if (DataContext is SelectCertificateDialogViewModel model)
            {
                model.SelectedCertificate = certificateList.SelectedItem as Certificate;
            }
        };
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is SelectCertificateDialogViewModel model)
        {
            Fill(model.DialogTitle, null, null, model.Message);
            Body.Children.Add(certificateList);
            // The handler was attached after SelectedIndex = 0 was set, so the first selection
            // reaches the model only through this line.
            model.SelectedCertificate = certificateList.SelectedItem as Certificate;
        }
    }
}
