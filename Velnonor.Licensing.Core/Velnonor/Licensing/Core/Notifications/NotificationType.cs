namespace Velnonor.Licensing.Core.Notifications
{
    /// <summary>
    /// Kind of a stored notification. Stored as its number, so new values go at the end.
    /// </summary>
    public enum NotificationType
    {
        GenericError,
        ProductIsAboutToExpire,
        ProductExpired,
        LicenseAdded,
        LicenseRemoved,
        LicenseChanged,
        LicenseUpToDate,
        LicenseTransferFailure,
        LicenseNotSupported,
        SingleLicenseUpdateError,
        LicenseRemoteNotUpdatable,
        DriverConnected,
        DriverDisconnected,
        LicenseExpiryMultiple,
        LicenseExpiryFirst,
        LicenseExpiryLast,
        LicenseExpiryExpired,
        FeatureExpiryMultiple,
        FeatureExpiryFirst,
        FeatureExpiryLast,
        FloatingLicenseServerConflictOccured,
    }
}
