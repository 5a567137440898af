/*
 * Turns an OperationAttempt failure stream into prompt title strings for a tile.
 */
using System;
using InTouch.DTO;

namespace InTouch.App.Services.Factories.Tile;

public interface ITilePromptErrorMessageTitleFactory
{
    IObservable<string> Create(IObservable<OperationAttempt> failure);
}
