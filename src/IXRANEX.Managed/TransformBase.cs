using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>Definition of a placement (position and orientation).</summary>
	[Serializable]
	public abstract class TransformBase : LinkContainer
	{
		/// <summary>Type name written as the root attribute "type" (PartDocument.SetData resolves it in VMAppCore).</summary>
		[XmlAttribute("type")]
		public string TypeName
		{
			get { return GetType().FullName; }
			set { }
		}

		/// <summary>Position (a live object).</summary>
		[XmlIgnore]
		public abstract VectorBase Position { get; }

		/// <summary>Orientation (a live object).</summary>
		[XmlIgnore]
		public abstract OMatrix Orientation { get; }

		[XmlIgnore]
		public virtual TMatrix TransformationMatrix
		{
			get { return new TMatrix(Orientation, Position); }
			set
			{
				double[] arOrient = value.Orientation.GetArray();
				for (int i = 0; i < 3; i++)
				{
					Position[(uint)i] = value[i, 3];
				}
				OMatrix matOrient = Orientation;
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						matOrient[(Coordinate)i][(Coordinate)j] = arOrient[3 * i + j];
					}
				}
				SetModified();
			}
		}
	}
}
