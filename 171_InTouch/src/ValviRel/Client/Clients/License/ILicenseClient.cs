using System.Threading.Tasks;
using InTouch.DTO;

namespace InTouch.Client.Clients.License
{
	/// <summary>
	/// Both calls ask the remote license service and complete asynchronously.
	/// </summary>
	public interface ILicenseClient
    {
		/// <summary>
		/// Request licenses refresh at service
		/// </summary>
		Task<bool> RequestLicensesRefresh();
	    
		/// <summary>
		/// Checks license status at service
		/// </summary>
		Task<CheckLicenseStatus> CheckLicenseStatus();
	}
}
