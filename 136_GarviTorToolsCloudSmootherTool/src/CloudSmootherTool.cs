/*
 * Entry point for the licensed cloud smoother console. It prints licensing details, parses
 * arguments into a settings field, checks the license, then hands the settings to
 * CloudSmootherProcessor. Each failing step stops with an error exit.
 */
using System;
using GarviTor.General.Extensions;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Tools.CloudSmoother.Common;

namespace GarviTor.Tools.CloudSmoother.Tool {
	public class CloudSmootherTool : LicensedConsole {
		private CloudSmootherSettings m_CloudSmootherSettings;

		public CloudSmootherTool() : base(new CloudSmootherToolInfo()) { }

		private static void Main(string[] args) {
			var startTime = DateTime.Now;

			var app = new CloudSmootherTool();
			app.PrintLicensingFingerprint();

			// Parsing must come first, because it fills m_CloudSmootherSettings, which ProcessData
			// later reads.
			if (!app.ParseCommandLine(args)) {
				app.ExitWithError("");
				return;
			}

			if (!app.CheckLicensing(out var message)) {
				app.WriteToStdErr("Cannot process due to licensing issue: " + message);
				app.ExitWithError("");
				return;
			}
			app.SkipLine();
			app.WriteToStdOut("Starting cloud smoother...");

			if (!app.ProcessData(out var errorMessage)) {
				app.ExitWithError(errorMessage);
				return;
			}

			app.SkipLine();
			// Elapsed time is measured from the start of Main, so it includes parsing and the
			// license check.
			app.Exit("Cloud smoothing operation complete. " + startTime.FormatProcessingTime("Elapsed time"));
		}

		private bool CheckLicensing(out string errorMessage) {
			return base.CheckLicensing(AppLicensingProperties.ReleaseDate, out errorMessage);
		}

		private void PrintLicensingFingerprint() {
			// The version line is skipped when no release date is set; the fingerprint is always
			// printed.
			if (!string.IsNullOrEmpty(AppLicensingProperties.ReleaseDate)) {
                ProgressUpdater($"Binary version: {AppLicensingProperties.ReleaseDate}"); 
			}
            ProgressUpdater($"Binary licensing fingerprint: {GeneralLicensing.GetLicensingFingerprint()}");
		}

		private bool ParseCommandLine(string[] args) {
			return CloudSmootherOptions.ParseCommandLine(args, m_Logger, out m_CloudSmootherSettings);
		}

		private bool ProcessData(out string errorMessage) {
			var processor = new CloudSmootherProcessor(m_CloudSmootherSettings, m_Logger);
			return processor.Run(out errorMessage);
		}
	}
}
