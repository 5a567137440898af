/*
 * Holds the inputs for an about screen and, on each ShowDialog call, builds an AboutScreenView
 * bound to a new AboutScreenViewModel over those inputs and shows it modally. The two constructors
 * differ only in the type of licence array they take. So exactly one of m_Licences and
 * m_PerpetualLicences is set and the other stays null, and both are always handed to the view
 * model together.
 */
using DataModel.Licences;
using System.Drawing;
using System;
using UserInterfaceLibrary.WindowServices.ViewModels;

namespace UserInterfaceLibrary.WindowServices
{
    class AboutScreenService : IWindowDialogService
    {
        #region Fields
        private Bitmap m_AboutImage;
        private string m_Version;
        private string m_EulaPath;
        private string m_EulaLinkText;
        /// <summary>
        /// Set only by the first constructor; it stays null when the perpetual-licence constructor
        /// is used, and the reverse holds for m_PerpetualLicences.
        /// </summary>
        private ILicenceLineItem[] m_Licences;
        private IPerpetualLicenceLineItem[] m_PerpetualLicences;
        private Func<string, string> m_LicenceNameLookup;
        #endregion

        #region Construction
        public AboutScreenService(Bitmap aboutImage,
            string version,
            ILicenceLineItem[] licences,
            string eulaPath,
            string eulaLinkText,
            Func<string, string> licenceNameLookup)
        {
            m_AboutImage = aboutImage;
            m_EulaPath = eulaPath;
            m_EulaLinkText = eulaLinkText;
            m_Version = version;
            m_Licences = licences;
            m_LicenceNameLookup = licenceNameLookup;
        }

        public AboutScreenService(Bitmap aboutImage,
            string version,
            IPerpetualLicenceLineItem[] licences,
            string eulaPath,
            string eulaLinkText,
            Func<string, string> licenceNameLookup)
        {
            m_AboutImage = aboutImage;
            m_EulaPath = eulaPath;
            m_EulaLinkText = eulaLinkText;
            m_Version = version;
            m_PerpetualLicences = licences;
            m_LicenceNameLookup = licenceNameLookup;
        }
        #endregion

        #region Methods
        public void ShowDialog()
        {
            // A new window is built on every call, so the same service can be shown again after an
            // earlier window has closed.
            var window = new AboutScreenView();
            var vm = new AboutScreenViewModel(m_AboutImage, m_Version, m_Licences, m_PerpetualLicences, m_EulaPath, m_EulaLinkText, m_LicenceNameLookup);

            window.DataContext = vm;

            window.ShowDialog();
        }
        #endregion
    }
}
