/*
 * Produces a composed string, plus a number format string that depends on a count.
 */
namespace UserInterfaceLibrary.StringGenerators
{
    public interface IStringGeneratorVM
    {
        string GetComposedString();

        string GetNumberFormatString(int count);
    }
}
