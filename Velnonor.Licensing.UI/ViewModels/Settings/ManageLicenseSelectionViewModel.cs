namespace Velnonor.Licensing.UI.ViewModels.Settings
{
    /// <summary>
    /// Settings page of the saved licence selections, registered with the Licensing Manager's services; its screen is not part of this build.
    /// </summary>
    public class ManageLicenseSelectionViewModel : BaseViewModel
    {
    }
}
