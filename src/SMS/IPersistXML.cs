using System.Xml;

namespace Valmebex.ATSMS.Remote.SMS
{
	/// <summary>
	/// An object that saves itself into an XML element and loads itself back.
	/// </summary>
	public interface IPersistXML
	{
		bool Load(XmlReader xmlReader);
		bool Save(XmlElement xmlParentElement, out XmlNode newNode);
		string XMLElementTag();
	}
}
