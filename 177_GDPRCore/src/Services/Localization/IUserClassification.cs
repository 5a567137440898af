/*
 * Classifies the current user by region and by domain. IsEuropeanCustomer matches the location's
 * ISO3 code against Kernel32.EuropeIso3Codes. IsVelnonorPersonnel matches the user's DNS domain
 * against VELNONORDomain.DnsDomains, and both checks ignore case. DefaultGDPR simply returns the
 * personnel result.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using GDPR.Core.Services.Wql;

namespace GDPR.Core.Services.Localization
{
    public interface IUserClassification : IDisposable
    {
        bool IsEuropeanCustomer { get; }
        bool IsVelnonorPersonnel { get; }
        bool DefaultGDPR();
    }

    internal class UserClassification : IUserClassification
    {
        private readonly ILocalizationProvider _localizationProvider;
        private readonly IWqlUserDataService _userDataService;

        public bool IsEuropeanCustomer
        {
            get
            {
                var countryIso3Code = _localizationProvider.CurrentLocation.Iso3;
                return Kernel32.EuropeIso3Codes.Any
                (
                    code => code
                       .Equals(countryIso3Code, StringComparison.InvariantCultureIgnoreCase)
                );
            }
        }

        public bool IsVelnonorPersonnel => VELNONORDomain.DnsDomains
           .Any
            (
                domain => domain.Equals(CurrentDnsDomain, StringComparison.InvariantCultureIgnoreCase)
            );

        public bool DefaultGDPR() => IsVelnonorPersonnel;

        /// <summary>
        /// Blocks until the Domain observable yields its first value; if it completes without one,
        /// the task faults and Result throws.
        /// </summary>
        internal string CurrentDnsDomain => _userDataService.Domain.Take(1).ToTask().Result;

        public UserClassification(ILocalizationProvider localizationProvider, IWqlUserDataService userDataService)
        {
            _localizationProvider = localizationProvider;
            _userDataService = userDataService;
        }

        /// <summary>
        /// Nothing to release; the injected services are not disposed here.
        /// </summary>
        public void Dispose() { }
    }
}
