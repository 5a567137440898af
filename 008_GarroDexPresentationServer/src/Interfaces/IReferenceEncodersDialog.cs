/*
 * Dialog contract for referencing encoders. Callers mark encoders by id, set their warnings and
 * angles, and report probe, turner, probe diameter and working-volume limit state.
 * AreAllEncodersReferenced lets them query completion.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GarroDex.Presentation.Server.Interfaces
{
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public interface IReferenceEncodersDialog : IDialog
    {
        event EventHandler<string> EncodersAllReferenced;
        /// <summary>
        /// Omitting isEncoderReferenced passes true.
        /// </summary>
        void ReferenceEncoder(int encoderId, bool isEncoderReferenced = true);

        /// <summary>
        /// Omitted warning flags are passed as false.
        /// </summary>
        void SetEncoderWarnings(int encoderId, bool hasEndStopWarning = false, bool hasStressWarning = false);

        void UpdateEncodersAngles(int[] encodersAngles);

        void SetIProbeStatus(ProbeStatus status);

        void SetWorkingVolumeLimitWarning(bool enabled);

        void SetProbeDiameter(double diameter);

        bool AreAllEncodersReferenced();

        void SetTurnerStatus(TurnerStatus status);
    }
}
