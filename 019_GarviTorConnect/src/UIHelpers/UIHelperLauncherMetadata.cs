using GarviTor.Connect.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Connect.UIHelpers
{
    /// <summary>
    /// Note this inherits from JsonMetadata - which will include the Format and Source.
    /// </summary>
    public class UIHelperLauncherMetadata : JsonMetadata
    {
        /// <summary>
        /// Validate compares against these constants, so changing them changes which files are
        /// accepted.
        /// </summary>
        private const string s_Format = "connect_ui_helper";
        private const string s_Version = "1.0";
        private const string s_Name = "";
        private const string s_Description = "UI helper";

        /// <summary>
        /// The targeted helper: Orbis, Viz, Zeb etc..
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "targetHelper")]
        public string TargetHelper { get; set; }

        /// <summary>
        /// List of the file extensions which can be accepted as output argument for this UI helper.
        /// So it would be [.zeb, .zeb2d, .laz, .las, .worldmodel, etc...]
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "acceptedOutputExtensions")]
        public List<string> AcceptedOutputExtensions { get; set; }

        /// <summary>
        /// A newly created object records the current time and the source, and passes Validate as
        /// it stands.
        /// </summary>
        public UIHelperLauncherMetadata() : base(s_Format, s_Version, s_Name, s_Description){}

        public static bool Validate(UIHelperLauncherMetadata metadata, out string errorMessage)
        {
            // This is an exact string comparison. "1.0" is required, so "1" or "1.00" fails.
            if(metadata.Version != s_Version)
            {
                errorMessage = "Launcher file version is " + metadata.Version + " but should be 1.0.";
                return false;
            }

            // The error text says "version" but it reports the format value.
            if (metadata.Format != s_Format)
            {
                errorMessage = "Launcher file version is '" + metadata.Format + "' but should be 'connect_ui_helper'.";
                return false;
            }

            errorMessage = "";
            return true;
        }

    }
}
