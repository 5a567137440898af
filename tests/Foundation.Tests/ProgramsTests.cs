/*
 * Checks the exit codes of two console programs by calling their entry points in-process. RunMain
 * calls an assembly's entry point through reflection, passing the string array as its single
 * argument, and unboxes the int result.
 */
using System.Reflection;
using Xunit;

namespace Foundation.Tests
{
    public class ProgramsTests
    {
        private static int RunMain(Assembly program, params string[] args) =>
            (int)program.EntryPoint.Invoke(null, new object[] { args });

        [Fact]
        public void WindowsServiceStarter_returns_minus1_for_bad_arguments_and_minus2_when_the_service_does_not_start()
        {
            var program = Assembly.Load("ValviRel.WindowsServiceStarter");

            Assert.Equal(-1, RunMain(program));
            Assert.Equal(-1, RunMain(program, "a", "b"));
            // A GUID suffix gives a name that no installed service can have, so the call always
            // reaches the path where the service fails to start.
            Assert.Equal(-2, RunMain(program, "NoSuchService_" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void HaspDriverDeploy_refuses_a_vendorcode_key_without_a_value()
        {
            Assert.Equal(-1, VELNONOR.Licensing.HASPDriverDeploy.Program.Main(new[] { "-vendorcode" }));
        }
    }
}
