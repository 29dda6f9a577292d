using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Entity that owns CAD geometries.</summary>
	public interface IGeometryContainer
	{
		bool IsContain(UIntPtr geomKey);
		void GetGeometries(ref List<ObjectBase> lstObj);
	}
}
