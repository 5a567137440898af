using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using GarroDex.Presentation.Core.Interfaces;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.ViewModels;
using GarroDex.Presentation.ViewModels.Arm;
using GarroDex.Presentation.ViewModels.Calibration;
using GarroDex.Presentation.ViewModels.Probe;

namespace GarroDex.DialogsHost
{
    /// <summary>
    /// Whether the screens shown in the shell changed the arm, read from what each of them records:
    /// a compensation saved to the arm, the save of a probe or scanner screen (its ProbeAdded or
    /// ProbeEdited), the save of the hardware screen (its loaded model replaced by the saved one),
    /// and the probe list's own changes: a probe detected or the list cleared, and the
    /// ProbeChangedMessage and ProbeRemovedMessage the probes screen handles. Every screen the navigation shows is watched, so the probe editors and
    /// compensations opened from the probes screen count for it.
    /// </summary>
    internal sealed class ArmChanges : IHandle<ProbeChangedMessage>, IHandle<ProbeRemovedMessage>
    {
        private readonly List<IDialog> _watched = new List<IDialog>();
        private readonly List<Func<bool>> _records = new List<Func<bool>>();
        private bool _probeListChanged;

        public ArmChanges(IEventAggregator eventAggregator, NavigationViewModel navigation)
        {
            eventAggregator.Subscribe(this);
            navigation.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(navigation.ActiveItem) && navigation.ActiveItem != null && !_watched.Contains(navigation.ActiveItem))
                {
                    _watched.Add(navigation.ActiveItem);
                    Watch(navigation.ActiveItem);
                }
            };
        }

        public bool Changed => _probeListChanged || _records.Any(changed => changed());

        public void Handle(ProbeChangedMessage message) => _probeListChanged = true;

        public void Handle(ProbeRemovedMessage message) => _probeListChanged = true;

        private void Watch(IDialog dialog)
        {
            switch (dialog)
            {
                case CalibrationBaseViewModel calibration:
                    _records.Add(() => calibration.CompensationSaved);
                    break;
                case ProbeManagementViewModel probes:
                    _records.Add(() => probes.ProbesListChanged);
                    break;
                case IProbeViewModel probe:
                    var saved = false;
                    probe.ProbeAdded += (sender, args) => saved = true;
                    probe.ProbeEdited += (sender, args) => saved = true;
                    _records.Add(() => saved);
                    break;
                case HardwareConfigurationViewModel hardware:
                    var loaded = hardware.OriginalModel;
                    _records.Add(() => !ReferenceEquals(hardware.OriginalModel, loaded));
                    break;
            }
        }
    }
}
