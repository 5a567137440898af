using System;
using System.IO;
using System.Runtime.InteropServices;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Registry;

namespace InTouch.FilesManagement.Services.Fonts;

/// <summary>
/// What FontsInstaller offers its callers.
/// </summary>
public interface IFontsInstaller
{
    void Install(string fontName, Face face);
}
