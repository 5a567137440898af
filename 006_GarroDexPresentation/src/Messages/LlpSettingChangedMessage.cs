/*
 * Message carrying a setting model and the name of the property that changed, both set only by the
 * constructors. The one-argument form leaves the property name null.
 */
using GarroDex.Presentation.DataModels.Probe;

namespace GarroDex.Presentation.Messages
{
    public class LlpSettingChangedMessage
    {
        public LlpSettingChangedMessage(LlpBaseSettingModel llpSetting, string propertyUpdated)
        {
            Setting = llpSetting;
            PropertyUpdated = propertyUpdated;
        }

        public LlpSettingChangedMessage(LlpBaseSettingModel llpSetting)
            :this(llpSetting, null)
        {
        }

        public LlpBaseSettingModel Setting { get; private set; }

        public string PropertyUpdated { get; private set; }
    }
}
