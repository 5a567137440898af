using System.ComponentModel.DataAnnotations;
using System.IO;

namespace GarviTor.General.ConsoleApplications
{
    /// <summary>
    /// Accepts an empty option value or the path of a file that exists.
    /// </summary>
    public class ExistingFileOrEmptyAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            string path = value as string;
            return string.IsNullOrEmpty(path) || File.Exists(path);
        }
    }
}
