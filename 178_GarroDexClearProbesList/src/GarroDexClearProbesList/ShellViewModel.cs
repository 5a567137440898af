/*
 * Drives the single-window flow of connecting to the driver server, finding the first device and
 * clearing its probe list. Connect and ClearList disable the view, run the blocking driver calls
 * on the thread pool, and re-enable the view in finally on every path. GoToState is the one place
 * that sets the button flags and status text, and entering Disconnected also disconnects and drops
 * the manager and factory. Messages go to the view through IShellView, so the attached view must
 * implement it.
 */
using Caliburn.Micro;
using GarroDex;
using GarroDex.Interfaces;
using Serilog;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace GarroDexClearProbesList
{
    public class ShellViewModel : Screen, IShell
    {
        private bool _viewEnabled;
        private IGarroDex _garroDex;
        private bool _showConnect;
        private bool _showClear;
        private GarroDexInterfaceFactory _garroDexFactory;
        private IGarroDexManager _garroDexManager;
        private State _state;

        public string Title => "Clear Probes List";

        public bool ShowConnect
        {
            get => _showConnect;
            // Set raises a change notification only when the value differs, which updates bindings
            // to this flag.
            private set { Set(ref _showConnect, value); }
        }
        
        public bool ShowClear
        {
            get => _showClear;
            private set { Set(ref _showClear, value); }
        }

        public bool ViewEnabled
        {
            get => _viewEnabled;
            private set { Set(ref _viewEnabled, value); }
        }

        public async Task Connect()
        {
            // Disabling first stops a second Connect or Clear from starting while this one is
            // running.
            ViewEnabled = false;
            try
            {
                GoToState(State.Connecting);
                Log.Information("Connecting to ATL Server");

                _garroDexFactory = new GarroDexInterfaceFactory();
                _garroDexManager = _garroDexFactory.CreateIGarroDexManager();
                // Task.Run keeps the UI thread free during the blocking connect; any code other
                // than Success is treated as failure.
                var ret = await Task.Run(() => _garroDexManager.Connect());
                if (ret != VelnonorReturnCode.Success)
                {
                    GoToState(State.Disconnected);
                    Log.Information("Unable to connect to ATL Server");
                    ShowMessageDialog("Unable to connect to ATL Server.");
                    return;
                }
                Log.Information("Connected to ATL Server {version}", _garroDexManager.GetGarroDexDriverVersion());

                GoToState(State.SearchingGarroDex);
                Log.Information("Searching GarroDex");
                _garroDex = await GetFirstDetectedGarroDex();
                // A null device and a blank serial number are both treated as not found.
                if (_garroDex == null || string.IsNullOrWhiteSpace(_garroDex.SerialNumber))
                {
                    GoToState(State.Disconnected);
                    Log.Information("GarroDex not found");
                    ShowMessageDialog("GarroDex not found.");
                    return;
                }
                
                GoToState(State.Connected);
                ShowMessage("Click clear to delete GarroDex probe information");
                Log.Information("Connected to {GarroDex}", _garroDex.SerialNumber);
            }
            catch (Exception ex)
            {
                // Going to Disconnected also tears down any half-made connection, so the next
                // Connect starts from a fresh factory and manager.
                GoToState(State.Disconnected);
                Log.Error(ex, "An error occurred connecting to ATL server");
                ShowMessageDialog("An error occurred connecting to ATL server. Please try again.");
            }
            finally
            {
                ViewEnabled = true;
            }
        }

        public async Task ClearList()
        {
            ViewEnabled = false;
            try
            {
                GoToState(State.ClearingProbes);
                Log.Information("Clearing probes list");

                // Reachable only from Connected, because the Clear button is visible only in that
                // state, and Connect sets _garroDex before entering it.
                bool clear = await Task.Run(() => _garroDex.ClearProbesFile());
                // A false result keeps the Connected state, so the user can try Clear again
                // without reconnecting.
                if (!clear)
                {
                    GoToState(State.Connected);
                    Log.Information("Unable to clear probe information");
                    ShowMessageDialog("Unable to clear probe information.");
                    return;
                }

                Log.Information("Probe information cleared successfully");
                ShowMessageDialog("Probe information cleared successfully. Please reboot GarroDex.");
                // Closing the screen runs OnDeactivate, which moves to Disconnected and so
                // disconnects from the server.
                TryClose();
            }
            catch (Exception ex)
            {
                GoToState(State.Connected);
                Log.Error(ex, "An error occurred clearing the probes list");
                ShowMessageDialog("An error occurred clearing the probes list. Please try again.");
            }
            finally
            {
                ViewEnabled = true;
            }
        }

        protected override void OnActivate()
        {
            // Sets the starting view; the manager is still null here, so Disconnected only sets
            // the flags and status.
            ViewEnabled = true;
            ShowMessage("Click connect to start");
            GoToState(State.Disconnected);
        }

        protected override void OnDeactivate(bool close)
        {
            // The base class runs its deactivation first, then the connection is torn down.
            base.OnDeactivate(close);
            GoToState(State.Disconnected);
        }

        private enum State
        {
            Disconnected,
            Connecting,
            Connected,
            SearchingGarroDex,
            ClearingProbes
        };

        private void GoToState(State state)
        {
            // States only change what they need. Connecting, SearchingGarroDex and ClearingProbes
            // leave button visibility unchanged.
            _state = state;
            switch(_state)
            {
                case State.Disconnected:
                    ShowConnect = true;
                    ShowClear = false;
                    ShowStatus($"Not connected");
                    // Disconnect is called only while the connection still verifies; the manager
                    // and factory are cleared either way so Connect builds new ones.
                    if (_garroDexManager != null)
                    {
                        if (_garroDexManager.VerifyConnection())
                        {
                            _garroDexManager.Disconnect();
                        }
                        _garroDexManager = null;
                        _garroDexFactory = null;
                    }
                    break;
                case State.Connecting:
                    ShowStatus($"Connecting...");
                    break;
                case State.Connected:
                    ShowConnect = false;
                    ShowClear = true;
                    // Relies on _garroDex being set; Connect only enters this state after checking
                    // it.
                    ShowStatus($"Connected to GarroDex {_garroDex.SerialNumber}");
                    break;
                case State.SearchingGarroDex:
                    ShowStatus($"Searching GarroDex...");
                    break;
                case State.ClearingProbes:
                    ShowStatus($"Clearing probe information...");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// These helpers cast the attached view to IShellView, so they expect a view to be attached
        /// that implements it.
        /// </summary>
        private void ShowMessage(string message)
        {
            (GetView() as IShellView).ShowMessage(message);
        }

        private void ShowStatus(string status)
        {
            (GetView() as IShellView).ShowStatusMessage(status);
        }

        private void ShowMessageDialog(string message)
        {
            (GetView() as IShellView).ShowMessageDialog(message);
        }

        private Task<IGarroDex> GetFirstDetectedGarroDex()
        {
            return Task.Run(() =>
            {
                // Polls up to 15 times, one second apart. If the count is first nonzero on the
                // third poll, the loop breaks after two sleeps, about 2 seconds.
                int retries = 0;
                int numberArms = 0;
                while(retries != 15)
                {
                    numberArms = _garroDexManager.GetGarroDexCount();
                    if (numberArms != 0)
                        break;

                    retries++;
                    System.Threading.Thread.Sleep(1000);
                }
                
                // Still zero here only when all 15 polls found no device.
                if (numberArms == 0)
                {
                    return null;
                }

                return _garroDexManager.GetFirstDetectedGarroDex();
            });
        }
    }
}
