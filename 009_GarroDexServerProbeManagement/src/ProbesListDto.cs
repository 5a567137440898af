namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// An arm's probe list grouped by kind; custom and SMR probes travel with the intelligent ones.
    /// </summary>
    public class ProbesListDto
    {
        public ProbeDto[] HardProbes { get; set; }
        public ProbeDto[] TouchProbes { get; set; }
        public ProbeDto[] SensorProbes { get; set; }
        public ProbeDto[] IntelligentProbes { get; set; }
        public ProbeDto[] LaserLineProbes { get; set; }
    }
}
