/*
 * Builds the system status view model once, during construction. It first binds the help URL
 * settings from configuration and checks that all four are present; a missing value stops
 * construction with an exception.
 */
using InTouch.App.Configs;
using InTouch.App.Configs.Extensions;
using InTouch.App.ViewModels;
using InTouch.Conventions;
using InTouch.ServiceMonitor.Monitor;
using Flow.Reactive;
using Microsoft.Extensions.Configuration;
using System;

namespace InTouch.App.Services.Factories.Flyouts
{
    internal class SystemStatusViewModelFactory : ISystemStatusViewModelFactory
    {
        public SystemStatusViewModel SystemStatus { get; }

        public SystemStatusViewModelFactory(IMonitor[] monitors, IFlow flow,
            IApplicationEnvironment applicationEnvironment, IConfiguration configuration)
        {
            var helpUrlsConfiguration = configuration.BindConfig<HelpUrlsConfiguration>();
            // Validation runs before the view model exists, so the view model never receives an
            // empty help URL.
            ValidateHelpUrlConfigurations(helpUrlsConfiguration);
            SystemStatus = new SystemStatusViewModel(flow, monitors, applicationEnvironment, helpUrlsConfiguration);
        }

        /// <summary>
        /// Checks the four URLs in a fixed order and throws on the first one that is null or empty.
        /// ArgumentNullException is raised even for an empty string, and the setting's name is used
        /// as the parameter name.
        /// </summary>
        private static void ValidateHelpUrlConfigurations(HelpUrlsConfiguration helpUrlsConfiguration)
        {
            if (string.IsNullOrEmpty(helpUrlsConfiguration.ReleaseNotes))
                throw new ArgumentNullException("ReleaseNotes");                        
            if (string.IsNullOrEmpty(helpUrlsConfiguration.InternalTroubleshooting))
                throw new ArgumentNullException("InternalTroubleshooting");
            if (string.IsNullOrEmpty(helpUrlsConfiguration.ExternalTroubleshooting))
                throw new ArgumentNullException("ExternalTroubleshooting");
            if (string.IsNullOrEmpty(helpUrlsConfiguration.ContactInformation))
                throw new ArgumentNullException("ContactInformation");
        }
    }
}
