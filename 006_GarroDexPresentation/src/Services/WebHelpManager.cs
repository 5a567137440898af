/*
 * Opens a help topic in the user's default browser. ShowHelp checks the topic name against the
 * HelpTopics enum and maps it to a section path with HelpTopicToSection. It adds that section as a
 * fragment to a file URI built from the constructor path. It then puts the URI into the browser's
 * open command, which GetDefaultBrowserOpenCommand reads from the registry, or into a fixed
 * fallback command. The finished command line runs through cmd.exe without a window, and Contains
 * applies the same parsing rule so callers can check a topic without risking an exception.
 */
using System;
using System.Diagnostics;
using GarroDex.Presentation.Core.Services;
using Microsoft.Win32;

namespace GarroDex.Presentation.Services
{
    public class WebHelpManager : IHelpManager
    {
        private readonly string _uri;

        public WebHelpManager(string uri)
        {
            _uri = uri;
        }

        /// <summary>
        /// Uses the same enum parse as ShowHelp, so a true result means ShowHelp will not throw for
        /// this topic. Matching is case-sensitive, null or empty gives false, and numeric strings
        /// such as "3" also parse.
        /// </summary>
        public bool Contains(string topic)
        {
            return Enum.TryParse<HelpTopics>(topic, out _);
        }

        public void ShowHelp(string topic)
        {
            // A topic that fails to parse is reported with every enum name joined by "; ", so the
            // caller sees the valid choices.
            if (!Enum.TryParse(topic, out HelpTopics helpTopic))
            {
                var supportedEnums = string.Join("; ", Enum.GetNames(typeof(HelpTopics)));
                throw new ArgumentException($"The help system does not contain the help topic {topic}. Existing help topics are: {supportedEnums}");
            }

            // The command is expected to hold a %1 placeholder for the URL; if it has none,
            // Replace leaves it unchanged and the browser starts without the help address.
            var uri = GetDefaultBrowserOpenCommand() ?? "msedge.exe --single-argument %1";
            var section = HelpTopicToSection(helpTopic);
            var htmUri = $"file:///{_uri}#{section}";
            uri = uri.Replace("%1", htmUri);
            // /c runs the quoted command and exits; UseShellExecute must be false for
            // CreateNoWindow to take effect, so no console appears. The started process is not
            // kept or awaited.
            var process = new ProcessStartInfo("cmd.exe", $"/c \"{uri}\"")
            {
                CreateNoWindow = true, UseShellExecute = false
            };
            Process.Start(process);
        }

        /// <summary>
        /// Translates a parsed topic to a relative help page path with its query; a value with no
        /// case, such as an undefined number that parsed, falls through to the general page
        /// returned at the end.
        /// </summary>
        private string HelpTopicToSection(HelpTopics helpTopic)
        {
            switch (helpTopic)
            {
                case HelpTopics.Probes:
                    return "GarroDexs_Max/Operation_GarroDexManager_Probes_Max.htm?TocPath=GarroDex%2520Manager%257CProbes%257C_____0";

                case HelpTopics.LaserLineProbeSettings:
                    return "Accessories/Probes_LineProbeSettings.htm?TocPath=GarroDex%2520Manager%257CProbes%257CFARO%2520Laser%2520Line%2520Probe%2520Settings%257C_____0";

                case HelpTopics.ProbesViewLog:
                    return "GarroDexs_Max/Operations_GarroDexManager_Probes_ViewLog_Max.htm?TocPath=GarroDex%2520Manager%257CProbes%257CProbe%2520Compensation%2520Overview%257C_____7";

                case HelpTopics.HoleCompensationWithGuidanceQuantumSeries6Axis:
                    return "GarroDexs_Max/Operations_GarroDexManager_Probes_SingleHoleMethodGuidance6_Max.htm?TocPath=GarroDex%2520Manager%257CProbes%257CProbe%2520Compensation%2520Overview%257C_____1";

                case HelpTopics.HoleCompensationWithGuidance:
                    return "GarroDexs_Max/Operations_GarroDexManager_Probes_SingleHoleMethodGuidance7_Max.htm?TocPath=GarroDex%2520Manager%257CProbes%257CProbe%2520Compensation%2520Overview%257C_____2";

                case HelpTopics.HoleCompensation:
                    return "GarroDexs_Max/Operations_GarroDexManager_Probes_SingleHoleMethod_Max.htm?TocPath=GarroDex%2520Manager%257CProbes%257CProbe%2520Compensation%2520Overview%257C_____3";

                case HelpTopics.SphereCompensationSixAxis:
                    return "GarroDexs_Max/Operations_GarroDexManager_Probes_SphereMethod6Axis_Max.htm?TocPath=GarroDex%2520Manager%257CProbes%257CProbe%2520Compensation%2520Overview%257C_____4";

                case HelpTopics.SphereCompensationSevenAxis:
                    return "GarroDexs_Max/Operations_GarroDexManager_Probes_SphereMethod7Axis_Max.htm?TocPath=GarroDex%2520Manager%257CProbes%257CProbe%2520Compensation%2520Overview%257C_____5";

                case HelpTopics.PlaneCompensation:
                    return "Accessories/Probes_LineProbeCompensation.htm?TocPath=GarroDex%2520Manager%257CFARO%2520Laser%2520Line%2520Probe%2520Compensation%257C_____0";

                case HelpTopics.ArmCompensation:
                    return "GarroDexs/Maintenance_UserCompensation.htm?TocPath=GarroDex%2520Manager%257CProbes%257C_____2";

                case HelpTopics.Spat:
                    return "GarroDexs/Maintenance_SPAT.htm?TocPath=GarroDex%2520Manager%257CProbes%257C_____3";

                case HelpTopics.Diagnostics:
                    return "GarroDexs_Max/Operation_GarroDexManager_Diagnostics_Max.htm?TocPath=GarroDex%2520Manager%257C_____6";

                case HelpTopics.Configuration:
                    return "GarroDexs_Max/Operation_GarroDexManager_Configuration_Max.htm?TocPath=GarroDex%2520Manager%257C_____5";

                case HelpTopics.Temperature:
                    return "GarroDexs_Max/Operation_GarroDexManager_Temperature_Max.htm?TocPath=GarroDex%2520Manager%257C_____7";

                case HelpTopics.EightAxisCompensation:
                    return "Accessories_Max/8Axis_Compensation_Max.htm?TocPath=GarroDex%2520Manager%257C_____4";
            }

            return "GarroDexs_Max/Operation_GarroDexManager_Max.htm?TocPath=GarroDex%2520Manager%257C_____0";
        }

        /// <summary>
        /// Returns the shell open command for the system's default browser
        /// </summary>
        /// <returns>The default browser shell open command, or null if a value cannot be obtained</returns>
        private static string GetDefaultBrowserOpenCommand()
        {
            // Reads the ProgId the current user chose for http links; a missing key or empty value
            // at any step ends in null, so ShowHelp uses its fallback command.
            var userChoiceKey = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
            using (var userChoice = Registry.CurrentUser.OpenSubKey(userChoiceKey))
            {
                if (userChoice != null)
                {
                    var progId = userChoice.GetValue("ProgId")?.ToString();
                    if (!string.IsNullOrEmpty(progId))
                    {
                        // The ProgId's open command is looked up first under the current user's
                        // classes, then under the machine-wide ones, so a per-user registration
                        // takes precedence.
                        var progIdOpenCommandKey = $@"Software\Classes\{progId}\shell\open\command";
                        using var progIdOpenCommand = Registry.CurrentUser.OpenSubKey(progIdOpenCommandKey)
                            ?? Registry.LocalMachine.OpenSubKey(progIdOpenCommandKey);
                        if (progIdOpenCommand != null)
                        {
                            // GetValue(null) reads the key's default, unnamed value, which holds
                            // the command line.
                            var uri = progIdOpenCommand.GetValue(null)?.ToString();
                            if (!string.IsNullOrEmpty(uri))
                            {
                                return uri;
                            }
                        }
                    }
                }
            }

            return null;
        }

    }
}
