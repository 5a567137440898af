/*
 * Gathers the hash of every face of every font and passes them to the files downloader in one
 * call, using the first font's file context id for all of them. With a cache root the cache path
 * is its legacy-files subfolder, otherwise an empty string.
 */
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Workflows.Services.Files;

namespace InTouch.Workflows.Services.Fonts;

public class FontsDownloader : IFontsDownloader
{
  private readonly IFilesDownloader _filesDownloader;

  public FontsDownloader(IFilesDownloader filesDownloader)
  {
    _filesDownloader = filesDownloader;
  }

  public async Task DownloadAsync(
    IReadOnlyCollection<Font> fonts,
    string localStorePath,
    string localCacheRootPath,
    CancellationToken cancellationToken)
  {
    // First throws on an empty collection, so at least one font is required.
    var fileContextId = fonts.Select(f => f.FileContextId).First();
    var fontHashes = GetFontHashes(fonts);
    var cachePath = string.IsNullOrWhiteSpace(localCacheRootPath)
      ? ""
      : Path.Combine(localCacheRootPath, InTouchEnvironment.LegacyFilesSubfolderName);
    await _filesDownloader.DownloadAsync(fontHashes, fileContextId, localStorePath, cachePath, cancellationToken);
  }

  private static IReadOnlyCollection<string> GetFontHashes(IEnumerable<Font> fonts)
  {
    return fonts.SelectMany(font => font.Faces.Select(face => face.Hash)).ToList();
  }
}
