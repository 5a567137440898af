/*
 * Gives a view a settable reference to the window hosting it.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public interface IWindowAware
    {
        IWindow ParentWindow { get; set; }
    }
}
