using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using Xunit;

namespace GarviTor.Core.Tests;

/// <summary>
/// The licence check stays in force: with no licence box (the CodeMeter stand-in) every route
/// through it refuses, with the reason from the licensing resources.
/// </summary>
public class LicensingTests
{
    private sealed class TestToolInfo : ApplicationLicenceInfo
    {
        private readonly WibuLicensing.Product m_Product;

        public TestToolInfo(WibuLicensing.Product product) => m_Product = product;

        public override string ApplicationTitle => "Test Tool";
        public override WibuLicensing.Product WibuProduct => m_Product;
        public override VelnonorLicensing.ProductDescription VelnonorProductDescription => VelnonorLicensing.GetLatestSceneProductDescription();
    }

    private sealed class CountingProcessor : LicensedProcessor<int>
    {
        public int Calls;

        public CountingProcessor() : base(new TestToolInfo(WibuLicensing.Product.DataCleaningTool)) { }

        protected override bool DoProcessing(ref int data, out string errorMessage)
        {
            Calls++;
            errorMessage = "";
            return true;
        }
    }

    [Fact]
    public void UnknownProductCodeIsRefusedBeforeCodeMeterIsAsked()
    {
        Assert.False(LicenceChecks.CheckLicensing(new TestToolInfo((WibuLicensing.Product)12345), AppLicensingProperties.ReleaseDate, out string error));
        Assert.StartsWith("The licensing product", error);
    }

    [Fact]
    public void ClassicAndLicenceServerRoutesAreBothRefused()
    {
        var console = new LicensedConsole(new TestToolInfo(WibuLicensing.Product.Gps_Conversion_Tool));
        string error = "";

        Assert.False(console.CheckLicensing(AppLicensingProperties.ReleaseDate, ref error, true, GarviTor.Licensing.AuthenticatorLicensing.LICENSE_STATUS.PLInvalidLicenceKey));
        Assert.Equal("No valid licence found.", error);
        Assert.False(console.CheckLicensing(AppLicensingProperties.ReleaseDate, ref error, false, GarviTor.Licensing.AuthenticatorLicensing.LICENSE_STATUS.LicenseOK));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void LicensedProcessorDoesNotProcessWithoutLicence()
    {
        var processor = new CountingProcessor();
        int data = 0;
        string error = "";

        Assert.False(processor.DoProcessing("", AppLicensingProperties.ReleaseDate, ref data, ref error));
        Assert.Equal(0, processor.Calls);
        Assert.Equal("Cannot process due to licensing issue: No valid licence found.", error);
    }

    [Fact]
    public void FeatureHandlerRefusesAndGivesNoWarning()
    {
        var handler = new WibuFeatureLicenceHandler(new TestToolInfo(WibuLicensing.Product.AdjustToControl), "");

        Assert.False(handler.IsLicenceValid(out string error, out string warning));
        Assert.Equal("No valid licence found.", error);
        Assert.Equal("", warning);
    }

}
