using System.ComponentModel;

namespace GarviTor.Hardware.Mounts
{
	/// <summary>
	/// How the scanner was carried: the mount decides the offset from the trajectory to the point
	/// on the ground a static position stands for.
	/// </summary>
	public enum MountType
	{
		[Description("Undefined")] Undefined,
		[Description("Default")] Default,
		[Description("Handheld")] Handheld,
		[Description("Monopod")] Monopod,
		[Description("Custom")] Custom,
	}
}
