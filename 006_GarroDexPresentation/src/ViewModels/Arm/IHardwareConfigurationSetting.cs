using System.Threading.Tasks;
using Caliburn.Micro;

namespace GarroDex.Presentation.ViewModels.Arm
{
    /// <summary>
    /// Base class for setting detail controls.
    /// </summary>
    public interface IHardwareConfigurationSetting : IScreen, IHaveDisplayName
    {
        /// <summary>
        /// Returns whether the control should visible (can be used to indicate missing connection to the Arm).
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Indicates whether there are pending changes that need to be saved.
        /// </summary>
        bool HasPendingChanges { get; }

        /// <summary>
        /// Used to revert changes when the user clicks cancel.
        /// </summary>
        Task RevertChangesAsync();

        /// <summary>
        /// Save the setting changes to the device.
        /// </summary>
        void SaveChanges();
    }
}
