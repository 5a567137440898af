/*
 * Contract for running an executable asynchronously, with environment variables, output encoding
 * and control of its process.
 */
using System.Collections;
using System.Text;
using System.Threading.Tasks;

namespace UtilitiesLib.ConsoleOperations
{
    public interface IConsoleCommand
    {
        IDictionary EnvVars { get; }
        Encoding StandardOutputEncoding { get; set; }
        Task<IConsoleResults> Run(string executable, params string[] arguments);
        void BringProcessToFront();
        bool IsProcessRunning();
        void Close();
    }
}
