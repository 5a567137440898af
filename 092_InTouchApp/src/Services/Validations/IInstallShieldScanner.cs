/*
 * Exposes a stream of scan results, each a path paired with a read-only collection of orphaned
 * package GUIDs.
 */
using System;
using System.Collections.Generic;
using Flow.Rx.Extensions;

namespace InTouch.App.Services.Validations;

public interface IInstallShieldScanner
{
    IObservable<(string Path, IReadOnlyCollection<string> OrphanedPackageGuids)> Scan { get; }
}
