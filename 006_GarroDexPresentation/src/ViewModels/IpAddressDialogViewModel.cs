/*
 * Holds an IP address text and a refusal message. Ok checks for empty text, then parsing, then the
 * caller's optional check, and closes true only if all pass. Cancel closes false.
 */
using System;
using System.Net;
using GarroDex.Presentation.Core.ViewModels;
using GarroDex.Presentation.Properties;

namespace GarroDex.Presentation.ViewModels
{
    /// <summary>
    /// Asks for the IP address of an Ethernet arm. Ok accepts only an address that parses and
    /// that the caller's check (IsValidIpAddress) takes; the reason for a refusal is shown.
    /// </summary>
    public class IpAddressDialogViewModel : DialogViewModelBase, IIpAddressDialog
    {
        /// <summary>
        /// Starts from parsable text, so an untouched Ok passes the first two checks.
        /// </summary>
        private string _ipAddress = "0.0.0.0";
        private string _errorMessage = string.Empty;

        public string IpAddress
        {
            get => _ipAddress;
            set => Set(ref _ipAddress, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => Set(ref _errorMessage, value);
        }

        public Func<string, (bool IsValid, string ErrorMessage)> IsValidIpAddress { get; set; }

        public bool Result { get; private set; }

        public void Ok()
        {
            if (string.IsNullOrWhiteSpace(IpAddress))
            {
                ErrorMessage = Resources.NetworkConfigurationIpAddressCanNotBeEmpty;
                return;
            }

            if (!IPAddress.TryParse(IpAddress, out _))
            {
                ErrorMessage = Resources.NetworkConfigurationIpAddressIsInvalid;
                return;
            }

            // With no check supplied, the address counts as valid.
            var check = IsValidIpAddress?.Invoke(IpAddress) ?? (true, string.Empty);
            if (!check.IsValid)
            {
                ErrorMessage = check.ErrorMessage;
                return;
            }

            // Clears the message left by an earlier failed attempt.
            ErrorMessage = string.Empty;
            Result = true;
            TryClose(true);
        }

        public void Cancel()
        {
            Result = false;
            TryClose(false);
        }
    }
}
