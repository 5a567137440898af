namespace GarviTor.Licensing.Utilities
{
    /// <summary>
    /// The licence identity of one application: its title and the products that licence it.
    /// Each tool hands an instance to its licensed base class.
    /// </summary>
    public abstract class ApplicationLicenceInfo
    {
        public abstract string ApplicationTitle { get; }

        public abstract WibuLicensing.Product WibuProduct { get; }

        public abstract VelnonorLicensing.ProductDescription VelnonorProductDescription { get; }
    }
}
