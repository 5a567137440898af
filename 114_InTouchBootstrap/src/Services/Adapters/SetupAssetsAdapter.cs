/*
 * Points the shared asset lookup at SetupAssets under the working directory.
 */
using System;
using System.IO;

namespace InTouch.Bootstrap.Services.Adapters;

public class SetupAssetsAdapter : BaseAssetsAdapter
{
    protected override DirectoryInfo AssetsRoot => new(Path.Combine(Environment.CurrentDirectory, "SetupAssets"));
}
