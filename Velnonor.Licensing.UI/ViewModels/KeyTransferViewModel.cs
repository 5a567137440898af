namespace Velnonor.Licensing.UI.ViewModels
{
    /// <summary>
    /// Page of the Licensing Manager registered with its services; its screen is not part of this build.
    /// </summary>
    public class KeyTransferViewModel : BaseViewModel
    {
    }
}
