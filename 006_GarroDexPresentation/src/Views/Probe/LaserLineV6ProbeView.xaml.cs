using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class LaserLineV6ProbeView : UserControl
    {
        public LaserLineV6ProbeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The value the user picks from the list goes to the probe through the command in the
        /// list's Tag; the selections the bindings make do not.
        /// </summary>
        private void OnPicked(object sender, EventArgs e)
        {
            var comboBox = (ComboBox)sender;
            if (comboBox.SelectedItem != null)
            {
                (comboBox.Tag as ICommand)?.Execute(comboBox.SelectedItem);
            }
        }
    }
}
