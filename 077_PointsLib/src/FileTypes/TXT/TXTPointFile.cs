
/*
 * Reads and writes .txt point files with the CSV point file's behaviour unchanged, adding only a
 * finalizer.
 */
namespace PointsLib.FileTypes.TXT
{
    [PointFileType(".txt")]
    public class TXTPointFile : CSV.CSVPointFile
    {
        public TXTPointFile(string path) : base(path)
        {
        }

        ~TXTPointFile()
        {
            Dispose(false);
        }
    }
}
