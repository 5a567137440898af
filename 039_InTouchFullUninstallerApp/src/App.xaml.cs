/*
 * Entry point that parses the command-line arguments before starting the WPF application and turns
 * the outcome into the process exit code: -2 when parsing fails, -1 when the application throws,
 * and otherwise the code held by ExecutionResult.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using VELNONOR.Presentation;
using InTouch.Conventions;
using InTouch.FullUninstallerApp.Services.Arguments;

namespace InTouch.FullUninstallerApp
{
    public partial class App : System.Windows.Application
    {
    }

    public class Program
    {
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (!RunArguments.Parse(args))
            {
                return -2;
            }
            
            try
            {
                App.Main();
                // Read only after App.Main returns, so it reflects whatever status the wizard
                // pages recorded when they closed.
                return Services.ExecutionResult.ExitCode;
            }
            catch
            {
                return -1;
            }
        }
    }
}
