using System;
using System.Collections.Generic;
using GarroDex.Interfaces;

namespace GarroDex.Net
{
    /// <summary>
    /// The calls this class hands to the native driver layer (the_api). Without an arm the driver
    /// carries out no command (false) and returns no reading (the type's default).
    /// </summary>
    internal partial class VelnonorEightAxisImplementer
    {
        public virtual bool EnableTransformation(bool enable)
        {
            return the_api.Command(nameof(EnableTransformation), enable);
        }

        public virtual bool EnableUpdates(bool enable)
        {
            return the_api.Command(nameof(EnableUpdates), enable);
        }

        public virtual List<VelnonorEightAxisCompensation> GetLog()
        {
            List<VelnonorEightAxisCompensation> value;
            the_api.TryRead(nameof(GetLog), out value);
            return value;
        }

        public virtual VelnonorEightAxisParameters GetParameters()
        {
            VelnonorEightAxisParameters value;
            the_api.TryRead(nameof(GetParameters), out value);
            return value;
        }

        public virtual bool IsTransformationEnabled()
        {
            bool value;
            the_api.TryRead(nameof(IsTransformationEnabled), out value);
            return value;
        }

        public virtual bool SetParameters(VelnonorEightAxisParameters parameters)
        {
            return the_api.Command(nameof(SetParameters), parameters);
        }

        /// <summary>
        /// None of this object's native callbacks carries a payload this wrapper decodes, so no
        /// handler is registered.
        /// </summary>
        private void SetupEvents()
        {
        }

        /// <summary>
        /// Lets the driver deliver the callbacks it has queued before the log is read.
        /// </summary>
        private void MessagePump()
        {
            the_api.Command(nameof(MessagePump));
        }

        /// <summary>
        /// The stored turner log of this eight axis; empty when the driver returns none.
        /// </summary>
        private List<Serialization.VelnonorEightAxisCompensation> GetSerializableLog()
        {
            List<Serialization.VelnonorEightAxisCompensation> log;
            the_api.TryRead(nameof(GetSerializableLog), out log, serial_number);
            return log ?? new List<Serialization.VelnonorEightAxisCompensation>();
        }

        private bool SetLog(List<Serialization.VelnonorEightAxisCompensation> log)
        {
            return the_api.Command(nameof(SetLog), serial_number, log);
        }
    }
}
