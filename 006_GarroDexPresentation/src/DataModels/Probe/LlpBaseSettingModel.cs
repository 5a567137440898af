/*
 * Base for the versioned laser-line probe setting models. It holds identity, naming and flag
 * fields plus the algorithm and exposure that every version shares. CloneData is the single copy
 * routine: a derived Clone calls it with everything, while CopyData passes false so only Id,
 * AlgorithmsId, Exposure and the version fields move and the target keeps its own names and flags.
 * Equality here compares only Id, AlgorithmsId and Exposure, derived classes add their own fields,
 * and == goes through Equals after handling a shared reference or a null.
 */
namespace GarroDex.Presentation.DataModels.Probe
{
    using System;
    using Interfaces;

    public abstract class LlpBaseSettingModel : ICloneable
    {
        public bool IsCustomSetting { get; set; }

        public string OriginalName { get; set; }

        public string Name { get; set; }

        public bool IsCurrentSetting { get; set; }

        public LlpScanAlgorithms AlgorithmsId { get; set; }

        public int Exposure { get; set; }

        /// <summary>
        /// A new setting starts with Id -1, which a copy carries over like any other value.
        /// </summary>
        public int Id { get; set; } = -1;

        protected LlpBaseSettingModel()
        {
        }

        public abstract LlpBaseSettingModel CreateEmptyModel();

        /// <summary>
        /// Returns true unconditionally here; derived overrides return false when the target is a
        /// different version.
        /// </summary>
        protected virtual bool CloneData(LlpBaseSettingModel probeSetting, bool copyEverything = true)
        {
            if (copyEverything)
            {
                probeSetting.OriginalName = OriginalName;
                probeSetting.Name = Name;
                probeSetting.IsCustomSetting = IsCustomSetting;
                probeSetting.IsCurrentSetting = IsCurrentSetting;
            }

            probeSetting.Id = Id;
            probeSetting.AlgorithmsId = AlgorithmsId;
            probeSetting.Exposure = Exposure;

            return true;
        }

        public static bool operator ==(LlpBaseSettingModel a, LlpBaseSettingModel b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (a is null || b is null)
            {
                return false;
            }

            // Dispatches to a's Equals override, so two settings of different versions compare
            // unequal because each derived Equals rejects other types.
            return a.Equals(b);
        }

        public static bool operator !=(LlpBaseSettingModel a, LlpBaseSettingModel b)
        {
            return !(a == b);
        }

        /// <summary>
        /// checks the settings of less importance.
        /// </summary>
        /// <param name="obj"> the other setting object. </param>
        public override bool Equals(object obj)
        {
            // Names and the custom and current flags take no part in equality, so two settings
            // that differ only in Name are equal.
            if (!(obj is LlpBaseSettingModel p))
            {
                return false;
            }

            return Id == p.Id &&
                   AlgorithmsId == p.AlgorithmsId &&
                   Exposure == p.Exposure;
        }

        /// <summary>
        /// Passes the derived CloneData result straight through, so a target of another version
        /// gives false.
        /// </summary>
        public virtual bool CopyData(LlpBaseSettingModel probeSetting)
        {
            // the rest of the derived values are copied in their own classes.
            return CloneData(probeSetting, false) ? true : false;
        }

        public abstract object Clone();
    }
}
