/*
 * Exposes the user name and domain from one CIM instance, falling back to the environment when the
 * instance lacks a usable value. Each property is read again on every access, and it throws when
 * neither source gives a non-blank value.
 */
using Microsoft.Management.Infrastructure;
using GDPR.Core.Services.Localization;
using System;
using System.Linq;

namespace GDPR.Core.Services.Wql
{
    internal class WqlSearchObject : IWqlSearchObject
    {
        private readonly CimInstance _managementObject;
        private readonly IEnvironmentVariables _environmentVariables;

        public string UserName
        {
            get
            {
                // A missing property or a null value becomes an empty string, which triggers the
                // fallback to Environment.UserName.
                var userName = (string)_managementObject.CimInstanceProperties.SingleOrDefault(property => property.Name.Equals("UserName"))?.Value ?? string.Empty;
                var userNameEnvironment = string.IsNullOrWhiteSpace(userName) ? Environment.UserName : userName;
                if (string.IsNullOrWhiteSpace(userName) && string.IsNullOrWhiteSpace(userNameEnvironment))
                    throw new Exception("Both wql query and environment returned invalid user names");

                return string.IsNullOrWhiteSpace(userName) ? userNameEnvironment : userName.Split('\\').Last();
            }
        }

        public string Domain
        {
            get
            {
                var domain = (string)_managementObject.CimInstanceProperties.SingleOrDefault(property => property.Name.Equals("Domain"))?.Value ?? string.Empty;
                // Falls back to the environment variable named UserDnsDomain. Unlike the user
                // name, the domain is never split.
                var domainEnvironment = string.IsNullOrWhiteSpace(domain) ? _environmentVariables[VELNONORDomain.UserDnsDomain] : domain;
                if (string.IsNullOrWhiteSpace(domain) && string.IsNullOrWhiteSpace(domainEnvironment))
                    throw new Exception("Both wql query and environment returned invalid domain");

                return string.IsNullOrWhiteSpace(domain) ? domainEnvironment : domain;
            }
        }
        public WqlSearchObject(CimInstance managementObject, IEnvironmentVariables environmentVariables)
        {
            _managementObject = managementObject;
            _environmentVariables = environmentVariables;
        }
    }
}
