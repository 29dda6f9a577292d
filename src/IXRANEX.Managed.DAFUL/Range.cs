/*
 * Spherical region: a centre frame and a radius, each held in a Child slot owned by this
 * container. The property setters mark the container modified.
 */
using System;
using System.Xml.Serialization;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Spherical region of a point set: centre frame and radius.</summary>
	[Serializable]
	public class Range : LinkContainer
	{
		private Child<TransformBase, LinkContainer.Update> m_transf;
		private Child<Variable, LinkContainer.Update> m_radius;

		public Range()
		{
			// Both slots must exist before anything is assigned. The two-argument constructor
			// fills them after this runs, without calling SetModified.
			m_transf = new Child<TransformBase, LinkContainer.Update>(this);
			m_radius = new Child<Variable, LinkContainer.Update>(this);
		}

		public Range(TransformBase transform, Variable radius)
			: this()
		{
			m_transf.Object = transform;
			m_radius.Object = radius;
		}

		[XmlElement(typeof(AbstractXmlSerializer<TransformBase>))]
		public TransformBase Transform
		{
			get { return m_transf.Object; }
			set
			{
				m_transf.Object = value;
				SetModified();
			}
		}

		public Variable Radius
		{
			get { return m_radius.Object; }
			set
			{
				m_radius.Object = value;
				SetModified();
			}
		}
	}
}
