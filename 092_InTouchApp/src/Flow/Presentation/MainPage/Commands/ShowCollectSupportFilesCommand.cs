/*
 * Command carrying no data; its type alone is the signal.
 */
using Flow.Reactive.Streams.Ephemeral.Commands;

namespace InTouch.App.Flow.Presentation.MainPage.Commands;

internal class ShowCollectSupportFilesCommand : Command;
