/*
 * Exposes fixed licensing identifiers as static properties: two feature-name strings and two
 * product values, one of each for a hub and a connect use.
 */
using GarviTor.Licensing.Utilities;

namespace GarviTor.Revo.ZebPanoAligner
{
    public static class CommonPanoLicensingInfo
    {
        public static string FlexeraHubFeature => "zeb_pano";

        public static string FlexeraConnectFeature => "stop_and_go_sync";

        public static WibuLicensing.Product WibuHubProduct => WibuLicensing.Product.ZEB_INFINITY_HUB_UBUNTU_SOFTWARE;

        public static WibuLicensing.Product WibuConnectProduct => WibuLicensing.Product.ZEB_CONNECT_SOFTWARE;
    }
}
