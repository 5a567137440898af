/*
 * Starts the Windows service named by the single command-line argument and reports the outcome as
 * an exit code; StartByServiceName turns any exception into false.
 */
using System.ServiceProcess;

namespace ValviRel.WindowsServiceStarter
{
    static class Program
    {
        // 0 - success
        // -1 - wrong parameters
        // -2 - required service can not be started
        static int Main(string[] args)
        {
            if (args == null || args.Length != 1)
                return -1;

            if (!StartByServiceName(args[0]))
                return -2;

            return 0;
        }

        public static bool StartByServiceName(string serviceName)
        {
            try
            {
                using (var controller = new ServiceController(serviceName))
                {
                    switch (controller.Status)
                    {
                        case ServiceControllerStatus.Running:
                        // A service that is already starting gets no second Start call, and true
                        // is returned without waiting for it to reach Running.
                        case ServiceControllerStatus.StartPending:
                            break;
                        default:
                            controller.Start();
                            // A timeout after 30 seconds throws, which the catch turns into false,
                            // so Main returns -2.
                            controller.WaitForStatus(ServiceControllerStatus.Running, System.TimeSpan.FromSeconds(30));
                            break;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
