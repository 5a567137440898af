#pragma warning disable CS1591

namespace Vision.CameraCalibrator {
    public class App : global::GarviTor.WPF.GarviTorApp {
        
        private bool _contentLoaded;
        
        private static readonly CalibratorAppInfo s_AppInfo = new CalibratorAppInfo();
        
        public App() : 
                base(((global::GarviTor.WPF.GarviTorWindowsAppInfo)(s_AppInfo))) {
            global::GarviTor.WPF.Styles.SkinResourceDictionary.SelectedSkin = global::GarviTor.WPF.Styles.SkinResourceDictionary.Skin.Light;
            global::Utilities.ProductTerminologies.CompanyLongName = "GarviTor Ltd";
            global::Utilities.ProductTerminologies.CompanyShortName = "GarviTor Ltd";
            global::Utilities.ProductTerminologies.SoftwareName = Vision.CameraCalibrator.App.s_AppInfo.ApplicationScreenTitle;
        }
        
        protected override void OnStartup(global::System.Windows.StartupEventArgs e) {
            base.OnStartup(e);
            string projectFile = "";
            if (((e.Args.Length > 0) 
                        && (e.Args[0] != null))) {
                projectFile = e.Args[0];
            }
            global::Vision.CameraCalibrator.Views.CalibratorMainView view = new global::Vision.CameraCalibrator.Views.CalibratorMainView(projectFile);
            view.ShowDialog();
            this.Shutdown();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/app.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\App.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.STAThreadAttribute()]
        public static void Main() {
            Vision.CameraCalibrator.App app = new Vision.CameraCalibrator.App();
            app.InitializeComponent();
            app.Run();
        }
    }
    
    internal class CalibratorAppInfo : global::GarviTor.WPF.GarviTorWindowsAppInfo {
        
        public override string ApplicationScreenTitle {
            get {
                return "Vision Camera Calibrator";
            }
        }
        
        public override string ApplicationFolderPaths {
            get {
                return global::Vision.CameraCalibrator.Common.VisionCalibratorToolInfo.ProgramDataSubFolder;
            }
        }
        
        public override string ExceptionLogPrefix {
            get {
                return "Vision Camera Calibrator";
            }
        }
        
        public override string DialogueTitle {
            get {
                return "Vision Camera Calibrator";
            }
        }
    }
}

namespace Vision.CameraCalibrator.Views {
    
    
    /// <summary>
    /// CalibratorMainView
    /// </summary>
    public class CalibratorMainView : global::System.Windows.Window, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public CalibratorMainView(string projectFile) {
            this.InitializeComponent();
            this.DataContext = new global::Vision.CameraCalibrator.ViewModels.CalibratorMainViewModel(projectFile);
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/views/calibratormainview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\CalibratorMainView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    
    /// <summary>
    /// InformationPanelView
    /// </summary>
    public class InformationPanelView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public InformationPanelView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/views/informationpanelview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\InformationPanelView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    
    /// <summary>
    /// LensScatterView
    /// </summary>
    public class LensScatterView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public LensScatterView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/views/lensscatterview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\LensScatterView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    
    /// <summary>
    /// MainTabbedSectionView
    /// </summary>
    public class MainTabbedSectionView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public MainTabbedSectionView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/views/maintabbedsectionview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\MainTabbedSectionView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        internal global::System.Delegate _CreateDelegate(global::System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    
    /// <summary>
    /// PhotoImagesView
    /// </summary>
    public class PhotoImagesView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public PhotoImagesView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/views/photoimagesview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\PhotoImagesView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    
    /// <summary>
    /// SelectedPointsView
    /// </summary>
    public class SelectedPointsView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        #line 35 "..\..\..\..\Views\SelectedPointsView.xaml"
        internal global::GarviTor.WPF.ControlExtensions.ScrollingDataGrid PointsDataGrid;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public SelectedPointsView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/views/selectedpointsview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\SelectedPointsView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.PointsDataGrid = ((GarviTor.WPF.ControlExtensions.ScrollingDataGrid)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
    
    /// <summary>
    /// SettingsPanelView
    /// </summary>
    public class SettingsPanelView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public SettingsPanelView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/views/settingspanelview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\SettingsPanelView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
    
    /// <summary>
    /// ThreeDScanView
    /// </summary>
    public class ThreeDScanView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public ThreeDScanView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Vision.CameraCalibrator;component/views/threedscanview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\ThreeDScanView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "8.0.4.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore CS1591
