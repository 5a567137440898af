/*
 * Backs a WPF panel for choosing a scanner type and mount type, and for entering mount offsets or
 * monopod height. Changing the scanner type rewrites the shared information text and sets or
 * clears the first button of the shared TwoButtonSettings. UpdateOptions recomputes which mount
 * controls are enabled or visible and raises change notifications for them. Offset and height
 * getters read as zero unless the mount type matches, so SelectedMountDetails only carries values
 * that apply to the chosen mount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using GarviTor.General.Extensions;
using GarviTor.Hardware.Mounts;
using GarviTor.Spatial;
using GarviTor.Tools.AdjustToControl.Common.FileHandling;
using GarviTor.Types;
using GarviTor.Utilities.WPF.ViewModels;
using GarviTor.WPF.MVVMComponents;

namespace GarviTor.Tools.A2CViewer.ViewModels
{
    internal class A2CViewerScannerViewModel : ViewModel
    {
        private static readonly string s_MatchButtonText = "Match Points";
        private readonly InformationSettings m_SetInformationText;
        private readonly TwoButtonSettings m_ButtonSettings;
        private static readonly string s_InformationTextWithScannerDefined = $"Ensure the options are as required and then click {s_MatchButtonText} to continue.";
        private static readonly string s_InformationTextWithScannerUndefined = "Please select the Scanner Type and ensure the options are as required.";

        public ScannerType ScannerType
        {
            get => m_ScannerType;
            set
            {
                if (m_ScannerType != value)
                {
                    m_ScannerType = value;
                    UpdateOptions();

                    // Undefined removes the first button, so matching cannot start until a real
                    // scanner is chosen.
                    if (m_ScannerType == ScannerType.Undefined)
                    {
                        m_SetInformationText.InformationText = s_InformationTextWithScannerUndefined;
                        m_ButtonSettings.ClearButton1();
                    }
                    else
                    {
                        m_SetInformationText.InformationText = s_InformationTextWithScannerDefined;
                        // The button runs the callback given to the constructor.
                        m_ButtonSettings.SetButton1(s_MatchButtonText, m_OnScannerConfigured);
                    }

                    // Raised so bindings to the description string refresh when the enum is set
                    // directly.
                    NotifyPropertyChanged(nameof(SelectedScannerType));
                }
            }
        }

        public string SelectedScannerType
        {
            get => ScannerType.Description();
            set
            {
                // Starts as Undefined, and the ref call may overwrite it from the description.
                // Assigning through ScannerType runs the setter's checks and side effects.
                ScannerType scanner = ScannerType.Undefined;
                value.EnumValueFromDescription(ref scanner);
                ScannerType = scanner;

                NotifyPropertyChanged(nameof(SelectedScannerType));

            }
        }

        public string SelectedMountType
        {
            // Only Orbis and HorizonXT show the stored mount. Other scanners show Undefined, but
            // MountType itself keeps its value.
            get => IsOrbisOrHorizon ? MountType.Description() : MountType.Undefined.Description();
            set
            {
                MountType mount = MountType.Undefined;
                value.EnumValueFromDescription(ref mount);
                MountType = mount;

                NotifyPropertyChanged(nameof(SelectedMountType));
                // Needed so the offset or monopod controls appear or hide for the new mount.
                UpdateOptions();
            }
        }

        /// <summary>
        /// The setter is private. It changes only through SelectedMountType or the constructor, and
        /// neither path calls UpdateOptions by itself.
        /// </summary>
        public MountType MountType { get; private set; } = MountDetails.DefaultMountType;

        public IEnumerable<string> ScannerTypeOptions { get; private set; } = ((ScannerType[])Enum.GetValues(typeof(ScannerType))).Select((ScannerType o) => o.Description());

        public IEnumerable<string> MountTypeOptions { get; private set; } = ((MountType[])Enum.GetValues(typeof(MountType))).Select((MountType o) => o.Description());
        /// <summary>
        /// A single-entry list that feeds the fixed-mount control shown for scanners other than
        /// Orbis and HorizonXT.
        /// </summary>
        public List<string> FixedMountOptions { get; set; } = new List<string> { FixedMountType };

        public bool MountTypeEnabled { get; set; }

        // Optional Mount types
        public Visibility MonopodHeightVisibility { get; set; }
        public Visibility CustomOffsetsVisibility { get; set; }

        // Non optional mount types
        public Visibility FixedMountVisibility { get; set; }

        // All mount types.
        public Visibility MountTypeVisibility { get; set; }
        /// <summary>
        /// Static, so every instance shares it. Static initialisers run before instance field
        /// initialisers, so FixedMountOptions sees this value.
        /// </summary>
        public static string FixedMountType { get; set; } = MountType.Default.Description();

        private ScannerType m_ScannerType = MountDetails.DefaultScannerType;
        private double m_XOffset = 0.0;
        private double m_YOffset = 0.0;
        private double m_ZOffset = 0.0;
        private double m_MonopodHeight = 0.0;

        private readonly Action m_OnScannerConfigured;

        public double MonopodHeight
        {
            // The backing value is kept while another mount is selected, so switching back to
            // Monopod restores it.
            get => MountType == MountType.Monopod ? m_MonopodHeight : 0;
            set
            {
                m_MonopodHeight = value;
                NotifyPropertyChanged(nameof(MonopodHeight));
            }
        }

        public double XOffset
        {
            // Same rule as MonopodHeight, but for the Custom mount. Each offset reads as zero
            // otherwise.
            get => MountType == MountType.Custom ? m_XOffset : 0;
            set
            {
                m_XOffset = value;
                NotifyPropertyChanged(nameof(XOffset));
            }
        }

        public double YOffset
        {
            get => MountType == MountType.Custom ? m_YOffset : 0;
            set
            {
                m_YOffset = value;
                NotifyPropertyChanged(nameof(YOffset));
            }
        }

        public double ZOffset
        {
            get => MountType == MountType.Custom ? m_ZOffset : 0;
            set
            {
                m_ZOffset = value;
                NotifyPropertyChanged(nameof(ZOffset));
            }
        }

        /// <summary>
        /// Built from the gated getters. For example, Custom with an X offset of 1.5 gives (1.5, 0,
        /// 0), while any non-Custom mount gives (0, 0, 0).
        /// </summary>
        public GeoXYZDataPoint CustomOffsets => new GeoXYZDataPoint(XOffset, YOffset, ZOffset);
     
        private bool IsOrbisOrHorizon => ScannerType == ScannerType.Orbis || ScannerType == ScannerType.HorizonXT;

        /// <summary>
        /// A new snapshot is built on each read, so later edits do not change an instance already
        /// handed out.
        /// </summary>
        public MountDetails SelectedMountDetails => new MountDetails
        {
            ScannerType = ScannerType,
            MountType = MountType,
            MonopodHeight = MonopodHeight,
            ScannerOffset = CustomOffsets
        };

       /// <summary>
       /// With null launch details, UpdateOptions is not run here. The visibility properties keep
       /// their default values until the scanner type changes.
       /// </summary>
       public A2CViewerScannerViewModel(A2CLauncherFile launchDetails, InformationSettings informationSettings, TwoButtonSettings buttonSettings, Action onScannerConfigured)
        {
            m_SetInformationText = informationSettings;
            m_ButtonSettings = buttonSettings;
            m_OnScannerConfigured = onScannerConfigured;

            if (launchDetails != null)
            {
                // If the launch value equals the current default scanner, the setter does nothing,
                // so the information text and button stay as passed in.
                ScannerType = launchDetails.Options.ScannerType;
                MountType = launchDetails.Options.MountType;

                // Fields are written directly to skip per-property notifications. A null option
                // leaves the value at zero, and the single UpdateOptions call below notifies for
                // all of them.
                if (launchDetails.Options.ScannerCustomXOffset != null)
                    m_XOffset = launchDetails.Options.ScannerCustomXOffset.Value;

                if (launchDetails.Options.ScannerCustomYOffset != null)
                    m_YOffset = launchDetails.Options.ScannerCustomYOffset.Value;

                if (launchDetails.Options.ScannerCustomZOffset != null)
                    m_ZOffset = launchDetails.Options.ScannerCustomZOffset.Value;

                if (launchDetails.Options.MonopodHeight != null)
                    m_MonopodHeight = launchDetails.Options.MonopodHeight.Value;

                UpdateOptions();
            }
        }

        /// <summary>
        /// Starts from the fixed-mount layout and then switches to the selectable layout for Orbis
        /// or HorizonXT. Hidden keeps a control's layout space, while Collapsed removes it.
        /// </summary>
        private void UpdateOptions()
        {
            MountTypeEnabled = false;
            MonopodHeightVisibility = Visibility.Hidden;
            CustomOffsetsVisibility = Visibility.Hidden;
            FixedMountVisibility = Visibility.Visible;
            MountTypeVisibility = Visibility.Collapsed;

            if (IsOrbisOrHorizon)
            {
                MountTypeEnabled = true;
                FixedMountVisibility = Visibility.Collapsed;
                MountTypeVisibility = Visibility.Visible;

                // At most one of the custom offsets or the monopod height becomes visible. Other
                // mounts show neither.
                if (MountType == MountType.Custom)
                    CustomOffsetsVisibility = Visibility.Visible;
                else if (MountType == MountType.Monopod)
                    MonopodHeightVisibility = Visibility.Visible;
            }

            NotifyPropertyChanged(nameof(MonopodHeightVisibility));
            NotifyPropertyChanged(nameof(CustomOffsetsVisibility));
            NotifyPropertyChanged(nameof(MountTypeEnabled));
            NotifyPropertyChanged(nameof(FixedMountVisibility));
            NotifyPropertyChanged(nameof(MountTypeVisibility));
            // The values are notified too, because their getters depend on MountType and may now
            // return zero or the stored value.
            NotifyPropertyChanged(nameof(MonopodHeight));
            NotifyPropertyChanged(nameof(XOffset));
            NotifyPropertyChanged(nameof(YOffset));
            NotifyPropertyChanged(nameof(ZOffset));
            NotifyPropertyChanged(nameof(MountType));
        }
    }
}
