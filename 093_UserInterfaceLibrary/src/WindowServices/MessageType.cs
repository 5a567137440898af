/*
 * Three message categories: information, warning and error.
 */
namespace UserInterfaceLibrary.WindowServices
{
    public enum MessageType
    {
        Information,
        Warning,
        Error
    }
}
