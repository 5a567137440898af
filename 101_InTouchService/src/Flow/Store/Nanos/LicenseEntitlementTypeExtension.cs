/*
 * Translates a licensing-client entitlement type into the LicenseStatus used for each
 * LicenseEvaluation: None, Trial, Unverified and NotFound each map to one fixed status, and any
 * other value throws ArgumentOutOfRangeException.
 */
using Velnonor.Licensing.InTouchClient;
using InTouch.DTO;
using System;

namespace InTouch.Service.Flow.Store.Nanos;

internal static class LicenseEntitlementTypeExtension
{
    public static LicenseStatus ToLicenseStatus(this LicenseEntitlementType type)
    {
        switch (type)
        {
            case LicenseEntitlementType.None:
                return LicenseStatus.ProductLineNotFound;
            case LicenseEntitlementType.Trial:
                return LicenseStatus.Expired;
            case LicenseEntitlementType.Unverified:
                return LicenseStatus.NotFound;
            case LicenseEntitlementType.NotFound:
                return LicenseStatus.Unknown;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
