using System;
using System.Windows.Controls;
using System.Windows.Input;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels.Probe;

namespace GarroDex.Presentation.Views.Probe
{
    public partial class LlpSettingsListView : UserControl
    {
        public LlpSettingsListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A setting the user picks goes to the scanner through the model's command, which makes
        /// it current; the first selection, which the binding makes, does not.
        /// </summary>
        private void OnSettingSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0 && e.AddedItems.Count > 0)
            {
                (DataContext as LlpSettingsListViewModel)?.SelectedSettingChangedCommand.Execute((ILlpSettingViewModel)e.AddedItems[0]);
            }
        }

        /// <summary>
        /// The value the user picks from the list goes to the scanner through the command in the
        /// list's Tag; the selections the bindings make when the current setting changes do not.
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
