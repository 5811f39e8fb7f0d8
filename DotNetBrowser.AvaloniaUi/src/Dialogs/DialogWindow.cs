using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace DotNetBrowser.AvaloniaUi.Dialogs;

/// <summary>
/// A modal window with text lines above OK and Cancel buttons. ShowDialog&lt;bool&gt; gives true for
/// OK, and false for Cancel or for closing the window.
/// </summary>
internal class DialogWindow : Window
{
    protected readonly StackPanel Body = new() { Spacing = 8 };
    private readonly Button okButton = new() { Content = "OK", IsDefault = true };
    private readonly Button cancelButton = new() { Content = "Cancel", IsCancel = true };

    public DialogWindow()
    {
        SizeToContent = SizeToContent.WidthAndHeight;
        CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        okButton.Click += (_, _) => Close(true);
        cancelButton.Click += (_, _) => Close(false);
        Content = new StackPanel
        {
            Margin = new Thickness(16),
            Spacing = 16,
            Children =
            {
                Body,
                new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Spacing = 8,
                    Children = { okButton, cancelButton }
                }
            }
        };
    }

    /// <summary>
    /// Null button texts keep OK and Cancel; empty lines are left out.
    /// </summary>
    protected void Fill(string? title, string? okText, string? cancelText, params string?[] lines)
    {
        Title = title;
        okButton.Content = okText ?? "OK";
        cancelButton.Content = cancelText ?? "Cancel";
        Body.Children.Clear();
        foreach (var line in lines)
        {
            if (!string.IsNullOrEmpty(line))
            {
                Body.Children.Add(new TextBlock { Text = line, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 });
            }
        }
    }
}
