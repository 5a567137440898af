/*
 * Points asset lookup at an Assets folder inside the application's base directory.
 */
namespace InTouch.Bootstrap.Services.Adapters;

using System;
using System.IO;

public class InternalAssetsAdapter : BaseAssetsAdapter
{
    protected override DirectoryInfo AssetsRoot => new(Path.Combine(AppContext.BaseDirectory, "Assets"));
}
