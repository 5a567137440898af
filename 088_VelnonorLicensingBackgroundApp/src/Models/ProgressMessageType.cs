/*
 * Kinds of progress message: none, informational, or error.
 */
namespace Velnonor.Licensing.BackgroundApp.Models
{
    public enum ProgressMessageType
    {
        None,
        Info,
        Error
    }
}
