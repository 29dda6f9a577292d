// Stand-in for outside programs' namespaces that the files only name in `using` lines (native object base, VMLNet, wrapper, 2D/3D renderer, CAD properties); one placeholder type each, since a `using` needs a namespace that holds a type.

namespace VMObjBase
{
	internal static class VMObjBaseNamespace
	{
	}
}

namespace VMLNet
{
	internal static class VMLNetNamespace
	{
	}
}

namespace IXRANEX.Wrapper
{
	internal static class WrapperNamespace
	{
	}
}

namespace IXRANEX.Managed.Render2D
{
	internal static class Render2DNamespace
	{
	}
}

namespace IXRANEX.Managed.Render3D
{
	internal static class Render3DNamespace
	{
	}
}

namespace IXRANEX.Managed.CAD.Properties
{
	internal static class CADPropertiesNamespace
	{
	}
}
