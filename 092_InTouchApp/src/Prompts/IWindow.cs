/*
 * Abstracts a modal window: title, data context, dialog result, showing, closing and an activation
 * event.
 */
using System;

namespace InTouch.App.Prompts;

public interface IWindow
{
    event EventHandler OnActivatedAsync;

    string DisplayName { get; set; }

    void Close();

    bool? ShowDialog();
    bool? DialogResult { get; set; }

    object DataContext { get; set; }
}
