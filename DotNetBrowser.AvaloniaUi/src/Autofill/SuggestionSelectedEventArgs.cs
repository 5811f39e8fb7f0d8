/*
 * Holds the autofill suggestion the user picked; it is set once at construction and cannot change
 * afterwards.
 */
using DotNetBrowser.Autofill;

namespace DotNetBrowser.AvaloniaUi.Autofill;

internal class SuggestionSelectedEventArgs
{
    public Suggestion SelectedSuggestion { get; }

    public SuggestionSelectedEventArgs(Suggestion suggestion)
    {
        SelectedSuggestion = suggestion;
    }
}
