using System;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	public partial class ConnectrMarkerTransformFromCenter
	{
		/// <summary>Marker frame of a connection on ob: TransformFromCenter taken from the body's mass centre,
		/// or from the assembly reference frame (the instance placement of an assembled part, times its reference frame).</summary>
		public override TMatrix CalcMarkerTransform(ObjectBase ob, ObjectBase obSupport)
		{
			TMatrix matRef = new TMatrix();
			if (this.TypeOfCenter == RefFrameType.MassCenter)
			{
				IConnectable connectable = ob as IConnectable;
				if (connectable != null)
				{
					matRef = connectable.Center;
				}
			}
			else
			{
				InstanceContainer container = ob as InstanceContainer;
				if (container != null && container.Instance != null)
				{
					matRef = container.Instance.Transformation.TransformationMatrix;
					PartDocument part = (container.Instance.Assembly == null) ? null : container.Instance.Assembly.OriginalDocument as PartDocument;
					DesignFrame frame = (part == null) ? null : part.ReferenceFrame as DesignFrame;
					if (frame != null)
					{
						matRef = matRef * frame.TransformationMatrix;
					}
				}
			}
			return matRef * this.TransformFromCenter.TransformationMatrix;
		}
	}
}
