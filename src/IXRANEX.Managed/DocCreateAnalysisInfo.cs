using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Parameters of a new analysis document: gravity and increment time.
	/// </summary>
	[Serializable]
	public class DocCreateAnalysisInfo : DocCreateInfo
	{
		[XmlAttribute]
		public double GravityX;
		[XmlAttribute]
		public double GravityY;
		[XmlAttribute]
		public double GravityZ;
		[XmlAttribute]
		public double IncrementTime;
		[XmlAttribute]
		public bool UseIncrementTime;

		public DocCreateAnalysisInfo()
		{
			GravityX = 0.0;
			GravityY = -9.80665;
			GravityZ = 0.0;
			IncrementTime = 0.5;
			UseIncrementTime = false;
		}
	}
}
