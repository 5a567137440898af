/*
 * Outcome a page icon shows: success, failure, cancellation or warning.
 */
namespace InTouch.Bootstrap.Components.Wizard.Pages
{
    public enum IconState
    {
        Succeeded,
        Failed,
        Canceled,
        Warning
    }
}
