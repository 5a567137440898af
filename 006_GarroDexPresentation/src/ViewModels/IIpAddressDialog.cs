using System;
using GarroDex.Presentation.Core.Interfaces;

namespace GarroDex.Presentation.ViewModels
{
    /// <summary>
    /// IP address dialog.
    /// </summary>
    public interface IIpAddressDialog : IDialog, IDisposable 
    {
        /// <summary>
        /// Title.
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Ip Address  entered.
        /// </summary>
        string IpAddress { get; }

        /// <summary>
        /// Function to validate an Ip Address.
        /// </summary>
        Func<string, (bool IsValid, string ErrorMessage)> IsValidIpAddress { get; set; }

        /// <summary>
        /// True if Ok is clicked, False otherwise.
        /// </summary>
        bool Result { get; }
    }
}
