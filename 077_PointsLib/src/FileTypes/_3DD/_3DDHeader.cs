/*
 * Reads the 3DD header in file order: the preamble, then the main block, whose layout depends on
 * the preamble's HeaderID, then the parameters chosen by the main block's parameter IDs. Each part
 * consumes bytes from the shared reader, so this order must match the file.
 */
using System.Text;
using System.IO;

namespace PointsLib.FileTypes._3DD
{
    internal class _3DDHeader
    {
        // Properties
        internal _3DDPreamble Preamble { get; private set; }
        internal _3DDMain10 Main { get; private set; }
        internal _3DDParameters Parameters { get; private set; }

        internal _3DDHeader(BinaryReader binary_reader)
        {
            Preamble = new _3DDPreamble(binary_reader);
            Main = new _3DDMain10(binary_reader, Preamble.HeaderID);
            Parameters = _3DDParameters.ReadParameters(binary_reader, Main.ParameterIDMain, Main.ParameterIDSub);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(Preamble.ToString());
            sb.Append("\n");
            sb.Append(Main.ToString());
            sb.Append("\n");
            sb.Append(Parameters.ToString());
            sb.Append("\nEnd of Header\n");

            return sb.ToString();
        }
    }
}
