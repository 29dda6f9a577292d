using System;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Output settings of a mesh-free geometry (legacy per-body setting).</summary>
	[Serializable]
	public class AttributeMeshFreeGeometryOutputProperty : AttributeBase
	{
		private Child<Variable, LinkContainer.Update> m_maxSize;
		private Child<Variable, LinkContainer.Update> m_angleTolerance;
		private Child<Variable, LinkContainer.Update> m_aspectRatio;

		public AttributeMeshFreeGeometryOutputProperty()
		{
			m_maxSize = new Child<Variable, LinkContainer.Update>(this);
			m_angleTolerance = new Child<Variable, LinkContainer.Update>(this);
			m_aspectRatio = new Child<Variable, LinkContainer.Update>(this);
		}

		public AttributeMeshFreeGeometryOutputProperty(Variable maxSize, Variable angleTolerance, Variable aspectRatio,
			bool bUseMaxSize, bool bUseAngleTolerance, bool bUseAspectRatio, bool bOutputNode, bool bOutputElement, bool bOutputSurface,
			MeshFreeOutputType outputType)
			: this()
		{
			m_maxSize.Object = maxSize;
			m_angleTolerance.Object = angleTolerance;
			m_aspectRatio.Object = aspectRatio;
			UseMaxSize = bUseMaxSize;
			UseAngleTolerance = bUseAngleTolerance;
			UseAspectRatio = bUseAspectRatio;
			OutputNode = bOutputNode;
			OutputElement = bOutputElement;
			OutputSurface = bOutputSurface;
			OutputType = outputType;
		}

		public Variable MaxSize
		{
			get { return m_maxSize.Object; }
			set { m_maxSize.Object = value; }
		}

		public Variable AngleTolerance
		{
			get { return m_angleTolerance.Object; }
			set { m_angleTolerance.Object = value; }
		}

		public Variable AspectRatio
		{
			get { return m_aspectRatio.Object; }
			set { m_aspectRatio.Object = value; }
		}

		public bool UseMaxSize { get; set; }
		public bool UseAngleTolerance { get; set; }
		public bool UseAspectRatio { get; set; }
		public bool OutputNode { get; set; }
		public bool OutputElement { get; set; }
		public bool OutputSurface { get; set; }
		public MeshFreeOutputType OutputType { get; set; }
	}
}
