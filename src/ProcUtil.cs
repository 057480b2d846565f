/*
 * Starts a file or document through the shell, in work when that is not empty; any mode other than
 * PTHRO waits for the started process to exit, and there is no wait when Process.Start returns no
 * process.
 */
using System.Diagnostics;

namespace dorveBex {
//****************************************************************************
//==> Process Util
//============================================================================

/// <summary>
/// プログラム、ドキュメントの実行
/// </summary>
public class ProcUtil{
	// 起動して終了を待たない
	public int PTHRO = 0;
//============================================================================
	public void ExeProcess(string file,string param,string work,int mode){
		ProcessStartInfo psi = new ProcessStartInfo(file,param);
		psi.UseShellExecute = true;
		if(work != "") psi.WorkingDirectory = work;
		Process proc = Process.Start(psi);
		if(mode != PTHRO && proc != null) proc.WaitForExit();
	}
}

} // End of Namespace
