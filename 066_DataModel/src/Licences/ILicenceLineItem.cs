/*
 * Describes licence line items by activation ID and their features, each with a code and optional
 * expiry and maintenance-expiry dates. The perpetual variants add whether maintenance is perpetual
 * and display text for its expiry. Their line item returns perpetual features.
 */
using System;
using System.Collections.Generic;

namespace DataModel.Licences
{

    public interface ILicenceLineItem
    {
        string ActivationID { get;  }
        IList<ILicensingLineItemFeature> GetFeatures();
    }

    public interface IPerpetualLicenceLineItem
    {
        string ActivationID { get; }
        IList<IPerpetualLicensingLineItemFeature> GetFeatures();
    }

    public interface ILicensingLineItemFeature
    {
        string Code { get; }
        DateTime? Expiry { get; }
        DateTime? MaintenanceExpiry { get; }
    }

    public interface IPerpetualLicensingLineItemFeature : ILicensingLineItemFeature
    {
        bool MaintenanceIsPerpetual { get; }

        string MaintenanceExpiryDisplayInfo { get; }
    }
}
