/*
 * Backs the licence chooser dialog by turning the product ids an application may log in with into
 * named rows. It holds the user's selection and the remember flag, and records which command
 * closed the dialog. Confirm and Cancel each set DialogResult and then call CloseWindow, if one
 * was set, so the window's owner reads the result and the choice afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Velnonor.Licensing.Core.Infrastructure;
using Velnonor.Licensing.Core.RealtimeCache;
using Velnonor.Licensing.UI.Helpers;
using VELNONOR.Rx.Extensions.Schedulers;

namespace Velnonor.Licensing.UI.ViewModels
{
    /// <summary>
    /// Lets the user pick one of the licence products an application may log in with.
    /// </summary>
    public class LicenseChooserViewModel : BaseViewModel
    {
        private SimpleLicenseProductViewModel _selectedProductLicense;
        private bool _rememberLogin;

        /// <summary>
        /// When the licence or product is not in the cache, the name falls back to the product id
        /// as text; for example, product 42 of an unknown licence shows "42".
        /// </summary>
        public LicenseChooserViewModel(IRealTimeCache realTimeCache, ILicensingMonitor licensingMonitor, ISchedulerProvider schedulerProvider, List<SimpleLicenseProduct> licenseProducts)
        {
            // Product names come from the licences the service reported.
            Products = licenseProducts.Select(p => new SimpleLicenseProductViewModel
            {
                LicenseId = p.LicenseId,
                LicenseProductId = p.LicenseProductId,
                ProductName = realTimeCache.Licenses.Items.FirstOrDefault(l => l.Id == p.LicenseId)?.Products
                    .FirstOrDefault(x => x.Id == p.LicenseProductId)?.Name ?? $"{p.LicenseProductId}",
            }).ToList();

            ConfirmCommand = new RelayCommand(() => Close(DialogResult.OK));
            CancelCommand = new RelayCommand(() => Close(DialogResult.Cancel));
        }

        public IReadOnlyList<SimpleLicenseProductViewModel> Products { get; }

        public SimpleLicenseProductViewModel SelectedProductLicense
        {
            get => _selectedProductLicense;
            set => Set(ref _selectedProductLicense, value);
        }

        public bool RememberLogin
        {
            get => _rememberLogin;
            set => Set(ref _rememberLogin, value);
        }

        /// <summary>
        /// Starts as Cancel, so closing the window any other way than Confirm leaves the dialog
        /// reading as cancelled.
        /// </summary>
        public DialogResult DialogResult { get; private set; } = DialogResult.Cancel;

        public Action CloseWindow { get; set; }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// The result is stored first, so it is already in place when CloseWindow runs.
        /// </summary>
        private void Close(DialogResult result)
        {
            DialogResult = result;
            CloseWindow?.Invoke();
        }
    }
}
