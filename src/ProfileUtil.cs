/*
 * Reads an ini-style file once into a dictionary keyed by section and key joined with a tab. The
 * getters parse that text and return def when the key is absent or won't parse. A missing file
 * leaves every getter returning def.
 */
using System.Collections.Generic;
using System.IO;

namespace dorveBex {
//****************************************************************************
//==> Profile Util
//============================================================================

/// <summary>
/// 設定ファイル（[セクション] キー=値）の読み込み
/// </summary>
public class ProfileUtil{
	private Dictionary<string,string> m_values = new Dictionary<string,string>();
//============================================================================
	public ProfileUtil(string path){
		string section = "";
		if(!File.Exists(path)) return;
		foreach(string line in File.ReadAllLines(path)){
			string s = line.Trim();
			if(s.StartsWith("[") && s.EndsWith("]")){
				section = s.Substring(1,s.Length-2);
			}else if(s.IndexOf('=') > 0 && !s.StartsWith(";")){
				int no = s.IndexOf('=');
				m_values[section+"\t"+s.Substring(0,no).Trim()] = s.Substring(no+1).Trim();
			}
		}
	}
//============================================================================
	private string GetProfileString(string section,string key,string def){
		string rc;
		return m_values.TryGetValue(section+"\t"+key,out rc) ? rc : def;
	}
//============================================================================
	public bool GetProfileBool(string section,string key,bool def){
		bool rc;
		return bool.TryParse(GetProfileString(section,key,""),out rc) ? rc : def;
	}
//============================================================================
	public int GetProfileInt(string section,string key,int def){
		int rc;
		return int.TryParse(GetProfileString(section,key,""),out rc) ? rc : def;
	}
}

} // End of Namespace
