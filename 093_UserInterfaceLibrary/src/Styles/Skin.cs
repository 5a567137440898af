/*
 * Visual themes with fixed integer values: Default is 0, Blue is 1 and Grey is 2.
 */
namespace UserInterfaceLibrary.Styles
{
    public enum Skin
    {
        Default = 0,
        Blue = 1,
        Grey = 2
    }
}
