/*
 * Returns a file's name with its extension removed, taken from FileInfo.Name.
 */
using System.IO;

namespace Utilities.Extensions
{
  public static class FileInfoExtensions
  {
    public static string GetFileNameWithoutExtension(this FileInfo self)
    {
      return Path.GetFileNameWithoutExtension(self.Name);
    }
  }
}
