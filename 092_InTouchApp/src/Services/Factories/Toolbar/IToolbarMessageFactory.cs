/*
 * Builds all toolbar messages in one call as a read-only collection of IToolBarMessage.
 */
using System.Collections.Generic;
using InTouch.App.ViewModels;

namespace InTouch.App.Services.Factories.Toolbar;

public interface IToolbarMessageFactory
{
    IReadOnlyCollection<IToolBarMessage> CreateAll();
}
