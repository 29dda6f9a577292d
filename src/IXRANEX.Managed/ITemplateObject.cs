using System.Xml;

namespace IXRANEX.Managed
{
	/// <summary>
	/// An object that writes and reads its settings in the document's template XML.
	/// </summary>
	public interface ITemplateObject
	{
		/// <summary>
		/// Reads the settings that WriteTemplate put into the template XML.
		/// </summary>
		void ReadTemplate(XmlReader reader);

		void WriteTemplate(XmlWriter writer);

		bool IsReadAndWrite();

		bool SkipToUpdateSymmetric();

		void BeforeReadTemplate();

		void AfterReadTemplate();
	}
}
