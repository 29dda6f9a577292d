using System.Collections.Generic;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using Xunit;

namespace VMAppCore.Tests
{
	public class MultiBodyCalculationTests
	{
		// Two bodies of 2 kg at x=0 and x=2 m, each with unit inertia about its centre.
		private static bool Combine(List<Unit> src, List<Unit> dst, VectorBase target, double firstMass, ref MultiBodyCalculation.BodyInf inf)
		{
			var positions = new List<VectorBase> { new Vector(0, 0, 0), new Vector(2, 0, 0) };
			var tensors = new List<OMatrix> { new OMatrix(), new OMatrix() };
			var masses = new List<double> { firstMass, 2.0 };
			// The 2 is the body count, matching the lists above.
			return MultiBodyCalculation.GetTotalMassInertia(positions, tensors, masses, src, dst, 2, target, ref inf);
		}

		[Fact]
		public void TotalMassCentreAndInertiaAboutTarget()
		{
			var inf = new MultiBodyCalculation.BodyInf(0.0);
			Assert.True(Combine(null, null, new Vector(1, 0, 0), 2.0, ref inf));
			Assert.Equal(4.0, inf.mass, 9);
			Assert.Equal(new[] { 1.0, 0.0, 0.0 }, inf.position);
			// Total mass 4 sits at x=1, one metre from each body. Ixx = 1+1 = 2, and Iyy = Izz =
			// 2*(1 + 2*1²) = 6.
			Assert.Equal(new[] { 2.0, 6.0, 6.0, 0.0, 0.0, 0.0 }, inf.Inertia);
		}

		[Fact]
		public void UnitsAreConvertedPerBody()
		{
			// into grams and millimetres
			var si = new Unit();
			// Mass 4 kg becomes 4000 g and position 1 m becomes 1000 mm. Inertia scales by 1e3 *
			// 1e6, so 2 becomes 2e9. The target is given in destination units.
			var gmm = new Unit(0.001, 0.001, 1.0);
			var inf = new MultiBodyCalculation.BodyInf(0.0);
			Assert.True(Combine(new List<Unit> { si, si }, new List<Unit> { gmm, gmm }, new Vector(1000, 0, 0), 2.0, ref inf));
			Assert.Equal(4000.0, inf.mass, 6);
			Assert.Equal(1000.0, inf.position[0], 6);
			Assert.Equal(2e9, inf.Inertia[0], 0);
			Assert.Equal(6e9, inf.Inertia[1], 0);
			Assert.Equal(6e9, inf.Inertia[2], 0);
		}

		[Fact]
		public void NegativeMassIsRejected()
		{
			var inf = new MultiBodyCalculation.BodyInf(0.0);
			// A negative mass makes the call return false.
			Assert.False(Combine(null, null, new Vector(), -1.0, ref inf));
		}
	}
}
