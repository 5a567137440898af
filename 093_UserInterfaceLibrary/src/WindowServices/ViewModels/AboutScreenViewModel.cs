/*
 * View model for an about dialog. It exposes the version, the EULA link, a WPF copy of the
 * supplied image and one LicenceViewModel row per licence line item, plus commands to open the
 * EULA and close the window. Each row pairs the item's activation ID with its features, one per
 * line, and each feature shows a friendly name from the supplied lookup followed by its
 * maintenance expiry. Perpetual licences take precedence, and standard licences are listed only
 * when no perpetual ones are given. A single NONE row stands in when neither array has entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using DataModel.Licences;
using UserInterfaceLibrary.Localisation;
using UserInterfaceLibrary.MVVMComponents;
using UtilitiesLib.Extensions;
using UtilitiesWindows;
using UtilitiesWindows.Extensions;

namespace UserInterfaceLibrary.WindowServices.ViewModels
{
    public class AboutScreenViewModel : ViewModel
    {
        private const string s_DateFormat = "dd-MMM-yyyy";
        private readonly string m_EulaLinkText;
        private readonly string m_Version;
        private readonly string m_EulaPath;
        /// <summary>
        /// Maps a feature code to a display name; it is called for every feature, so it must be
        /// non-null whenever any licence has features.
        /// </summary>
        private readonly Func<string, string> m_FriendlyNameLookup;

        public string Version
        {
            get { return m_Version; }
        }

        public string EulaPath
        {
            get { return m_EulaPath; }
        }
        
        public string EulaLinkText
        {
            get { return m_EulaLinkText; }
        }
        
        public BitmapImage AboutImage { get; }
        
        public ICommand ViewEulaCommand
        {
            // A new command that wraps ViewEula is created on every read of this property.
            get { return new GenericCommand(ViewEula); }
        }

        public ObservableCollection<LicenceViewModel> Licences { get; }

        public ICommand CloseCommand
        {
            get { return new GenericCommand<Window>(Close); }
        }

        public AboutScreenViewModel(
            System.Drawing.Bitmap image,
            string version,
            ILicenceLineItem[] licences,
            IPerpetualLicenceLineItem[] perpetualLicences,
            string eulaPath,
            string eulaLinkText,
            Func<string, string> friendlyNameLookup)
            : base(false)
        {
            m_Version = version;
            m_EulaPath = eulaPath;
            m_EulaLinkText = eulaLinkText;
            m_FriendlyNameLookup = friendlyNameLookup;
            
            AboutImage = image.BitmapToImageSource();

            // Perpetual licences, when any are present, hide any standard ones passed alongside
            // them.
            if (perpetualLicences != null && perpetualLicences.Count() > 0)
                Licences = FormatPerpetualLicences(perpetualLicences);
            else if (licences == null || licences.Length == 0)
                Licences = new ObservableCollection<LicenceViewModel> { new LicenceViewModel(UIStrings.NONE,string.Empty) };
            else Licences = FormatLicences(licences);
        }

        private void ViewEula()
        {
            // The path is quoted so that a path containing spaces reaches explorer as a single
            // argument.
            var p = new Process
            {
                StartInfo =
                {
                    FileName="explorer",
                    Arguments="\""+m_EulaPath+"\"",
                }
            };
            p.Start();
        }

        private void Close(Window win)
        {
            // A null command parameter is ignored.
            win?.Close();
        }

        private ObservableCollection<LicenceViewModel> FormatLicences(ILicenceLineItem[] licences)
        {
            return licences
                .Select(x => new LicenceViewModel(x.ActivationID, FormatLicence(x.GetFeatures())))
                .ToObservableCollection();
        }

        private string FormatLicence(IList<ILicensingLineItemFeature> licence)
        {
            // A feature with no expiry date shows empty text after the label, as in "Name (label:
            // )"; dates use dd-MMM-yyyy with the current culture's month names.
            return string.Join(Environment.NewLine,licence
                .Select(x => $"{m_FriendlyNameLookup.Invoke(x.Code)} ({UIStrings.MAINTENANCE_EXPIRY}: {x.MaintenanceExpiry?.ToString(s_DateFormat)})"));
        }

        private ObservableCollection<LicenceViewModel> FormatPerpetualLicences(IPerpetualLicenceLineItem[] licences)
        {
            return licences
                .Select(x => new LicenceViewModel(x.ActivationID, FormatPerpetualLicence(x.GetFeatures())))
                .ToObservableCollection();
        }

        private string FormatPerpetualLicence(IList<IPerpetualLicensingLineItemFeature> licence)
        {
            // Perpetual features supply their expiry text ready-made, so no date formatting is
            // applied here.
            return string.Join(Environment.NewLine,licence
                .Select(x => $"{m_FriendlyNameLookup.Invoke(x.Code)} ({UIStrings.MAINTENANCE_EXPIRY}: {x.MaintenanceExpiryDisplayInfo})"));
        }
    }

    /// <summary>
    /// Immutable row holding a licence key and its multi-line feature text, both set once in the
    /// constructor.
    /// </summary>
    public class LicenceViewModel : ViewModel
    {
        public string LicenceKey { get; }

        public string FeatureBreakdown { get; }

        public LicenceViewModel(string licenceKey, string featureBreakdown) : base(false)
        {
            LicenceKey = licenceKey;
            FeatureBreakdown = featureBreakdown;
        }
    }
}
