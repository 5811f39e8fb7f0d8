/*
 * Answers every color selection request with SelectColorResponse.ShowDialog, so this handler
 * builds no dialog of its own.
 */
using DotNetBrowser.Browser.Dialogs.Handlers;
using DotNetBrowser.Handlers;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

internal class DefaultSelectColorHandler
    : IHandler<SelectColorParameters, SelectColorResponse>
{
    public SelectColorResponse Handle(SelectColorParameters parameters)
    {
        return SelectColorResponse.ShowDialog();
    }
}
