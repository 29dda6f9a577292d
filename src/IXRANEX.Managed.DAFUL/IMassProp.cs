namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Mass properties of a body: centre frame and inertia tensor [xx,yy,zz,yx,zx,zy], local or global.</summary>
	public interface IMassProp
	{
		void GetMassProp(ref double dMass, VectorBase vecCenterPosition, OMatrix matOrientation, double[] arTensor, bool bGlobal);
		void SetMassProp(double dMass, VectorBase vecCenterPosition, OMatrix matOrientation, double[] arTensor, bool bGlobal);
	}
}
