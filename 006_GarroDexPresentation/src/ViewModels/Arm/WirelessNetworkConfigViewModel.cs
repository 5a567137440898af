/*
 * Runs the three-step wireless wizard (configuration, network search, authentication) as a
 * conductor that shows one child view model at a time. StartConfiguration opens the first step.
 * After that the children move between steps by publishing messages that this class handles while
 * it is active and subscribed. Each child is created once by the factory and reused, and each step
 * is handed the results of the earlier ones. Closing any child closes the whole wizard, and
 * closing the wizard drops all children so the next run starts over.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Caliburn.Micro;
using Velnonor.Ux.ViewModels;
using GarroDex.Interfaces;
using GarroDex.Presentation.Messages;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Factories;
using GarroDex.Presentation.Core.ViewModels;

namespace GarroDex.Presentation.ViewModels.Arm
{
	public class WirelessNetworkConfigViewModel
		: ConductorViewModel,
		INetworkConfigViewModel,
		IHandle<WirelessConfigurationMoveToConfigurationMessage>,
		IHandle<WirelessConfigurationMoveToSearchNetworkMessage>,
		IHandle<WirelessConfigurationMoveToAuthenticationMessage>
	{
		private readonly IViewModelsFactory _viewModelsFactory;
		private readonly IEventAggregator _eventAggregator;
		private INetworkConfigurationUsbDevice _device;

		public WirelessNetworkConfigViewModel(IViewModelsFactory viewModelsFactory, IEventAggregator eventAggregator)
		{
			_viewModelsFactory = viewModelsFactory;
			_eventAggregator = eventAggregator;
			Title = Properties.Resources.WirelessNetworkConfigTitle;
			// Indexes 0, 1 and 2 match the configuration, search and authentication steps, and the
			// Activate methods set these flags by position.
			Steps = new ObservableCollection<ProcessPhaseItemViewModel>
			{
				new ProcessPhaseItemViewModel { Description = Properties.Resources.WirelessConfigurationPhase, IsSelected = true},
				new ProcessPhaseItemViewModel { Description = Properties.Resources.WirelessSearchNetworkPhase, IsSelected = false},
				new ProcessPhaseItemViewModel { Description = Properties.Resources.WirelessAuthenticationPhase, IsSelected = false}
			};
		}

		public string DeviceSerialNumber => _device != null ? _device.SerialNumber : string.Empty;

		public ObservableCollection<ProcessPhaseItemViewModel> Steps { get; set; }

		public IWirelessConfiguration ConfigurationViewModel { get; protected set; }

		public IWirelessSearchNetwork SearchNetworkViewModel { get; protected set; }
		public IWirelessAuthentication AuthenticationViewModel { get; protected set; }

		/// <summary>
		/// Returns false if the configuration step could not start, in which case no child is
		/// activated.
		/// </summary>
		public async Task<bool> StartConfiguration(INetworkConfigurationUsbDevice device)
		{
			_device = device;
			return await ActivateConfigurationStep();
		}

		/// <summary>
		/// The result is discarded. A failed start leaves the current item unchanged.
		/// </summary>
		public async void Handle(WirelessConfigurationMoveToConfigurationMessage message)
		{
			await ActivateConfigurationStep();
		}

		public void Handle(WirelessConfigurationMoveToSearchNetworkMessage message)
		{
			ActivateSearchNetworkStep();
		}

		public void Handle(WirelessConfigurationMoveToAuthenticationMessage message)
		{
			ActivateAuthenticationStep();
		}

		/// <summary>
		/// A child whose StartConfiguration fails is discarded, so ConfigurationViewModel stays
		/// null and the next call builds and starts a new one. A child that already exists is
		/// reactivated without reloading from the device.
		/// </summary>
		private async Task<bool> ActivateConfigurationStep()
		{
			if (ConfigurationViewModel == null)
			{
				var auxConfigurationViewModel = _viewModelsFactory.GetInstance<WirelessConfigurationViewModel, IWirelessConfiguration>();

				if (!await auxConfigurationViewModel.StartConfiguration(_device))
				{
					return false;
				}

				// The close handler is attached only after a successful start.
				auxConfigurationViewModel.Deactivated += OnConfigurationViewModelDeactivated;
				ConfigurationViewModel = auxConfigurationViewModel;
			}

			Steps[0].IsSelected = true;
			Steps[1].IsSelected = false;
			Steps[2].IsSelected = false;
			ActivateItem(ConfigurationViewModel);
			return true;
		}

		private void ActivateSearchNetworkStep()
		{
			if (SearchNetworkViewModel == null)
			{
				SearchNetworkViewModel = _viewModelsFactory.GetInstance<WirelessSearchNetworkViewModel, IWirelessSearchNetwork>();
				SearchNetworkViewModel.Deactivated += OnConfigurationViewModelDeactivated;
				SearchNetworkViewModel.StartConfiguration(_device);
			}

			Steps[0].IsSelected = false;
			Steps[1].IsSelected = true;
			Steps[2].IsSelected = false;
			// Needs ConfigurationViewModel to be set. The search step gets the committed settings
			// each time it is shown.
			SearchNetworkViewModel.PreviousSelectedNetworkSSID = ConfigurationViewModel.SelectedNetworkSSID;
			SearchNetworkViewModel.NetworkConfiguration = ConfigurationViewModel.NetworkConfigurations;
			ActivateItem(SearchNetworkViewModel);
		}

		private void ActivateAuthenticationStep()
		{
			if (AuthenticationViewModel == null)
			{
				AuthenticationViewModel = _viewModelsFactory.GetInstance<WirelessAuthenticationViewModel, IWirelessAuthentication>();
				AuthenticationViewModel.Deactivated += OnConfigurationViewModelDeactivated;
				AuthenticationViewModel.StartConfiguration(_device);
			}

			Steps[0].IsSelected = false;
			Steps[1].IsSelected = false;
			Steps[2].IsSelected = true;
			// Called on every visit, so the authentication step works on the network most recently
			// picked in the search step.
			AuthenticationViewModel.StartAuthentication(SearchNetworkViewModel.SelectedNetwork, ConfigurationViewModel.NetworkConfigurations);
			ActivateItem(AuthenticationViewModel);
		}

		/// <summary>
		/// Shared by all three children. Deactivation without closing, as in switching steps, is
		/// ignored.
		/// </summary>
		private void OnConfigurationViewModelDeactivated(object sender, DeactivationEventArgs e)
		{
			if (e.WasClosed)
			{
				Close();
			}
		}

		protected override void OnActivate()
		{
			// Messages are handled only while the wizard is active.
			_eventAggregator.Subscribe(this);
			base.OnActivate();
		}

		protected override void OnDeactivate(bool close)
		{
			_eventAggregator.Unsubscribe(this);

			// Detaching handlers and clearing the references makes the next StartConfiguration
			// create fresh children.
			if (close)
			{
				if (ConfigurationViewModel != null)
				{
					ConfigurationViewModel.Deactivated -= OnConfigurationViewModelDeactivated;
					ConfigurationViewModel = null;
				}

				if (SearchNetworkViewModel != null)
				{
					SearchNetworkViewModel.Deactivated -= OnConfigurationViewModelDeactivated;
					SearchNetworkViewModel = null;
				}

				if (AuthenticationViewModel != null)
				{
					AuthenticationViewModel.Deactivated -= OnConfigurationViewModelDeactivated;
					AuthenticationViewModel = null;
				}
			}

			base.OnDeactivate(close);
		}
	}
}
