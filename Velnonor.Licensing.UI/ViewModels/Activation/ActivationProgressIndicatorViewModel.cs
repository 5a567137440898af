namespace Velnonor.Licensing.UI.ViewModels.Activation
{
    /// <summary>
    /// Step of the activation pages registered with the Licensing Manager's services; its screen is not part of this build.
    /// </summary>
    public class ActivationProgressIndicatorViewModel : BaseViewModel
    {
    }
}
