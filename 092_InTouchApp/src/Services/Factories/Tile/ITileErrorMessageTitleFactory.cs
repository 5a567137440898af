/*
 * Turns a stream of OperationAttempt failures into a stream of title strings for a tile.
 */
using System;
using InTouch.DTO;

namespace InTouch.App.Services.Factories.Tile;

public interface ITileErrorMessageTitleFactory
{
    IObservable<string> Create(IObservable<OperationAttempt> failure);
}
