/*
 * Disposable contract whose ShowFor takes app names and asynchronously yields a bool.
 */
using System;
using System.Collections.Generic;

namespace InTouch.App.Services.Dialogs
{
    internal interface IUcx : IDisposable
    {
        System.Threading.Tasks.Task<bool> ShowFor(IEnumerable<string> apps);
    }
}
