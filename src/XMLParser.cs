using System.Xml;

// Reads xml text into XMLNode objects. Parse returns the document node: its first child is the root element.
public class XMLParser {
	public XMLNode Parse(string text) {
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text);
		XMLNode document = new XMLNode();
		Fill(document, doc);
		return document;
	}

	// Elements become child nodes; the element's own text (entities decoded, indentation dropped) is its nodeText.
	static void Fill(XMLNode node, XmlNode xml) {
		foreach(XmlNode child in xml.ChildNodes) {
			if(child is XmlElement) {
				XMLNode c = new XMLNode();
				c.name = child.Name;
				c.parentNode = node;
				foreach(XmlAttribute a in child.Attributes)
					c.attributes[a.Name] = a.Value;
				Fill(c, child);
				node.childrenList.Add(c);
			}
			else if(child is XmlText || child is XmlCDataSection) {
				node.nodeText += child.Value;
			}
		}
	}
}
