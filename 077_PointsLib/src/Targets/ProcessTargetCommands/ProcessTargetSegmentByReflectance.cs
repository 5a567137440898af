/*
 * Builds an action that segments a target by reflectance in one of two modes. With UseOtsu set it
 * calls the parameterless SegmentByReflectance; otherwise it passes a fixed threshold in the range
 * 0 to 1. The one-argument constructor selects the fixed mode and the parameterless one selects
 * Otsu.
 */
using PointsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("General")]
    public class ProcessTargetSegmentByReflectance : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        [DataMember(Name = "ReflectanceThreshold")]
        double _reflectance_treshold;

        [DataMember(Name = "UseOtsu")]
        bool _use_otsu = false;

        public double ReflectanceThreshold
        {
            get
            {
                return _reflectance_treshold;
            }
            set
            {
                if(value <0.0 || value > 1.0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.THRESHOLD_MUST_BE_BETWEEN_0_AND_1);
                }
                _reflectance_treshold = value;
                // Assigning a threshold switches Otsu mode off, so the value takes effect. Setting
                // UseOtsu to true afterwards keeps the stored threshold but ignores it.
                this.UseOtsu = false;
            }
        }

        public bool UseOtsu
        {
            get
            {
                return _use_otsu;
            }
            set
            {
                _use_otsu = value;
            }
        }

        public ProcessTargetSegmentByReflectance(double reflectance_threshold)
        {
            this.ReflectanceThreshold = reflectance_threshold;
            this.UseOtsu = false;
        }

        public ProcessTargetSegmentByReflectance()
        {
            this.UseOtsu = true;
        }

        public Action<Target> CreateTargetProcessingAction()
        {
            // The mode is fixed when the action is built, but in threshold mode the value is read
            // each time the action runs.
            if (this.UseOtsu)
            {
                Action<Target> action = (t) =>
                {
                    t.SegmentByReflectance();
                };

                return action;
            }
            else
            {
                Action<Target> action = (t) =>
                {
                    t.SegmentByReflectance(this.ReflectanceThreshold);
                };

                return action;
            }

        }

        /// <summary>
        /// The clone starts in Otsu mode from the parameterless constructor. It copies the
        /// threshold and turns Otsu off only when this command uses a fixed threshold, so an Otsu
        /// clone has threshold 0.
        /// </summary>
        public IProcessTargetCommand DeepClone()
        {
            bool isOtsu = this._use_otsu;
            ProcessTargetSegmentByReflectance clone = new ProcessTargetSegmentByReflectance();
            if (!isOtsu)
            {
                clone._reflectance_treshold = (this._reflectance_treshold);
                clone.UseOtsu = (false);
            }
            return clone;
        }
    }
}
