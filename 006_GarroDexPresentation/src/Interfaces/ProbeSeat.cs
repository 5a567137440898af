namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Which way to turn the handle and insert the probe into.
    /// </summary>
    public enum ProbeSeat
    {
        /// <summary>
        /// None 
        /// </summary>
        None = 0,
        /// <summary>
        /// Front 
        /// </summary>
        Front = 1,
        /// <summary>
        /// Top 
        /// </summary>
        Top = 2,
    }
}
