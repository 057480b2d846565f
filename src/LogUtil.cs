/*
 * Keeps a rolling log in Log.xml under the given folder. The constructor loads that file or starts
 * an empty document, WriteLog puts a dated Log entry first and trims to SaveCount entries, and
 * Save writes it back, so entries stay in memory until Save runs.
 */
using System.Xml;

namespace dorveBex {
//****************************************************************************
//==> Log Util
//============================================================================

/// <summary>
/// ログ処理
/// </summary>
public class LogUtil{
	public XmlNode m_topNode;
	public XmlDocument m_doc = new XmlDocument();
	public int    SaveCount = 10;
	public string m_cdn = "";
	public StringUtil m_su = new StringUtil();
//============================================================================
	public LogUtil(string cdn){
		try{
			m_cdn = cdn;
			string path = cdn + "\\Log.xml";
			if(System.IO.File.Exists(path)){
				m_doc.Load(path);
			}else{
				m_doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Logs/></top>");
			}
			// If loading failed, m_topNode stays null, so WriteLog throws inside its try and
			// returns false.
			m_topNode = m_doc.SelectSingleNode("/top/Logs");
		}catch{
			m_topNode = null;
		}

	}
//============================================================================
	public bool WriteLog(string msg){
		bool rc = true;
		try{
			XmlNode logNode = m_doc.CreateNode(XmlNodeType.Element,"Log","");
			XmlUtil.SetInnerText(logNode,"Text",msg);
			XmlUtil.SetInnerText(logNode,"Date",m_su.GetDateString(0));
			if(m_topNode.ChildNodes.Count == 0){
				m_topNode.AppendChild(logNode);
			}else{
				// Newest first, so trimming from the end drops the oldest.
				m_topNode.InsertBefore(logNode,m_topNode.FirstChild);
			}
			if(m_topNode.ChildNodes.Count > SaveCount){
				// With SaveCount 10 and 11 entries, only index 10 is removed; counting down keeps
				// indexes valid.
				for(int i=m_topNode.ChildNodes.Count-1;i >= SaveCount;i--){
					m_topNode.RemoveChild(m_topNode.ChildNodes[i]);
				}
			}
		}catch{
			rc = false;
		}
		return rc;
	}
//============================================================================
	public void Save(){
		m_doc.Save(m_cdn + "\\Log.xml");
	}
}

} // End of Namespace
