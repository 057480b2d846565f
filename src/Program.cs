/*
 * Loads dorveBex.ini and the operation log from the current directory into statics before the main
 * form runs, since Form1 reads Program.m_util; the log is saved once the form has closed.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace dorveBex {
	/// <summary>
	/// 起動処理
	/// </summary>
	public class Program {
		// 設定（データフォルダの dorveBex.ini）
		public static ProfileUtil m_util = null;
		// 操作ログ
		public static LogUtil m_log = null;

		[STAThread]
		public static void Main(){
			// データフォルダはカレントディレクトリ
			string cdn = Directory.GetCurrentDirectory();
			m_util = new ProfileUtil(Path.Combine(cdn,"dorveBex.ini"));
			m_log = new LogUtil(cdn);
			Application.EnableVisualStyles();
			Application.Run(new Form1());
			m_log.Save();
		}
	}
}
