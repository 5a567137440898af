/*
 * Holds prompt data and shows it as a modal dialog: every PromptService overload ends in the timed
 * one, which on the application dispatcher creates a PromptView over the main window, builds a
 * PromptViewModel from prompt, span and token, blocks in ShowDialog, then disposes the view model
 * and returns its Result.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using InTouch.App.Views;
using InTouch.App.ViewModels;

namespace InTouch.App.Prompts {
  public class Prompt {
    public PromptType Type {get; set;}
    public PromptOptionSet Options {
      get;
      set;
    }
    public PromptOption DefaultOption {
      get;
      set;
    }
    public PromptOption[] UserAccessControlOptions {
      get;
      set;
    }
    public string Title {
      get;
      set;
    }
    public string Message {
      get;
      set;
    }
    
    public bool IsModal {
      get;
      set;
    }
    public IWindow Window {
      get;
      set;
    }
    /// <summary>
    /// Shorter constructors chain here; new Prompt("t", "m") gives Information with only Ok, Ok as
    /// default and IsModal false, and new Prompt() does the same with empty title and message.
    /// </summary>
    public Prompt(string title, string message, PromptType type,
      PromptOptionSet options, PromptOption defaultOption, bool isModal) {
      Title = title;
      Message = message;
      Type = type;
      Options = options;
      DefaultOption = defaultOption;
      IsModal = isModal;
    }
    public Prompt(string title, string message, PromptType type,
      PromptOptionSet options, PromptOption defaultOption)
      : this(title, message, type, options, defaultOption, false) { }
    public Prompt(string title, string message, PromptType type)
      : this(title, message, type, PromptOptionSet.Ok, PromptOption.Ok, false) { }

    public Prompt(string title, string message)
      : this(title, message, PromptType.Information, PromptOptionSet.Ok, PromptOption.Ok) { }
    
    public Prompt()
      : this(string.Empty, string.Empty, PromptType.Information, PromptOptionSet.Ok, PromptOption.Ok) { }
  }

  public class PromptClosedEventArgs : EventArgs {
    public PromptOption Result {
      get;
    }

    public PromptClosedEventArgs(PromptOption result) {
      Result = result;
    }
  }

  public class PromptService : IPromptService {

    public PromptService() {
    }
    
    /// <summary>
    /// Reads e.Message at once, so a null exception throws before any dialog; the title is always
    /// "Error".
    /// </summary>
    public PromptOption Prompt(Exception e) {
      return Prompt(new Prompt("Error", e.Message, PromptType.Error, PromptOptionSet.Ok, PromptOption.Ok));
    }

    /// <summary>
    /// No token means CancellationToken.None, and no span means TimeSpan.Zero in the timed
    /// overload.
    /// </summary>
    public PromptOption Prompt(Prompt prompt) {
      return Prompt(prompt, CancellationToken.None);
    }
    
    public PromptOption Prompt(Prompt prompt, CancellationToken cancellationToken) {
      return Prompt(prompt, TimeSpan.Zero, cancellationToken);
    }

    /// <summary>
    /// Dispatcher.Invoke runs the body synchronously on the UI thread, so a caller on any thread
    /// waits for the dialog to close and gets its option.
    /// </summary>
    public PromptOption Prompt(Prompt prompt, TimeSpan autoCloseTimeSpan, CancellationToken cancellationToken) {
      return System.Windows.Application.Current.Dispatcher.Invoke(() => {
        var promptView = new PromptView {
          Owner = System.Windows.Application.Current.MainWindow,
          WindowStartupLocation = WindowStartupLocation.CenterOwner
        };
        // Window is set before the view model is constructed, so its constructor already sees it.
        prompt.Window = promptView;
        var promptViewModel = new PromptViewModel(prompt, autoCloseTimeSpan, cancellationToken);
        var defaultOption = prompt.DefaultOption;

        promptView.ShowDialog();
        // The closed prompt's timer and token registration are released here.
        promptViewModel.Dispose();
        return promptViewModel.Result;
      });
    }
  }
}
