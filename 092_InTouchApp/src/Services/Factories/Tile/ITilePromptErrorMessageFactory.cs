/*
 * Turns an OperationAttempt failure stream and an app name into prompt message strings for a tile.
 */
using System;
using InTouch.DTO;

namespace InTouch.App.Services.Factories.Tile;

public interface ITilePromptErrorMessageFactory
{
    IObservable<string> Create(IObservable<OperationAttempt> failure, string appName);
}
