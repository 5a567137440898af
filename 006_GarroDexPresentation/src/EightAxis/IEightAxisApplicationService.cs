/*
 * Contract for an eight-axis device feature. Callers read status, serial, firmware and accuracy
 * data, toggle the laser line probe and axis modes, and manage stored compensation records, all
 * through Task-returning calls. Events report position updates and disconnection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarroDex.Presentation.EightAxis
{
    /// <summary>
    /// Service responsible to interact with eight axis feature
    /// </summary>
	public interface IEightAxisApplicationService
	{
        event EventHandler<PositionUpdateEventArgs> PositionUpdated;
        event EventHandler Disconnected;
        
        string DeviceSerialNumber { get; }
                        		

		Task<bool> IsLaserLineProbeEnabled();
		Task<bool> EnableLaserLineProbe(bool enabled);

		Task<ProbeDto> GetActiveProbe();

		Task<String> GetSerialNumber();
		Task<String> GetFirmwareVersion();
		Task<float> GetAccuracySpec();

		Task<bool> IsAvailableAsync();
        Task<bool> IsEnabledAsync();

		Task EnableAsync(bool value);
        Task EnableTransformationAsync(bool value);
        Task EnableExternalAxisUpdatesAsync(bool value);

		Task SetCompensationAsync(CompensationDto compensation);
		/// <summary>
		/// Set and Save both take a whole CompensationDto, while Delete names a record by its int
		/// id alone.
		/// </summary>
		Task SaveCompensationAsync(CompensationDto compensation);
		Task<CompensationDto> GetActiveCompensationAsync();
		Task<IEnumerable<CompensationDto>> GetCompensationsAsync();
		Task DeleteCompensationAsync(int id);
	}
}
