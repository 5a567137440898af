/*
 * Gives the location of the settings file as a FileInfo.
 */
using System.IO;

namespace GDPR.Core.Services.Settings
{
    internal interface IConventionsProvider
    {
        FileInfo Settings { get; }
    }
}
