using System;

namespace dorveBex {
//****************************************************************************
//==> String Util
//============================================================================

/// <summary>
/// 文字列処理
/// </summary>
public class StringUtil{
//============================================================================
	/// <summary>
	/// 今日から days 日後の日時の文字列
	/// </summary>
	public string GetDateString(int days){
		return DateTime.Now.AddDays(days).ToString("yyyy/MM/dd HH:mm:ss");
	}
//============================================================================
	/// <summary>
	/// s が attrs のどれかと同じか
	/// </summary>
	public static bool IsAttrs(string[] attrs,string s){
		return Array.IndexOf(attrs,s) > -1;
	}
}

} // End of Namespace
