/*
 * Contract for a dialog that yields a new Llp setting name and whether the operation succeeded.
 */
using GarroDex.Presentation.Core.Interfaces;
using System;

namespace GarroDex.Presentation.Interfaces
{
    public interface IPickLlpSettingName : IDialog, IDisposable
    {
        string NewSettingName { get; }
        bool OperationSuccess { get; }
    }
}
