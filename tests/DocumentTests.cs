using System.Linq;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using Xunit;

namespace VMAppCore.Tests
{
	public class DocumentTests
	{
		[Fact]
		public void NewAssemblyHoldsGroundGravityAndGeneralConfiguration()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			Assert.IsType<Ground>(doc["Body"].Single());
			Assert.Equal("General", doc.ActiveSimulationConfiguration.ConfigName);
			Assert.Equal(-9.80665, doc.Gravity.Vector.Y, 6);
		}

		[Fact]
		public void NewPartHasLinearStaticConfigurationAndMassDefaults()
		{
			PartDocument doc = TestHost.NewPart();
			Assert.Single(doc.Configurations);
			Assert.Equal(7830.0, doc.MassPropertyInfo.Density.Value, 6);
			Assert.Equal(1.0, doc.MassPropertyInfo.Mass.Value, 6);
			Assert.Equal(new[] { 1.0, 1.0, 1.0, 0.0, 0.0, 0.0 }, doc.MassPropertyInfo.MomentOfInertiaValue);
		}
	}
}
