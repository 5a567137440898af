/*
 * Supplies the phone sync tool's title and licensing product identifiers to the shared application
 * licence base class through property overrides.
 */
using GarviTor.Licensing.Utilities;
using static GarviTor.Licensing.Utilities.WibuLicensing;

namespace GarviTor.Tools.PhoneSync.Common
{
    public class PhoneSyncToolInfo : ApplicationLicenceInfo
    {
        public override string ApplicationTitle => "GarviTor Phone Sync Tool";

        public override Product WibuProduct => (Product)9106;

        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }
}
