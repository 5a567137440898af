namespace Velnonor.Licensing.UI.Models
{
    public enum AppPage
    {
        Home,
        About,
        Licenses,
        FeatureUnlocker,
    }

    /// <summary>
    /// Shows a page of the main window.
    /// </summary>
    public class NavigationRequest
    {
        public AppPage Page { get; set; }
    }

    public enum HighlightMethod
    {
        Licenseadded,
    }

    /// <summary>
    /// Marks a licence on the home page.
    /// </summary>
    public class HighlightRequest
    {
        public string ElementToHighlight { get; set; }

        public HighlightMethod HighlightMethod { get; set; }
    }

    public enum MainWindowPanels
    {
        Notifications,
        Settings,
    }

    public enum PanelOperation
    {
        Open,
        Close,
        Toggle,
    }

    /// <summary>
    /// Opens, closes or toggles a flyout panel of the main window.
    /// </summary>
    public class PanelRequest
    {
        public MainWindowPanels Panel { get; set; }

        public PanelOperation Operation { get; set; }
    }
}
