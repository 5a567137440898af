/*
 * A link to a stored file, plus the path it is placed at.
 */
namespace InTouch.Domain
{
    public class FileLink : Link
    {
        public string DestinationPath { get; set; }
    }
}
