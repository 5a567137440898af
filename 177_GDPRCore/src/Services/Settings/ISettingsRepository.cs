/*
 * Reads all stored settings at once and writes a single app-user choice, returning success.
 */
using System;
using GDPR.Core.Services.Domain;

namespace GDPR.Core.Services.Settings
{
    public interface ISettingsRepository : IDisposable
    {
        bool TryUpdateSetting(string app, string user, bool choice);
        GDPRSettings ReadSettings();
    }
}
