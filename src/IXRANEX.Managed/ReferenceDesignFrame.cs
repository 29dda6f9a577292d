using System;

namespace IXRANEX.Managed
{
	/// <summary>Reference to a design frame of a sub-document; its frame is the prototype's placed by the instance.</summary>
	[Serializable]
	public class ReferenceDesignFrame : Reference, IDesignFrame
	{
		public ReferenceDesignFrame(DesignFrame frame)
			: base(frame)
		{
		}

		/// <summary>Global frame: the instance placement times the prototype's frame.</summary>
		public TMatrix TransformationMatrix
		{
			get
			{
				DesignFrame frame = this.Prototype as DesignFrame;
				if (frame == null)
				{
					return new TMatrix();
				}
				return this.FullTransformation * frame.TransformationMatrix;
			}
		}
	}
}
