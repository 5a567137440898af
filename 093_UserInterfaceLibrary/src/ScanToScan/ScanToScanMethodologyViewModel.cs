/*
 * A view model that exposes a swappable user control for a scan-to-scan method's parameters,
 * together with an attribute subclass that passes a localised resource key to its base class.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using UserInterfaceLibrary.MVVMComponents;

namespace UserInterfaceLibrary.ScanToScan
{
    public class ScanToScanMethodologyViewModel : ViewModel
    {
        private IDictionary<string, Type> _name_to_control_map;
        private KeyValuePair<string, Type> _selected_item;

        private UserControl _parameters_control;
        public UserControl ParametersControl
        {
            get
            {
                return _parameters_control;
            }
            set
            {
                // Compares by reference, so assigning the control that is already set raises no
                // notification.
                if (_parameters_control != value)
                {
                    _parameters_control = value;
                    base.notifyPropertyChanged(nameof(ParametersControl));
                }
            }
        }

        public ScanToScanMethodologyViewModel() : base(false) 
        { 
        }   
    }

    internal class UILibScanToScanControlAttribute : BaseScanToScanControlAttribute
    {
        public override string MethodName => throw new NotImplementedException();

        /// <summary>
        /// Only the resource key is forwarded; the attribute stores nothing itself.
        /// </summary>
        internal UILibScanToScanControlAttribute(string localised_resource) : base(localised_resource)
        {
        }
    }

}
