/*
 * Reads and writes the text of a child node found by an XPath name under node. The readers fall
 * back to def when the child is missing or its trimmed text won't parse. The writers create the
 * child when it is absent, so writing the same name twice updates one element instead of adding a
 * second.
 */
using System.Xml;

namespace dorveBex {
//****************************************************************************
//==> XML Util
//============================================================================

/// <summary>
/// 子要素の値の読み書き
/// </summary>
public static class XmlUtil{
//============================================================================
	public static string GetInnerText(XmlNode node,string name,string def){
		XmlNode cNode = node.SelectSingleNode(name);
		if(cNode == null) return def;
		return cNode.InnerText;
	}
//============================================================================
	public static bool GetInnerBool(XmlNode node,string name,bool def){
		bool rc;
		// The text is trimmed first, so " true " reads as true, while "yes" gives def.
		return bool.TryParse(GetInnerText(node,name,"").Trim(),out rc) ? rc : def;
	}
//============================================================================
	public static int GetInnerInt(XmlNode node,string name,int def){
		int rc;
		return int.TryParse(GetInnerText(node,name,"").Trim(),out rc) ? rc : def;
	}
//============================================================================
	public static void SetInnerText(XmlNode node,string name,string value){
		XmlNode cNode = node.SelectSingleNode(name);
		if(cNode == null){
			// name is used as an element name here, so it must be a plain name rather than a path,
			// and node must have an OwnerDocument.
			cNode = node.AppendChild(node.OwnerDocument.CreateElement(name));
		}
		cNode.InnerText = value;
	}
//============================================================================
	public static void SetInnerBool(XmlNode node,string name,bool value){
		SetInnerText(node,name,value ? "true" : "false");
	}
//============================================================================
	public static void SetInnerInt(XmlNode node,string name,int value){
		SetInnerText(node,name,value.ToString());
	}
}

} // End of Namespace
