using System.Windows.Forms;
using mshtml;

namespace dorveBex {
	public enum DISPID {
		/// <summary>
		/// DISPID_NEWWINDOW2
		/// <para>VT_EMPTY</para>
		/// </summary>
		NEWWINDOW2 = 251,
	}

	/// <summary>
	/// System.Windows.Forms.WebBrowserにNewWindow2イベントを持たせます。
	/// </summary>
	public delegate void WebBrowserNewWindow2EventHandler(object sender, WebBrowserNewWindow2EventArgs e);

	/// <summary>
	/// NewWindow2イベントの引数
	/// </summary>
	public class WebBrowserNewWindow2EventArgs : System.ComponentModel.CancelEventArgs {
	}

}
