namespace Vision.CameraCalibrator.ViewModels {
    /// <summary>
    /// Enumeration of main tabs
    /// </summary>
    public enum TabIndex {
        /// <summary>
        /// Scan Analysis tab
        /// </summary>
        Scan = 0,
        /// <summary>
        /// Photo alignment tab
        /// </summary>
        Photos = 1,
        /// <summary>
        /// Fisheye lens calibration tab
        /// </summary>
        Lens = 2,
        /// <summary>
        /// settings tab
        /// </summary>
        Settings = 3,
        /// <summary>
        /// help tab (info)
        /// </summary>
        Help = 4
    }
}
