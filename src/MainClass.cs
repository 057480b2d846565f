/*
 * Drives Internet Explorer windows and native dialog windows to fill in stored login details for
 * configured link entries, and scrapes a web table into column and row lists for display in a
 * ListView. UrlInfo records are read from and written to XML nodes. OpenInternetExplorer either
 * reuses one shared browser in m_ie or keeps a per-entry browser in UrlInfo.m_ie, depending on the
 * IndividualOpen profile setting, and the fill-in methods later fetch that same browser through
 * GetInternetExplorer. Page fields are named by tab-separated descriptors of the form tag[:frame],
 * attribute kind and attribute value, which InputParam and ClickParam split and hand to InputData
 * and ClickData. GetPortfolio steps a separate browser through pages described in m_fdoc and fills
 * m_columns and m_rows, and SetPFListView then projects those lists into a ListView using the
 * column names in m_ficols.
 */
using System;
using mshtml;
using System.Windows.Forms;
using SHDocVw;
using System.Xml;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;

namespace dorveBex
{
	/// <summary>
	/// Browser handles (m_ie, currentie, m_fie) and the scraped table (m_columns, m_rows) are
	/// instance state that several public methods read and replace, so the order of calls on one
	/// instance matters.
	/// </summary>
	public class MainClass
	{
		/// <summary>
		/// One configured link or program entry: the target, the values to fill, and for each value
		/// a tab-separated descriptor saying where it goes. Each field ending in Id is the
		/// descriptor for the value field with the same stem, e.g. LoginId for Login and PasswdId
		/// for Passwd.
		/// </summary>
		public class UrlInfo{
			public bool Exe = false;
			public bool ConvertUrl = false;
			public bool Auth = false;
			public bool Dialog = false;
			public bool Dialog2 = false;
			/// <summary>
			/// Picks the second-password strategy in InputLoginPasswd and SetExePasswd. 0 enters
			/// ExePasswd as fixed text; the other codes handled there are 1 to 6, 8, 9, 101, 102
			/// and 104, and any other value enters nothing.
			/// </summary>
			public int ExePasswdType = 0;
			public bool SelCheck = false;
			/// <summary>
			/// Per-entry browser, used only when IndividualOpen is on. Clone and SetValue copy this
			/// reference, so two records can hold the same COM object.
			/// </summary>
			public SHDocVw.InternetExplorer m_ie = null;
			public string Title = "";
			public string Url = "";
			public string Window = "";
			public string Work = "";
			public string Param = "";
			public string Login = "";
			public string Login2 = "";
			public string Login3 = "";
			public string Passwd = "";
			public string Passwd2 = "";
			public string Info = "";
			public string Info2 = "";
			/// <summary>
			/// Defaults to true both here and when the XML element is absent; OpenExeFile fills the
			/// started program's window only while this is set.
			/// </summary>
			public bool AutoInput = true;
			public string ChangeId="";
			public string ChangeParamId ="";
			public string ChangeId2 = "";
			public string ChangeParamId2 = "";
			public string LoginId = "";
			public string Login2Id = "";
			public string Login3Id = "";
			public string LoginClickId = "";
			public string LoginClickId2 = "";
			public string PasswdId = "";
			public string Passwd2Id = "";
			public string InfoId = "";
			public string Info2Id = "";
			public string ClickId = "";
			/// <summary>
			/// When false, the fill-in routines also click the control in ClickId after entering
			/// values; the default true leaves that last click to the user.
			/// </summary>
			public bool UserCick = true;
			public string ExePasswd = "";
			public string ExePasswdId = "";
			public string ConfirmId = "";
			/// <summary>
			/// Comma-separated map read by ConfirmUser through GetPasswdMap.
			/// </summary>
			public string ConfirmMap = "";
			/// <summary>
			/// Map text for the second-password strategies: the parsers skip the first two comma
			/// fields and split each later field on '/' into one row, so 'a,b,1/2/3,4/5/6' gives
			/// rows [1,2,3] and [4,5,6].
			/// </summary>
			public string ExePasswdMap = "";
			public string SelValue = "";
			public string Groups = "";
			public string Memo = "";
			public UrlInfo(){
			}
			/// <summary>
			/// Reads each field from a child element of fNode, falling back to the given default
			/// when the element is absent. The Url element is spelled 'url' in lower case, the same
			/// name SetNode writes, so the two methods must change together.
			/// </summary>
			public UrlInfo(XmlNode fNode){
				Title = XmlUtil.GetInnerText(fNode,"Title","");
				Exe = XmlUtil.GetInnerBool(fNode,"Exe",false);
				Url = XmlUtil.GetInnerText(fNode,"url","");
				ConvertUrl = XmlUtil.GetInnerBool(fNode,"ConvertUrl",false);
				Auth = XmlUtil.GetInnerBool(fNode,"Auth",false);
				Login= XmlUtil.GetInnerText(fNode,"Login","");
				Login2 = XmlUtil.GetInnerText(fNode,"Login2","");
				Login3 = XmlUtil.GetInnerText(fNode,"Login3","");
				Passwd = XmlUtil.GetInnerText(fNode,"Passwd","");
				Passwd2 = XmlUtil.GetInnerText(fNode,"Passwd2","");
				Info = XmlUtil.GetInnerText(fNode,"Info","");
				Info2 = XmlUtil.GetInnerText(fNode,"Info2","");
				Dialog = XmlUtil.GetInnerBool(fNode,"Dialog",false);
				Dialog2 = XmlUtil.GetInnerBool(fNode,"Dialog2",false);
				AutoInput = XmlUtil.GetInnerBool(fNode,"AutoInput",true);
				ChangeId= XmlUtil.GetInnerText(fNode,"ChangeId","");
				ChangeParamId = XmlUtil.GetInnerText(fNode,"ChangeParamId","");
				ChangeId2 = XmlUtil.GetInnerText(fNode,"ChangeId2","");
				ChangeParamId2 = XmlUtil.GetInnerText(fNode,"ChangeParamId2","");
				LoginId = XmlUtil.GetInnerText(fNode,"LoginId","");
				Login2Id = XmlUtil.GetInnerText(fNode,"Login2Id","");
				Login3Id = XmlUtil.GetInnerText(fNode,"Login3Id","");
				LoginClickId = XmlUtil.GetInnerText(fNode,"LoginClickId","");
				LoginClickId2 = XmlUtil.GetInnerText(fNode,"LoginClickId2","");
				PasswdId = XmlUtil.GetInnerText(fNode,"PasswdId","");
				Passwd2Id = XmlUtil.GetInnerText(fNode,"Passwd2Id","");
				InfoId = XmlUtil.GetInnerText(fNode,"InfoId","");
				Info2Id = XmlUtil.GetInnerText(fNode,"Info2Id","");
				ClickId = XmlUtil.GetInnerText(fNode,"ClickId","");
				UserCick = XmlUtil.GetInnerBool(fNode,"UserCick",true);
				ExePasswd = XmlUtil.GetInnerText(fNode,"ExePasswd","");
				ExePasswdId = XmlUtil.GetInnerText(fNode,"ExePasswdId","");
				ExePasswdType = XmlUtil.GetInnerInt(fNode,"ExePasswdType",0);
				ExePasswdMap = XmlUtil.GetInnerText(fNode,"ExePasswdMap","");
				ConfirmId = XmlUtil.GetInnerText(fNode,"ConfirmId","");
				ConfirmMap = XmlUtil.GetInnerText(fNode,"ConfirmMap","");
				SelCheck = XmlUtil.GetInnerBool(fNode,"SelCheck",false);
				SelValue = XmlUtil.GetInnerText(fNode,"SelValue","");
				Groups = XmlUtil.GetInnerText(fNode,"Groups","");
				Window = XmlUtil.GetInnerText(fNode,"Window","");
				Work = XmlUtil.GetInnerText(fNode,"Work","");
				Memo = XmlUtil.GetInnerText(fNode,"Memo","");
				Param = XmlUtil.GetInnerText(fNode,"Param","");
			}
			/// <summary>
			/// Field-by-field copy in which the browser reference m_ie is shared rather than
			/// duplicated, so releasing it through one record affects the other.
			/// </summary>
			public UrlInfo Clone(){
				UrlInfo nInfo = new UrlInfo();
				nInfo.Title = Title;
				nInfo.Exe = Exe;
				nInfo.Url = Url;
				nInfo.ConvertUrl = ConvertUrl;
				nInfo.Auth = Auth;
				nInfo.Window = Window;
				nInfo.Work = Work;
				nInfo.Param = Param;
				nInfo.Login = Login;
				nInfo.Login2 = Login2;
				nInfo.Login3 = Login3;
				nInfo.Passwd = Passwd;
				nInfo.Passwd2 = Passwd2;
				nInfo.Info = Info;
				nInfo.Info2 = Info2;
				nInfo.Dialog = Dialog;
				nInfo.Dialog2 = Dialog2;
				nInfo.AutoInput = AutoInput;
				nInfo.ChangeId= ChangeId;
				nInfo.ChangeParamId = ChangeParamId;
				nInfo.ChangeId2 = ChangeId2;
				nInfo.ChangeParamId2 = ChangeParamId2;
				nInfo.LoginId = LoginId;
				nInfo.Login2Id = Login2Id;
				nInfo.Login3Id = Login3Id;
				nInfo.LoginClickId = LoginClickId;
				nInfo.LoginClickId2 = LoginClickId2;
				nInfo.PasswdId = PasswdId;
				nInfo.Passwd2Id = Passwd2Id;
				nInfo.InfoId = InfoId;
				nInfo.Info2Id = Info2Id;
				nInfo.ClickId = ClickId;
				nInfo.UserCick = UserCick;
				nInfo.ExePasswd = ExePasswd;
				nInfo.ExePasswdId = ExePasswdId;
				nInfo.ExePasswdType = ExePasswdType;
				nInfo.ExePasswdMap = ExePasswdMap;
				nInfo.ConfirmId = ConfirmId;
				nInfo.ConfirmMap = ConfirmMap;
				nInfo.SelCheck = SelCheck;
				nInfo.SelValue = SelValue;
				nInfo.Groups = Groups;
				nInfo.Memo = Memo;
				nInfo.m_ie = m_ie;
				return nInfo;
			}
			/// <summary>
			/// Overwrites every field from uInfo, including m_ie; whatever browser this record held
			/// before is dropped without being released.
			/// </summary>
			public void SetValue(UrlInfo uInfo){
				Title = uInfo.Title;
				Exe = uInfo.Exe;
				Url = uInfo.Url;
				ConvertUrl = uInfo.ConvertUrl;
				Auth = uInfo.Auth;
				Window = uInfo.Window;
				Work = uInfo.Work;
				Param = uInfo.Param;
				Login = uInfo.Login;
				Login2 = uInfo.Login2;
				Login3 = uInfo.Login3;
				Passwd = uInfo.Passwd;
				Passwd2 = uInfo.Passwd2;
				Info = uInfo.Info;
				Info2 = uInfo.Info2;
				Dialog = uInfo.Dialog;
				Dialog2 = uInfo.Dialog2;
				AutoInput = uInfo.AutoInput;
				ChangeId= uInfo.ChangeId;
				ChangeParamId = uInfo.ChangeParamId;
				ChangeId2 = uInfo.ChangeId2;
				ChangeParamId2 = uInfo.ChangeParamId2;
				LoginId = uInfo.LoginId;
				Login2Id = uInfo.Login2Id;
				Login3Id = uInfo.Login3Id;
				LoginClickId = uInfo.LoginClickId;
				LoginClickId2 = uInfo.LoginClickId2;
				PasswdId = uInfo.PasswdId;
				Passwd2Id = uInfo.Passwd2Id;
				InfoId = uInfo.InfoId;
				Info2Id = uInfo.Info2Id;
				ClickId = uInfo.ClickId;
				UserCick = uInfo.UserCick;
				ExePasswd = uInfo.ExePasswd;
				ExePasswdId = uInfo.ExePasswdId;
				ExePasswdType = uInfo.ExePasswdType;
				ExePasswdMap = uInfo.ExePasswdMap;
				ConfirmId = uInfo.ConfirmId;
				ConfirmMap = uInfo.ConfirmMap;
				SelCheck = uInfo.SelCheck;
				SelValue = uInfo.SelValue;
				Groups = uInfo.Groups;
				Memo = uInfo.Memo;
				m_ie = uInfo.m_ie;
			}
			/// <summary>
			/// Writes the fields back as child elements under the same names the XmlNode
			/// constructor reads; m_ie is not written.
			/// </summary>
			public void SetNode(XmlNode fNode){
				XmlUtil.SetInnerText(fNode,"Title",Title);
				XmlUtil.SetInnerBool(fNode,"Exe",Exe);
				XmlUtil.SetInnerText(fNode,"url",Url);
				XmlUtil.SetInnerBool(fNode,"ConvertUrl",ConvertUrl);
				XmlUtil.SetInnerBool(fNode,"Auth",Auth);
				XmlUtil.SetInnerText(fNode,"Login",Login);
				XmlUtil.SetInnerText(fNode,"Login2",Login2);
				XmlUtil.SetInnerText(fNode,"Login3",Login3);
				XmlUtil.SetInnerText(fNode,"Passwd",Passwd);
				XmlUtil.SetInnerText(fNode,"Passwd2",Passwd2);
				XmlUtil.SetInnerText(fNode,"Info",Info);
				XmlUtil.SetInnerText(fNode,"Info2",Info2);
				XmlUtil.SetInnerBool(fNode,"Dialog",Dialog);
				XmlUtil.SetInnerBool(fNode,"Dialog2",Dialog2);
				XmlUtil.SetInnerBool(fNode,"AutoInput",AutoInput);
				XmlUtil.SetInnerText(fNode,"ChangeId",ChangeId);
				XmlUtil.SetInnerText(fNode,"ChangeParamId",ChangeParamId);
				XmlUtil.SetInnerText(fNode,"ChangeId2",ChangeId2);
				XmlUtil.SetInnerText(fNode,"ChangeParamId2",ChangeParamId2);
				XmlUtil.SetInnerText(fNode,"LoginId",LoginId);
				XmlUtil.SetInnerText(fNode,"Login2Id",Login2Id);
				XmlUtil.SetInnerText(fNode,"Login3Id",Login3Id);
				XmlUtil.SetInnerText(fNode,"LoginClickId",LoginClickId);
				XmlUtil.SetInnerText(fNode,"LoginClickId2",LoginClickId2);
				XmlUtil.SetInnerText(fNode,"PasswdId",PasswdId);
				XmlUtil.SetInnerText(fNode,"Passwd2Id",Passwd2Id);
				XmlUtil.SetInnerText(fNode,"InfoId",InfoId);
				XmlUtil.SetInnerText(fNode,"Info2Id",Info2Id);
				XmlUtil.SetInnerText(fNode,"ClickId",ClickId);
				XmlUtil.SetInnerBool(fNode,"UserCick",UserCick);
				XmlUtil.SetInnerText(fNode,"ExePasswd",ExePasswd);
				XmlUtil.SetInnerText(fNode,"ExePasswdId",ExePasswdId);
				XmlUtil.SetInnerInt(fNode,"ExePasswdType",ExePasswdType);
				XmlUtil.SetInnerText(fNode,"ExePasswdMap",ExePasswdMap);
				XmlUtil.SetInnerText(fNode,"ConfirmId",ConfirmId);
				XmlUtil.SetInnerText(fNode,"ConfirmMap",ConfirmMap);
				XmlUtil.SetInnerBool(fNode,"SelCheck",SelCheck);
				XmlUtil.SetInnerText(fNode,"SelValue",SelValue);
				XmlUtil.SetInnerText(fNode,"Groups",Groups);
				XmlUtil.SetInnerText(fNode,"Window",Window);
				XmlUtil.SetInnerText(fNode,"Work",Work);
				XmlUtil.SetInnerText(fNode,"Param",Param);
				XmlUtil.SetInnerText(fNode,"Memo",Memo);
			}
		}
		/// <summary>
		/// Position read from a page for a card lookup: one-based row and column, a direction code
		/// (0 right, 1 left, 2 up, 3 down, as GetMapCodeByRansuInfo steps) and a character count.
		/// -1 means the value was not found on the page.
		/// </summary>
		public class RansuInfo{
			public int row = -1;
			public int col = -1;
			public int arrow = -1;
			public int cnt = -1;
		}

		/// <summary>
		/// Group entry read from and written to XML under the element names Title, Passwd and SP.
		/// </summary>
		public class GroupInfo{
			public string Title="";
			public string Passwd="";
			public string SP="";
			public GroupInfo(){
			}
			public GroupInfo(XmlNode fNode){
				Title = XmlUtil.GetInnerText(fNode,"Title","");
				Passwd = XmlUtil.GetInnerText(fNode,"Passwd","");
				SP = XmlUtil.GetInnerText(fNode,"SP","");
			}
			public void SetNode(XmlNode fNode){
				XmlUtil.SetInnerText(fNode,"Title",Title);
				XmlUtil.SetInnerText(fNode,"Passwd",Passwd);
				XmlUtil.SetInnerText(fNode,"SP",SP);
			}
			
			/// <summary>
			/// Returning Title makes list controls that display the object show the group title.
			/// </summary>
			public override string ToString(){
				return Title;
			}
		}

		// フォーム
		public Form1 m_form1 = null;
		// IEのハンドル
		public InternetExplorer m_ie = null;
		// 表示制御用IE
		public InternetExplorer currentie = null;

		/// <summary>
		/// Cleared whenever a browser probe finds the window gone.
		/// </summary>
		public string CurrentTitle = "";

		// 一時取得用IE
		public InternetExplorer m_fie = null;
		// FinanceのDOM
		public XmlDocument m_fdoc=null;
		// 表示するカラム
		public string m_ficols = "";
		/// <summary>
		/// Column list the ListView headers were last built from; SetPFListView rebuilds headers
		/// only when this differs from m_ficols or the view has no columns.
		/// </summary>
		public string m_curficols = "";
		// 表示するnoのリスト　
		public int[] m_dno;
		/// <summary>
		/// Header cells of the last th row seen by GetTableData, in page order; row cells are
		/// matched to these by index.
		/// </summary>
		private ArrayList m_columns=new ArrayList();
		/// <summary>
		/// One RowInfo per data row of the scraped tables, in page order.
		/// </summary>
		private ArrayList m_rows=new ArrayList();
		/// <summary>
		/// Status text set by GetPortfolio: either the fetch time or a failure message.
		/// </summary>
		public string m_lastgettime = "";

		/// <summary>
		/// Span is the header's colSpan. SubTitle, Style and Width stay null until AddColumnInfo
		/// sizes them to Span.
		/// </summary>
		public class ColumnInfo{
			public string Title="";
			public int Span=1;
			public string[] SubTitle;
			public int[] Style;
			public int[] Width;
		}
		/// <summary>
		/// Three slots, one per spanned sub-column; GetTableData writes slot j for the j-th td of a
		/// span, so spans are expected to be at most 3.
		/// </summary>
		public class CellInfo{
			public string[] Value=new string[3];
		}
		/// <summary>
		/// pm stays true unless the change column of this row parsed below zero; SetPFRows paints
		/// rows with pm false in red.
		/// </summary>
		public class RowInfo{
			public bool pm=true;
			public ArrayList m_cells=new ArrayList();
		}
		public MainClass()
		{
		}
		// IEの解放
		public void ReleaseExplorer(UrlInfo uInfo){
			// Releases the per-entry browser first and then the shared one, nulling each so later
			// probes report it gone. Passing null releases only the shared browser. Errors from an
			// object that has already died are swallowed.
			try{
				if (uInfo!=null && uInfo.m_ie!=null){
					Marshal.ReleaseComObject(uInfo.m_ie);
					uInfo.m_ie=null;
				}
				if (m_ie!=null){
					Marshal.ReleaseComObject(m_ie);
					m_ie=null;
				}
			}catch{ 
			}
		}
		/// <summary>
		/// Reads Visible on the shared browser as a liveness probe: if the COM call throws, the
		/// window is treated as closed, the handle is released, the title is cleared and the form's
		/// buttons are hidden. The result is whether m_ie is still set after that.
		/// </summary>
		public bool IsAliveGlobalIe(){
			try{
				if (m_ie!=null) { bool visible = m_ie.Visible; }
			}catch{
				ReleaseExplorer(null);
				CurrentTitle="";
				m_form1.ButtonAllHide();
			}
			if (m_ie!=null) return true;
			return false;
		}
		// IEの生存チェック
		public bool IsAliveLocalIe(UrlInfo uInfo){
			// Same probe for uInfo's own browser. uInfo must not be null. Because ReleaseExplorer
			// clears both references, a dead per-entry browser also releases the shared one.
			try{
				if (uInfo.m_ie!=null) { bool visible = uInfo.m_ie.Visible; }
			}catch{
				ReleaseExplorer(uInfo);
				CurrentTitle="";
				m_form1.ButtonAllHide();
			}
			if (uInfo.m_ie!=null) return true;
			return false;
		}
		// IEを開く
		public InternetExplorer OpenInternetExplorer(UrlInfo uInfo){
		
			// With IndividualOpen off, one shared window is reused and recreated only when the
			// probe finds it gone. With it on, each entry keeps its own window in uInfo.m_ie.
			// Every new window gets the NewWindow3 handler so pop-ups are routed into currentie.
			// Any COM failure returns null.
			try{
				/// 個別に開く設定がOFFなら
				if (!Program.m_util.GetProfileBool("Passwd","IndividualOpen",false)){
					// IEが起動中なら
					if (IsAliveGlobalIe()){
						m_ie.Visible = true;
						return m_ie;
					}else{
						// Starts a new browser through COM; the handler is attached before Visible
						// is set.
						m_ie = new InternetExplorerClass();
						m_ie.NewWindow3 += ie_NewWindow3;
						m_ie.Visible = true;
						return m_ie;
					}
				}else{
					// 起動中なら
					if (IsAliveLocalIe(uInfo)) return uInfo.m_ie;
					// まだ開かれてない場合は新しく開く
					uInfo.m_ie = new InternetExplorerClass();
					uInfo.m_ie.NewWindow3 += ie_NewWindow3;
					uInfo.m_ie.Visible = true;
					return uInfo.m_ie;
				}
			}catch{
				
			}
			return null;
		}
		// 特別な記号をURLに変換する
		public string ConvertUrl(string url){
			// Replaces placeholder tokens with parts of the current local time, zero padded:
			// [year] four digits, [month] and [day] two, [today] year+month+day as eight digits,
			// [time] HHmmss and [now] both joined as fourteen. At 9:07:02, [time] becomes 090702.
			// The clock is read once, so every token in one URL agrees.
			DateTime dt = System.DateTime.Now;
			string syear = dt.Year.ToString("0000");
			string smonth= dt.Month.ToString("00");
			string sday = dt.Day.ToString("00");
			string sday1 = syear+smonth+sday;
			
			string stime = dt.Hour.ToString("00") + dt.Minute.ToString("00") + dt.Second.ToString("00");
			string snow = sday1 + stime;
			url = url.Replace("[year]",syear);
			url = url.Replace("[month]",smonth);
			url = url.Replace("[day]",sday);
			url = url.Replace("[today]",sday1);
			url = url.Replace("[time]",stime);
			url = url.Replace("[now]",snow);
			return url;
		}
		/// <summary>
		/// リンクボタンがクリックされた時に表示するダイアログ（最初）
		/// </summary>
		/// <param name="uInfo"></param>
		/// <returns></returns>
		public bool DialogFunc(UrlInfo uInfo){
			// ChangeId is 'window<TAB>button': the window is found by the first part, one control
			// described in ChangeParamId as 'control<TAB>kind<TAB>value' is optionally set, and
			// the button is pressed. Returns false only when the window is not found; when Dialog
			// is off or ChangeId is empty it returns true and does nothing. ChangeParamId needs at
			// least two parts, and three for kinds that take a value.
			if (uInfo.Dialog && uInfo.ChangeId!=""){
				string[] sId,sParam;
				sId = uInfo.ChangeId.Split('\t');
				WindowCtrl wc = new WindowCtrl();
				if (wc.FindWindow(sId[0])){
					if (uInfo.ChangeParamId!=""){
						sParam = uInfo.ChangeParamId.Split('\t');
						// Kinds are compared in upper case, so 'edit' and 'Edit' both match.
						// RADIOBUTTON is pressed the same way as BUTTON, and unknown kinds change
						// nothing before the confirming click.
						if (sParam[1].ToUpper()=="EDIT"){
							wc.InputText(sParam[0],sParam[2]);
						}else if (sParam[1].ToUpper()=="BUTTON"){
							wc.ButtonClick(sParam[0]);
						}else if (sParam[1].ToUpper()=="RADIOBUTTON"){
							wc.ButtonClick(sParam[0]);
						}else if (sParam[1].ToUpper()=="CHECKBUTTON"){
							wc.SetCheck(sParam[0],sParam[2]);
						}else if (sParam[1].ToUpper()=="LISTVIEW"){
							wc.SetCurSel(sParam[0],sParam[2]);
						}
					}
					// The window's confirming button is pressed after the optional control change,
					// whether or not ChangeParamId was set.
					wc.ButtonClick(sId[1]);
				}else{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// リンクボタンがクリックされた時に表示するダイアログ（２番目）
		/// </summary>
		/// <param name="uInfo"></param>
		/// <returns></returns>
		public bool Dialog2Func(UrlInfo uInfo){
			// Same steps as DialogFunc for the second dialog, driven by Dialog2, ChangeId2 and
			// ChangeParamId2.
			if (uInfo.Dialog2 && uInfo.ChangeId2!=""){
				string[] sId,sParam;
				sId = uInfo.ChangeId2.Split('\t');
				WindowCtrl wc = new WindowCtrl();
				if (wc.FindWindow(sId[0])){
					if (uInfo.ChangeParamId2!=""){
						sParam = uInfo.ChangeParamId2.Split('\t');
						if (sParam[1].ToUpper()=="EDIT"){
							wc.InputText(sParam[0],sParam[2]);
						}else if (sParam[1].ToUpper()=="BUTTON"){
							wc.ButtonClick(sParam[0]);
						}else if (sParam[1].ToUpper()=="RADIOBUTTON"){
							wc.ButtonClick(sParam[0]);
						}else if (sParam[1].ToUpper()=="CHECKBUTTON"){
							wc.SetCheck(sParam[0],sParam[2]);
						}else if (sParam[1].ToUpper()=="LISTVIEW"){
							wc.SetCurSel(sParam[0],sParam[2]);
						}
					}
					wc.ButtonClick(sId[1]);
				}else{
					return false;
				}
			}
			return true;
		}
		// ブラウザのイベントが取れないので、待機する
		public bool WaitInput(InternetExplorer ie){
			// Polls ie.Busy every 200 ms while pumping the message loop, so the UI keeps
			// responding. FinanceWaitCount counts polls, not milliseconds: the default 30000
			// allows about 6000 seconds. After Busy clears there is one more second of sleep
			// before true is returned; a timeout returns false.
			int WaitCount=Program.m_util.GetProfileInt("Passwd","FinanceWaitCount",30000);
			int cnt=0;
			while (ie.Busy){
				Application.DoEvents();
				cnt++;
				System.Threading.Thread.Sleep(200);
				if (cnt>WaitCount) return false;
			}
			System.Threading.Thread.Sleep(1000);
			return true;
		}
		/// <summary>
		/// クリックパラメータ(ログイン)
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="ctag"></param>
		public void ClickParam(InternetExplorer ie,HTMLDocument doc,string ctag){
			// ctag must have exactly three non-empty tab-separated parts (tag[:frame], attribute
			// kind, value); anything else clicks nothing. After a click the method waits for the
			// page to stop loading, and a timeout is ignored.
			if (ctag!="") {
				string[] sdata = ctag.Split('\t');
				if (sdata.Length==3 && sdata[0]!="" && sdata[1]!="" && sdata[2]!=""){
					ClickData(doc,sdata[0],sdata[1],sdata[2]);
					WaitInput(ie);
				}
			}
		}
		/// <summary>
		/// inputタグに値を入力
		/// </summary>
		/// <param name="inp"></param>
		/// <param name="pvalue"></param>
		public void SetInputValue(HTMLInputElement inp,string pvalue){
			// チェックボタンの場合は違う設定
			if (inp.type=="checkbox"){
				// Checkboxes take 'True' or 'False' text; a value Convert.ToBoolean rejects leaves
				// the box as it was.
				try{
					inp.@checked = System.Convert.ToBoolean(pvalue);
				}catch{}
			}else{
				// Every other input type receives the text unchanged.
				inp.value = pvalue;
			}
		}
		/// <summary>
		/// iEを解放
		/// </summary>
		/// <param name="ie"></param>
		public void ReleaseIe(InternetExplorer ie){
			// Errors from an object that is already released or not a COM object are swallowed.
			try{
				Marshal.ReleaseComObject(ie);
			}catch{
			}
		}
		/// <summary>
		/// iEを全て解放
		/// </summary>
		public void AllRelease(ListView lv){
			// Releases the shared browser and the browser of each entry stored in the ListView
			// item tags. The references are not nulled, so none of these objects may be used
			// afterwards. Every Tag must be a UrlInfo or null, or the cast throws.
			if (m_ie!=null){
				ReleaseIe(m_ie);
			}
			for (int i=0;i<lv.Items.Count;i++){
				UrlInfo uInfo = (UrlInfo)lv.Items[i].Tag;
				if (uInfo!=null && uInfo.m_ie!=null)	ReleaseIe(uInfo.m_ie);
			}
		}
		/// <summary>
		/// タグ名から取得
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="htype"></param>
		/// <returns></returns>
		public IHTMLElementCollection GetElement(HTMLDocument doc,string htype){
			// htype is a tag name, optionally followed by ':frame'. With '*' the frames are
			// searched in order and the first frame holding that tag wins; with a name only the
			// frame of that name is searched; with no colon the top document is searched. For
			// 'input:*' on a page with frames [menu, main], menu's inputs are returned if it has
			// any. A named frame that does not exist, or a frame search on a page without frames,
			// returns null.
			IHTMLElementCollection ic=null;
			if (htype.IndexOf(':')>-1){
				string[] sdata = htype.Split(':');
				if (sdata[1]=="*"){
					for (int i=0;i<doc.frames.length;i++){
						object oi = i;
						HTMLWindow2 window2 = (HTMLWindow2)doc.frames.item(ref oi);
						HTMLDocument doc2 = (HTMLDocument)window2.document;
						ic = doc2.getElementsByTagName(sdata[0]);
						if (ic.length>0) return ic;
					}
				}else{
					for (int i=0;i<doc.frames.length;i++){
						object oi = i;
						HTMLWindow2 window2 = (HTMLWindow2)doc.frames.item(ref oi);
						if (window2.name==sdata[1]){
							HTMLDocument doc2 = (HTMLDocument)window2.document;
							ic = doc2.getElementsByTagName(sdata[0]);
							return ic;
						}
					}
				}
			}else{
				ic = doc.getElementsByTagName(htype);
			}
			return ic;
		}
		/// <summary>
		/// データを入力する
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="htype"></param>
		/// <param name="tag"></param>
		/// <param name="pname"></param>
		/// <param name="pvalue"></param>
		/// <returns></returns>
		public bool InputData(HTMLDocument doc,string htype,string tag,string pname,string pvalue){
			// Looks for the first input whose name or id (chosen by tag) equals pname and sets its
			// value. If none matches, the scan repeats for up to five passes with a one-second
			// sleep between them, giving the page about four seconds to render. Any other tag
			// value waits out all passes and returns false.
			int chkno = 0;
			int loopno = 0;
			while (loopno==0){
				foreach(HTMLInputElement inp in GetElement(doc,htype)){
					if (tag=="name") {
						if (inp.name==pname){
							SetInputValue(inp,pvalue);
							return true;
						}
					}else if (tag=="id") {
						if (inp.id==pname){
							SetInputValue(inp,pvalue);
							return true;
						}
					}
				}
				chkno++;
				if (chkno<5){
					System.Threading.Thread.Sleep(1000);
				}else{
					loopno=1;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns the text between the first pair of double quotes after the first occurrence of
		/// name, e.g. name 'onclick' in '&lt;a onclick="go(1)"&gt;' gives go(1). Returns empty when
		/// the name or either quote is missing. The search is case-sensitive and takes the next
		/// quotes after the name, wherever they belong.
		/// </summary>
		public string GetAttributeValue(string nai,string name){
			string retvalue="";
			int pa = nai.IndexOf(name);
			if (pa>-1){
				int pq1 = nai.IndexOf("\"",pa);
				if (pq1>-1){
					int pq2 = nai.IndexOf("\"",pq1+1);
					if (pq2>-1){
						retvalue = nai.Substring(pq1+1,pq2-pq1-1);
					}
				}
			}
			return retvalue;
		}
		/// <summary>
		/// ボタンをクリックする
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="htype"></param>
		/// <param name="tag"></param>
		/// <param name="pname"></param>
		/// <returns></returns>
		public bool ClickData(HTMLDocument doc,string htype,string tag,string pname){
			// Chooses the element family from the tag part before any ':' (input, a or button) and
			// clicks the first element whose selected attribute matches pname, returning true.
			// Other tag names, or no match, return false with no retry. For anchors a pname
			// starting with '*' matches as a substring, so '*detail' hits any href containing
			// 'detail'.
			string[] sdata = htype.Split(':');
			if (sdata[0]=="input"){
				foreach(HTMLInputElement inp in GetElement(doc,htype)){
					if (tag=="name") {
						if (inp.name==pname){
							inp.click();
							return true;
						}
					}else if (tag=="id") {
						if (inp.id==pname){
							inp.click();
							return true;
						}
					}else if (tag=="value") {
						if (inp.value==pname){
							inp.click();
							return true;
						}
					}else if (tag=="alt") {
						if (inp.alt==pname){
							inp.click();
							return true;
						}
					}else if (tag=="tabIndex") {
						try{
							// A pname that does not convert to a short number is caught, and that
							// element is passed over.
							if (inp.tabIndex==System.Convert.ToInt16(pname)){
								inp.click();
								return true;
							}
						}catch{
						}
					}
				}
			}else if (sdata[0]=="a"){
				foreach(HTMLAnchorElement ha in GetElement(doc,htype)){
					if (tag=="href") {
						if (pname.StartsWith("*")){
							if (ha.href.IndexOf(pname.Substring(1))>-1){
								ha.click();
								return true;
							}
						}else{
							if (ha.href==pname){
								ha.click();
								return true;
							}
						}
					}else if (tag=="tabIndex") {
						try{
							if (ha.tabIndex==System.Convert.ToInt16(pname)){
								ha.click();
								return true;
							}
						}catch{
						}
					}else if (tag=="id") {
						if (ha.id==pname){
							ha.click();
							return true;
						}
					}else if (tag=="innerText") {
						if (ha.innerText==pname){
							ha.click();
							return true;
						}
					}else if (tag=="onClick") {
						// The quoted value after the lower-case text onclick in the element's
						// markup is compared, exactly or as a substring when pname starts with
						// '*'.
						string sout = GetAttributeValue(ha.outerHTML,"onclick");
						if (pname.StartsWith("*")){
							if (sout.IndexOf(pname.Substring(1))>-1){
								ha.click();
								return true;
							}
						}else{
							if (sout == pname) {
								ha.click();
								return true;
							}
						}
					}
				}
			}else if (sdata[0]=="button"){
				foreach(HTMLButtonElement ha in GetElement(doc,htype)){
					if (tag=="value") {
						if (ha.value==pname){
							ha.click();
							return true;
						}
					}else if (tag=="innerText") {
						if (ha.innerText==pname){
							ha.click();
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// ログインＩＤ、パスワードをから自動入力
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="sdata"></param>
		/// <param name="tag"></param>
		public void InputParam(HTMLDocument doc,string sdata,string tag){
			// ログイン
			if (tag!="" && sdata!=""){
				// tag is 'tag[:frame]<TAB>kind<TAB>fieldname'. An empty value or descriptor enters
				// nothing, so blank credentials leave their fields untouched.
				string[] sdata2 = tag.Split('\t');
				// ID指定が３つ
				if (sdata2.Length==3 && sdata2[0]!="" && sdata2[1]!="" && sdata2[2]!=""){
					InputData(doc,sdata2[0],sdata2[1],sdata2[2],sdata);
				}
			}
		}
		/// <summary>
		/// ログインＩＤ、パスワードをから自動入力
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="sdata"></param>
		/// <param name="tag"></param>
		public void InputParam(HTMLDocument doc,string[] sdata,string tag){
			// Extends the descriptor to several field names: field sdata2[i] for i from 2 receives
			// sdata[i-2], so 'input<TAB>name<TAB>a<TAB>b' fills a with sdata[0] and b with
			// sdata[1]. sdata needs at least as many entries as there are field names; a shortfall
			// throws after the earlier fields are filled and is swallowed.
			try{
				if (tag!=""){
					string[] sdata2 = tag.Split('\t');
					if (sdata2.Length>=3 && sdata2[0]!="" && sdata2[1]!="" && sdata2[2]!=""){
						for (int i=2;i<sdata2.Length;i++){
							InputData(doc,sdata2[0],sdata2[1],sdata2[i],sdata[i-2]);
						}
					}
				}
			}catch{}
		}
		/// <summary>
		/// 暗証番号マップを取得
		/// </summary>
		/// <param name="ExePasswdMap"></param>
		/// <returns></returns>
		public string[][] GetPasswdMap(string ExePasswdMap){
			// Builds rows from comma fields 2 onward, each split on '/'; the first two fields are
			// ignored and empty input returns null. The text needs at least two comma fields,
			// since exactly two yields zero rows and one makes the array size negative.
			string[][] pmap=null;
			if (ExePasswdMap!=""){
				string[] arr1 = ExePasswdMap.Split(',');
				pmap = new string[arr1.Length-2][];
				for (int i=2;i<arr1.Length;i++){
					pmap[i-2] = arr1[i].Split('/');
				}
			}
			return pmap;
		}
		/// <summary>
		/// 確認番後の画面に応じた数字を入力
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="ExeType"></param>
		/// <param name="ConfirmMap"></param>
		/// <param name="ConfirmId"></param>
		public void ConfirmUser(HTMLDocument doc,int ExeType,string ConfirmMap,string ConfirmId){
			// Fills confirmation digits by reading which map cells the page asks for. ExeType 7,
			// 100 and 103 select a page layout; any other value, or an empty map, enters nothing.
			string[][] pmap = GetPasswdMap(ConfirmMap);
			if (pmap!=null){
				
				// 神戸信金
				if (ExeType==7){
					// Each strong element with exactly two characters, a letter A-J then a digit
					// 0-4, names a column and a row: 'C3' gives pno 2 and tno 3, so pmap[3][2]
					// goes into field sid[cnt+2]. cnt counts every two-character strong element,
					// matched or not, so field names stay paired with their positions on the page.
					string[] sid = ConfirmId.Split('\t');
					int cnt=0;
					foreach(HTMLPhraseElementClass pec in GetElement(doc,"strong")){
						if (pec.innerText!=null && pec.innerText.Length==2){
							int pno = -1;
							switch (pec.innerText.Substring(0,1)){
								case "A":pno=0;break;
								case "B":pno=1;break;
								case "C":pno=2;break;
								case "D":pno=3;break;
								case "E":pno=4;break;
								case "F":pno=5;break;
								case "G":pno=6;break;
								case "H":pno=7;break;
								case "I":pno=8;break;
								case "J":pno=9;break;
							}
							int tno = -1;
							switch (pec.innerText.Substring(1,1)){
								case "0":tno=0;break;
								case "1":tno=1;break;
								case "2":tno=2;break;
								case "3":tno=3;break;
								case "4":tno=4;break;
							}
							if (tno>-1 && pno>-1) {
								InputData(doc,sid[0],sid[1],sid[cnt+2],pmap[tno][pno]);
							}
							cnt++;
						}
					}
				// オリックス
				}else if (ExeType==100){
					// Walks the cells of the tables in frame 'main'. A label cell ending with the
					// marker text sets cnt to the digit position it names; the next cell, if it
					// holds an input, receives pmap[0][cnt-1], so position 3 enters the third
					// entry of the first map row. Any cell that is not such a label puts cnt back
					// to -1, so only the cell right after a label is filled.
					int cnt=-1;
					foreach(HTMLTableClass htc in GetElement(doc,"table:main")){
						foreach(HTMLTableRow htr in htc.getElementsByTagName("tr")){
							foreach(HTMLTableCell htd in htr.getElementsByTagName("td")){
								if (cnt>-1){
									IHTMLElementCollection ic = htd.getElementsByTagName("input");
									if (ic.length>0){
										foreach(HTMLInputElement lnk in ic){
											lnk.value = pmap[0][cnt-1];
											cnt=-1;
										}
									}
								}
								if (htd.innerText!=null){
									//　n番目の数字（１桁）
									if (htd.innerText.EndsWith("番目の数字（１桁）")){
										int ei = htd.innerText.IndexOf("番目の数字（１桁）");
										if (htd.innerText.StartsWith("確認番号のうち")){
											try{
												// Label with the seven-character prefix: the number
												// is the text between index 7 and the start of the
												// marker.
												cnt = System.Convert.ToInt32(htd.innerText.Substring(7,ei-7));
											}catch{}
										}else if (ei<3){
											try{
												//　n番目の数字
												cnt = System.Convert.ToInt32(htd.innerText.Substring(0,ei));
											}catch{}
										}
									}else{
										cnt=-1;
									}
								}else{
									cnt=-1;
								}
							}
						}
					}
				// みずほ
				}else if (ExeType==103){
					// Reads th cells whose text has a fixed layout, taking the two one-based digit
					// positions from the single characters at indexes 5 and 9. Positions 2 and 7
					// enter pmap[0][1] and pmap[0][6] into fields sid[2] and sid[3].
					foreach(HTMLTableCell htd in GetElement(doc,"th")){
						if (htd.innerText!=null){
							if (htd.innerText.StartsWith("左から\r\n") && htd.innerText.EndsWith("桁目を入力して下さい。")){
								string s1 = htd.innerText.Substring(5,1);
								string s2 = htd.innerText.Substring(9,1);
								int[] ln = new int[]{-1,-1};
								try{
									ln[0] = System.Convert.ToInt32(s1);
									ln[1] = System.Convert.ToInt32(s2);
								}catch{
								}
								// Both positions must parse; if either fails it stays -1 and
								// nothing is entered for this cell.
								if (ln[0]>-1 && ln[1]>-1){
									string[] sid = ConfirmId.Split('\t');
									for (int i=0;i<2;i++){
										InputData(doc,sid[0],sid[1],sid[i+2],pmap[0][ln[i]-1]);
									}
								}
								
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// ９桁または５桁の番号と名前を自動入力
		/// </summary>
		/// <param name="wc"></param>
		/// <returns></returns>
		public bool SetAutoData(WindowCtrl wc,string Id,string sdata){
			// Id is 'control<TAB>kind' and must have exactly two parts: EDIT types sdata into the
			// control, CHECKBUTTON sets its check from sdata, BUTTON presses it. An empty value or
			// Id skips the step, and the result is true in every case.
			if (sdata!="" && Id!=""){
				string[] sdata2 = Id.Split('\t');
				if (sdata2.Length==2){
					if (sdata2[1].ToUpper()=="EDIT"){
						wc.InputText(sdata2[0],sdata);
					}else if (sdata2[1].ToUpper()=="CHECKBUTTON"){
						wc.SetCheck(sdata2[0],sdata);
					}else if (sdata2[1].ToUpper()=="BUTTON"){
						wc.ButtonClick(sdata2[0]);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// クリックデータを探す
		/// </summary>
		/// <param name="wc"></param>
		/// <param name="Id"></param>
		/// <returns></returns>
		public bool SetAutoClick(WindowCtrl wc,string Id){
			// Presses the control named before the first tab; true is returned whether or not Id
			// was set.
			if (Id!=""){
				string[] sdata2 = Id.Split('\t');
				wc.ButtonClick(sdata2[0]);
			}
			return true;
		}
		/// <summary>
		/// ９＆５桁認証をする
		/// </summary>
		/// <param name="uInfo"></param>
		/// <returns></returns>
		public bool AuthFunc(UrlInfo uInfo){
			// Fills a native window found by uInfo.Window with the seven value/descriptor pairs in
			// a fixed order, after a one-second pause, then clicks ClickId when UserCick is false.
			// Returns false only when the window is not found.
			WindowCtrl wc = new WindowCtrl();
			// ウィンドウを見つける
			if (wc.FindWindow(uInfo.Window)){
				// 自動入力
				Thread.Sleep(1000);
				SetAutoData(wc,uInfo.LoginId,uInfo.Login);
				SetAutoData(wc,uInfo.Login2Id,uInfo.Login2);
				SetAutoData(wc,uInfo.Login3Id,uInfo.Login3);
				SetAutoData(wc,uInfo.PasswdId,uInfo.Passwd);
				SetAutoData(wc,uInfo.Passwd2Id,uInfo.Passwd2);
				SetAutoData(wc,uInfo.InfoId,uInfo.Info);
				SetAutoData(wc,uInfo.Info2Id,uInfo.Info2);
				if (!uInfo.UserCick) SetAutoClick(wc,uInfo.ClickId);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Handles new-window requests from browsers opened by OpenInternetExplorer: when currentie
		/// is set, the target URL is loaded there and the pop-up is cancelled; when it is null the
		/// new window opens normally. Navigation errors are swallowed.
		/// </summary>
		private void ie_NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl){
			try{
				if (currentie!=null){
					object flags = null;
					object targetFrameName = null;
					object postData=null;
					object headers =null;
					currentie.Navigate(bstrUrl,ref flags,ref targetFrameName,ref postData,ref headers);
					Cancel = true;
				}
			}catch{
			}
		}
		/// <summary>
		/// IEを取得
		/// </summary>
		/// <param name="uInfo"></param>
		/// <returns></returns>
		public InternetExplorer GetInternetExplorer(UrlInfo uInfo){
			// Returns the browser OpenInternetExplorer would have used for this entry, following
			// the same IndividualOpen setting, or null when none is held or the Visible probe
			// throws. Unlike the IsAlive checks, a dead handle is not released here.
			if (!Program.m_util.GetProfileBool("Passwd","IndividualOpen",false)){
				if (m_ie!=null){
					try{
						var b = m_ie.Visible;
					}catch{ return null; }
					return m_ie;
				}
			}else{
				if (uInfo!=null && uInfo.m_ie!=null){
					try{
						var b = uInfo.m_ie.Visible;
					}catch{ return null; }
					return uInfo.m_ie;
				}
			}
			return null;
		}

		/// <summary>
		/// ログイン、インフォ、パスワードなどの自動入力
		/// </summary>
		/// <param name="uInfo"></param>
		public void SetLoginPasswd(UrlInfo uInfo){
			// Fills the login page in a fixed order: up to three login fields, the login click
			// (which waits for the page to settle), then password, second password and two info
			// fields, and finally ClickId when UserCick is false. Any exception stops the sequence
			// silently.
			InternetExplorer ie= GetInternetExplorer(uInfo);
			if (ie!=null){
				HTMLDocument doc = (HTMLDocument)ie.Document;
				try{
					//　ログイン
					InputParam(doc,uInfo.Login,uInfo.LoginId);
					InputParam(doc,uInfo.Login2,uInfo.Login2Id);
					InputParam(doc,uInfo.Login3,uInfo.Login3Id);
					//　ログインクリック
					ClickParam(ie,doc,uInfo.LoginClickId);
					//　暗証番号
					InputParam(doc,uInfo.Passwd,uInfo.PasswdId);
					//　顧客情報
					InputParam(doc,uInfo.Passwd2,uInfo.Passwd2Id);
					InputParam(doc,uInfo.Info,uInfo.InfoId);
					InputParam(doc,uInfo.Info2,uInfo.Info2Id);
					
					//ログイン属性(毎回ボタンを押さない）
					// ボタンの自動クリックの設定がされていなければ
					if (!uInfo.UserCick){
						ClickParam(ie,doc,uInfo.ClickId);
					}
					// Reached only when every step succeeded, so an exception leaves this document
					// reference unreleased.
					Marshal.ReleaseComObject(doc);
				}catch{
				}
			}
		}
		/// <summary>
		/// ネット銀行１（ジャパンネット銀行）
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="ExePasswdMap"></param>
		public void InputNetBank(HTMLDocument doc,string ExePasswdMap,string Id1,string Id2){
			// Rows come from comma fields 2 onward into an array of four, so the map may hold at
			// most six comma fields. Each div ending with the marker text starts with a
			// three-character 'letter-digit' code: letter A-F, full or half width, picks the
			// column and the digit the one-based row, so 'B-3' reads pmap[2][1]. The first such
			// code fills Id1, the second fills Id2, and the method returns.
			string[] sdata = ExePasswdMap.Split(',');
			string[][] pmap = new string[4][];
			for (int i=2;i<sdata.Length;i++){
				pmap[i-2] = sdata[i].Split('/');
			}
			int cnt=0;
			foreach(HTMLDivElementClass span in GetElement(doc,"div")){
				if (span.innerText!=null){
					if (span.innerText.EndsWith("を入力")){
						string s1 = span.innerText.Substring(0,3);
						string[] stemp = s1.Split('-');
						if (stemp.Length==2){
							int mm = -1;
							int mm2 = -1;
							switch (stemp[0]){
								case "Ａ":mm2=0;break;
								case "A":mm2=0;break;
								case "Ｂ":mm2=1;break;
								case "B":mm2=1;break;
								case "Ｃ":mm2=2;break;
								case "C":mm2=2;break;
								case "Ｄ":mm2=3;break;
								case "D":mm2=3;break;
								case "Ｅ":mm2=4;break;
								case "E":mm2=4;break;
								case "Ｆ":mm2=5;break;
								case "F":mm2=5;break;
							}
							try{
								mm = System.Convert.ToInt32(stemp[1])-1;
							}catch{
							}
							if (mm>-1 && mm2>-1){
								if (cnt==0){
									InputParam(doc,pmap[mm][mm2],Id1);
									cnt++;
								}else if (cnt==1){
									InputParam(doc,pmap[mm][mm2],Id2);
									return;
								}
							}
							
						}
					}
				}
			}
		}
		/// <summary>
		/// アクティブなElementを取得
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public HTMLInputElement GetActiveElement(HTMLDocument doc){
			// Without frames, the document's active element is cast directly, which throws when it
			// is not an input. With frames, the active element of the first frame where the cast
			// succeeds and is not null is returned, or null if there is none.
			HTMLInputElement hie=null;
			if (doc.frames.length==0){
				hie = (HTMLInputElement)doc.activeElement;
				return hie;
			}else{
				for (int i=0;i<doc.frames.length;i++){
					object oi = i;
					HTMLWindow2 window2 = (HTMLWindow2)doc.frames.item(ref oi);
					HTMLDocument doc2 = (HTMLDocument)window2.document;
					try{
						hie = (HTMLInputElement)doc2.activeElement;
						if (hie!=null) return hie;
					}catch{
					}
				}
			}
			return null;
		}
		/// <summary>
		/// ご契約カードの乱数表
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public RansuInfo GetRansuu(HTMLDocument doc){
			// Parses a paragraph starting with the marker text by fixed markers: the row number
			// lies between the last '、' before the row marker and that marker, the column number
			// after the last 'の' before the column marker, the direction is the character right
			// after the 'from' marker (right, left, up, down give 0, 1, 2, 3), and the count runs
			// from two characters past it up to the first '桁'. If several paragraphs match, the
			// last one wins, and a parse failure keeps whatever was set before it.
			RansuInfo ri = new RansuInfo();
			foreach(HTMLParaElementClass span in GetElement(doc,"p")){
				if (span.innerText!=null){
					if (span.innerText.StartsWith("ご契約カードの乱数表で")){
						try{
							int no = span.innerText.IndexOf("行目の");
							int no1 = span.innerText.LastIndexOf("、",no)+1;
							int no2 = span.innerText.IndexOf("列目の");
							int no3 = span.innerText.LastIndexOf("の",no2)+1;
							int no4 = span.innerText.IndexOf("数字から")+4;
							int no5 = span.innerText.IndexOf("桁");
							ri.row = System.Convert.ToInt32(span.innerText.Substring(no1,no-no1));
							ri.col = System.Convert.ToInt32(span.innerText.Substring(no3,no2-no3));
							string spp = span.innerText.Substring(no4,1);
							if (spp=="右" || spp=="左" || spp=="下" || spp=="上"){
								switch(spp){
									case "右":ri.arrow = 0;break;
									case "左":ri.arrow = 1;break;
									case "上":ri.arrow = 2;break;
									case "下":ri.arrow = 3;break;
								}
							}
							ri.cnt = System.Convert.ToInt32(span.innerText.Substring(no4+2,no5-no4-2));
						}catch{
						}
					}
				}
			}
			return ri;
		}
		/// <summary>
		/// ごりよう雇用カードの情報を取得
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public RansuInfo GetGoriyouCard(HTMLDocument doc){
			// In a span containing both marker phrases, the second character is one of five kana
			// mapped to columns 1 to 5 and the eighth character is the row digit. cnt is fixed at
			// 1 and arrow at 0, so GetMapCodeByRansuInfo returns a single map entry.
			RansuInfo ri = new RansuInfo();
			foreach(HTMLSpanElementClass span in GetElement(doc,"span")){
				if (span.innerText!=null){
					if (span.innerText.IndexOf("の下と")>-1 && span.innerText.IndexOf("の右")>-1){
						try{
							string ssp = span.innerText.Substring(1,1);
							string ssp1 = span.innerText.Substring(7,1);
							switch (ssp){
								case "あ":ri.col = 1;break;
								case "い":ri.col = 2;break;
								case "う":ri.col = 3;break;
								case "え":ri.col = 4;break;
								case "お":ri.col = 5;break;
							}
							ri.row = System.Convert.ToInt32(ssp1);
						}catch{
						}
						ri.cnt = 1;
						ri.arrow = 0;
					}
				}
			}
			return ri;
		}
		/// <summary>
		/// みずほ銀行のパスワードを取得
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public int[] GetMizuhoPasswd(HTMLDocument doc){
			// Collects the leading digit of each font element ending with the position marker, in
			// page order, into four slots; unused slots stay 0. A non-digit lead, or a fifth match
			// past the array, lands in the catch and returns null.
			int[] ret = new int[4];
			int pno=0;
			foreach(HTMLFontElementClass span in GetElement(doc,"font")){
				if (span.innerText!=null){
					if (span.innerText.EndsWith("番目")){
						try{
							ret[pno] = System.Convert.ToInt32(span.innerText.Substring(0,1));
							pno++;
						}catch{
							return null;
						}
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// みずほ銀行の値を取得
		/// </summary>
		/// <param name="mp"></param>
		/// <param name="ExePasswdMap"></param>
		/// <returns></returns>
		public string[] GetMizuhoPasswdValue(int[] mp,string ExePasswdMap){
			// Maps each one-based position to an entry of the first map row (comma field 2 split
			// on '/'): positions [2,4] give entries 1 and 3. Every position must lie between 1 and
			// the row length, so a 0 left in an unused slot throws.
			string[] ret = new string[mp.Length];
			string[] ar1 = ExePasswdMap.Split(',');
			string[] ar2 = ar1[2].Split('/');
			for (int i=0;i<mp.Length;i++){
				ret[i] = ar2[mp[i]-1];
			}
			return ret;
		}
		
		
		/// <summary>
		/// 特定のテーブルを取得
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="tag"></param>
		/// <param name="thtd"></param>
		/// <param name="thss"></param>
		/// <returns></returns>
		public HTMLTableClass GetPasswdTable(HTMLDocument doc,string tag,string thtd,string thss){
			// Returns the first table having a row whose first thtd cell text starts with thss;
			// the break limits the check to that first cell of each row.
			foreach(HTMLTableClass htc in GetElement(doc,tag)){
				foreach(HTMLTableRowClass htr in htc.getElementsByTagName("tr")){
					IHTMLElementCollection sp1 = htr.getElementsByTagName(thtd);
					if (sp1.length>0){
						// 先頭のセルだけを調べる
						foreach(HTMLTableCell sp in sp1){
							if (sp.innerText!=null){
								if (sp.innerText.StartsWith(thss)){
									return htc;
								}
							}
							break;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// テーブルから数値を取得して入力
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="ExePasswdMap"></param>
		public void InputTablePasswd(HTMLDocument doc,string ExePasswdMap){
			// Row 0 of the found table is skipped as the header; for data row r and td index c,
			// the first input in that cell receives pmap[r-1][c]. cnt2 counts every td, with or
			// without an input, so map columns follow page columns: the second data row's third
			// cell gets pmap[1][2]. The map array holds four rows, so the text may carry at most
			// six comma fields.
			string[] pm = ExePasswdMap.Split(',');
			string[][] pmap = new string[4][];
			for (int i=2;i<pm.Length;i++){
				pmap[i-2] = pm[i].Split('/');
			}
			HTMLTableClass htc = GetPasswdTable(doc,"table","th","ア");
			if (htc!=null){
				int cnt1=0;
				int cnt2=0;
				IHTMLElementCollection sp1 = htc.getElementsByTagName("tr");
				foreach(HTMLTableRowClass htr in sp1){
					if (cnt1>0){
						IHTMLElementCollection sp2 = htr.getElementsByTagName("td");
						cnt2=0;
						foreach(HTMLTableCell sp in sp2){
							IHTMLElementCollection sp3 = sp.getElementsByTagName("input");
							if (sp3.length>0){
								foreach(HTMLInputElementClass inp in sp3){
									// Only the first input of a cell is filled; the break stops
									// after it.
									inp.value = pmap[cnt1-1][cnt2];
									break;
								}
							}
							cnt2++;
						}
					}
					cnt1++;
				}
			}
		}
		
		/// <summary>
		/// 乱数情報から文字列を取得
		/// </summary>
		/// <param name="ri"></param>
		/// <param name="ExePasswdMap"></param>
		/// <returns></returns>
		public string GetMapCodeByRansuInfo(RansuInfo ri,string ExePasswdMap){
			// Starts at the one-based row and column and appends cnt entries, stepping by arrow
			// after each: row 2, col 3, arrow 0, cnt 2 joins pmap[1][2] and pmap[1][3]. A cnt of 0
			// or -1 gives an empty string, which callers treat as not found; an arrow matching no
			// case repeats the same cell.
			string ret="";
			string[] arr1 = ExePasswdMap.Split(',');
			string[][] pmap = new string[arr1.Length-2][];
			for (int i=2;i<arr1.Length;i++){
				pmap[i-2] = arr1[i].Split('/');
			}
			int arow = ri.row-1;
			int acol = ri.col-1;
			for (int i=0;i<ri.cnt;i++){
				ret += pmap[arow][acol];
				switch (ri.arrow){
					case 0:acol++;break;
					case 1:acol--;break;
					case 2:arow--;break;
					case 3:arow++;break;
				}
			}
			return ret;
		}
		/// <summary>
		/// Handles framed pages only. Scanning td cells frame by frame, the first four whose
		/// trimmed text is a short '(n)' give the digit positions; once all four are read, each
		/// later cell holding exactly one password input receives pmap[position-1] in the same
		/// order. Markers (2),(5),(1),(4) fill the inputs with entries 2, 5, 1 and 4 of the first
		/// map row. Both counters carry across frames, so the markers must come before the inputs
		/// in document order.
		/// </summary>
		public void InputCibaBankPasswd(HTMLDocument doc, string ExePasswdId,string ExePasswdMap){
			string[] pm = ExePasswdMap.Split(',');
			string[] pmap = pm[2].Split('/');
			int[] kaisu = new int[4]{0,0,0,0};
			char[] cjunk = "\r\n ".ToCharArray();
			int kaisuCnt=0;
			int inpcnt=0;
			if (doc.frames.length>0){
				for (int i=0;i<doc.frames.length;i++){
					object oi = i;
					HTMLWindow2 window2 = (HTMLWindow2)doc.frames.item(ref oi);
					HTMLDocument doc2 = (HTMLDocument)window2.document;
					foreach(HTMLTableCell tc in GetElement(doc2,"td")){
						if (tc.innerText!=null){
							string tt = tc.innerText.Trim(cjunk);
							// A length under 5 accepts both '(n)' and '(nn)'.
							if (tt.StartsWith("(") && tt.EndsWith(")") && tt.Length<5 && kaisuCnt<4){
								int pno = tt.IndexOf(")");
								string tts = tt.Substring(1,pno-1);
								try{
									kaisu[kaisuCnt] = System.Convert.ToInt32(tts);
									kaisuCnt++;
								}catch{};
							}
						}
						if (kaisuCnt==4 && inpcnt<4){
							IHTMLElementCollection ipc = tc.getElementsByTagName("input");
							if (ipc.length==1){
								foreach(HTMLInputElement ham in ipc){
									if (ham.type=="password"){
										try{
											ham.value = pmap[kaisu[inpcnt]-1];
											inpcnt++;
										}catch{}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// 群馬銀行のパスワードを取得
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="ExePasswdMap"></param>
		/// <returns></returns>
		public string GetGunmaBankPasswd(HTMLDocument doc, string ExePasswdMap){
			// In a span starting with the marker text, the first position is the number between
			// the last 'の' and the first '桁目', the second the number between the last '、' and the
			// next '桁目'. The two map entries are joined, so positions 3 and 7 give entry 3
			// followed by entry 7 of the first row. Returns null when no span matches, the second
			// position is missing, or either position fails to parse or is out of range.
			int[] selno = new int[2]{0,0};
			foreach(HTMLSpanElementClass span in GetElement(doc,"span")){
				if (span.innerText!=null){
					if (span.innerText.StartsWith("よろしければ取引確認番号の")){
						int no1 = span.innerText.IndexOf("桁目");
						int no2 = span.innerText.LastIndexOf("の",no1);
						string s1 = span.innerText.Substring(no2+1,no1-no2-1);
						try{
							selno[0]= System.Convert.ToInt32(s1);
						}catch{
						}
						no1 = span.innerText.IndexOf("桁目",no1+1);
						if (no1>-1){
							no2 = span.innerText.LastIndexOf("、",no1);
							s1 = span.innerText.Substring(no2+1,no1-no2-1);
							try{
								selno[1]= System.Convert.ToInt32(s1);
								string[] pm = ExePasswdMap.Split(',');
								string[] pmap = pm[2].Split('/');
								string spass = pmap[selno[0]-1] + pmap[selno[1]-1];
								return spass;
							}catch{
							}
						}
					}
				}
			}
			return null;
		}
		public void SetGunmaBankPasswd(HTMLDocument doc,int[] selno,string ExePasswdId,string ExePasswdMap){
			string[] pm = ExePasswdMap.Split(',');
			string[] pmap = pm[2].Split('/');
		}
		public void InputSinkinBobPasswd(HTMLDocument doc, string ExePasswdId, string ExePasswdMap){
			
			// Handles framed pages only. For each td holding spans only its first span is read,
			// and text of the form '(d)(k)' sets kaisuCnt from the digit and kaisu from the kana,
			// full or half width, with the eight kana mapping to 0 to 7. The map entry is picked
			// by kaisu alone; the digit only has to be present.
			string[] pm = ExePasswdMap.Split(',');
			string[] pmap = pm[2].Split('/');
			int kaisu = -1;
			char[] cjunk = "\r\n ".ToCharArray();
			int kaisuCnt=0;
			if (doc.frames.length>0){
				for (int i=0;i<doc.frames.length;i++){
					object oi = i;
					HTMLWindow2 window2 = (HTMLWindow2)doc.frames.item(ref oi);
					HTMLDocument doc2 = (HTMLDocument)window2.document;
					foreach(HTMLTableCell tc in GetElement(doc2,"td")){
						IHTMLElementCollection ipc1 = tc.getElementsByTagName("span");
						if (ipc1.length>0){
							kaisuCnt=-1;
							kaisu = -1;
							// 先頭のspanだけを調べる
							foreach(HTMLSpanElement span in ipc1){
								if (span.innerText!=null){
									string tt = span.innerText.Trim(cjunk);
									// Exactly six characters after trimming, with brackets at
									// positions 0, 2, 3 and 5, e.g. '(1)(k)'.
									if (tt.Length==6 && tt[0]=='(' && tt[2]==')' && tt[3]=='(' && tt[5]==')'){
										string tts = tt.Substring(1,1);
										try{
											kaisuCnt = System.Convert.ToInt32(tts);
										}catch{}
										tts = tt.Substring(4,1);
										switch(tts){
											case "ｱ" : kaisu=0;break;
											case "ア" : kaisu=0;break;
											case "ｲ" : kaisu=1;break;
											case "イ" : kaisu=1;break;
											case "ｳ" : kaisu=2;break;
											case "ウ" : kaisu=2;break;
											case "ｴ" : kaisu=3;break;
											case "エ" : kaisu=3;break;
											case "ｵ" : kaisu=4;break;
											case "オ" : kaisu=4;break;
											case "ｶ" : kaisu=5;break;
											case "カ" : kaisu=5;break;
											case "ｷ" : kaisu=6;break;
											case "キ" : kaisu=6;break;
											case "ｸ" : kaisu=7;break;
											case "ク" : kaisu=7;break;
										}
									}
								}
								break;
							}
						}
						// Also fires for a td without spans while values from an earlier labelled
						// td are still set, so a label and its input may sit in neighbouring
						// cells; both are reset after a fill.
						if (kaisuCnt>-1 && kaisu>-1){
							IHTMLElementCollection ipc2 = tc.getElementsByTagName("input");
							if (ipc2.length==1){
								foreach(HTMLInputElement ham in ipc2){
									if (ham.type=="password"){
										try{
											ham.value = pmap[kaisu];
											kaisuCnt = -1;
											kaisu = -1;
										}catch{}
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// テーブル１からパスワードを入力
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="ExePasswd"></param>
		/// <param name="ExePasswdId"></param>
		public void Input4Passwd(HTMLDocument doc, string ExePasswd,string ExePasswdId){
			// Needs a four-character ExePasswd. The first table with exactly one row of four td
			// cells gets one character per cell that holds a single input, in order, so '1234'
			// puts '1' into the first such cell. The method returns after that table even when
			// some of its cells had no input.
			if (ExePasswd.Length == 4){
				foreach(HTMLTableClass htc in GetElement(doc,"table")){
					// 行が一つだけだったら
					if (htc.getElementsByTagName("tr").length==1){
						
						foreach(HTMLTableRowClass htr in htc.getElementsByTagName("tr")){
							// 列が４つだったら
							if (htr.getElementsByTagName("td").length==4){
								int no=0;
								foreach(HTMLTableCell sp in htr.getElementsByTagName("td")){
									if (sp!=null){
										IHTMLElementCollection sp3 = sp.getElementsByTagName("input");
										if (sp3.length==1){
											foreach(HTMLInputElementClass inp in sp3){
												inp.value = ExePasswd.Substring(no,1);
												no++;
											}
										}
									}
								}
								return;
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// テーブルからパスワードを入力（もう1個）
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="ExePasswdMap"></param>
		public bool InputTablePasswd1(HTMLDocument doc,string ExePasswdMap){
			// Same filling as InputTablePasswd but keyed to a header cell starting with 'A',
			// without the four-row limit, and rows without td cells do not advance the map row.
			// Returns whether the table was found.
			HTMLTableClass htc = GetPasswdTable(doc,"table","th","A");
			if (htc!=null){
				string[] pm = ExePasswdMap.Split(',');
				string[][] pmap = new string[pm.Length-2][];
				for (int i=2;i<pm.Length;i++){
					pmap[i-2] = pm[i].Split('/');
				}
				int cnt1=0;
				int cnt2=0;
				bool head=true;
				IHTMLElementCollection sp1 = htc.getElementsByTagName("tr");
				foreach(HTMLTableRowClass htr in sp1){
					// 見出し行は飛ばす
					if (head){
						head=false;
						continue;
					}
					IHTMLElementCollection sp2 = htr.getElementsByTagName("td");
					if (sp2.length>0){
						cnt2=0;
						foreach(HTMLTableCell sp in sp2){
							IHTMLElementCollection sp3 = sp.getElementsByTagName("input");
							if (sp3.length>0){
								foreach(HTMLInputElementClass inp in sp3){
									inp.value = pmap[cnt1][cnt2];
									break;
								}
							}
							cnt2++;
						}
						cnt1++;
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// テーブルを一つ探して取得
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="tag"></param>
		/// <param name="ss"></param>
		/// <returns></returns>
		public HTMLTableClass GetPasswdTable1(HTMLDocument doc,string tag,string ss){
			// Only the top-left cell of each table is compared, with CR/LF removed, against the
			// prefix ss.
			foreach(HTMLTableClass htc in GetElement(doc,tag)){
				if (htc.rows.length>0){
					IHTMLTableRow htr = (IHTMLTableRow)htc.rows.item(null,0);
					if (htr.cells.length>0){
						HTMLTableCellClass tch = (HTMLTableCellClass)htr.cells.item(null,0);
						if (tch.innerText!=null){
							if (tch.innerText.Replace("\r\n","").StartsWith(ss)) return htc;
						}
					}
				}
			}
			return null;
		}
		/// <summary>
		/// テーブルから入力（その３）
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="ExePasswdId"></param>
		/// <param name="ExePasswdMap"></param>
		public void Input7Passwd(HTMLDocument doc, string ExePasswdId, string ExePasswdMap){
			// Finds the table in frame 'main' whose first cell starts with the marker. In its rows
			// at indexes 3 and 6, each td holding exactly one input receives the entry of map row
			// 0 or 1, respectively, at that td's index.
			HTMLTableClass htc = GetPasswdTable1(doc,"table:main","▼キャッシュカードの裏面に記載された");
			if (htc!=null){
				string[] ar1 = ExePasswdMap.Split(',');
				string[][] pmap = new string[ar1.Length-2][];
				for (int i=0;i<ar1.Length-2;i++){
					pmap[i] = ar1[i+2].Split('/');
				}
				int rowCnt=0;
				foreach(HTMLTableRowClass htr in htc.rows){
					if (rowCnt==3 || rowCnt==6){
						IHTMLElementCollection tds = htr.getElementsByTagName("td");
						int cnt=0;
						foreach(HTMLTableCell htd in tds){
							if (htd!=null){
								IHTMLElementCollection tds2 = htd.getElementsByTagName("input");
								if (tds2.length==1){
									foreach(HTMLInputElementClass iec in tds2){
										if (rowCnt==3){
											iec.value = pmap[0][cnt];
										}else{
											iec.value = pmap[1][cnt];
										}
									}
								}
							}
							cnt++;
						}
					}
					rowCnt++;
				}
			}
		}
		
		
		

		/// <summary>
		/// ログインパスワード入力
		/// </summary>
		/// <param name="uInfo"></param>
		/// <param name="type"></param>
		public void InputLoginPasswd(UrlInfo uInfo,int type){
			// Types the chosen value into the page's focused field, so the cursor must be placed
			// first: type 0, 1 and 5 enter the three login values, 2 the password, 3 the second
			// password, and 4 runs the strategy chosen by ExePasswdType. Several type-4 strategies
			// ignore focus and fill the fields they find themselves. Any failure, such as focus on
			// a non-input element, ends the method silently.
			InternetExplorer ie= GetInternetExplorer(uInfo);
			if (ie!=null){
				HTMLDocument doc = (HTMLDocument)ie.Document;
				try{
					if (type==0){
						HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
						hie.value = uInfo.Login;
					}else if (type==1){
						HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
						hie.value = uInfo.Login2;
					}else if (type==5){
						HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
						hie.value = uInfo.Login3;
					//　パスワード
					}else if (type==2){
						HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
						hie.value = uInfo.Passwd;
					//　顧客情報
					}else if (type==3){
						HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
						hie.value = uInfo.Passwd2;
					//　第二パスワード
					}else if (type==4){
						//　固定値入力
						if (uInfo.ExePasswdType==0){
							HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
							hie.value = uInfo.ExePasswd;
						//　画像なしナンバー入力
						}else if (uInfo.ExePasswdType==1){
							// On framed pages the focused input is taken from the first frame that
							// has one, and nothing happens if none does.
							HTMLInputElement hie = GetActiveElement(doc);
							if (hie!=null){
								// TopMost is cleared while the modal dialog is open and then
								// restored to its earlier value, whatever the dialog returns.
								bool tm = m_form1.TopMost;
								m_form1.TopMost = false;
								InputSecMap dlg = new InputSecMap();
								dlg.MapData = uInfo.ExePasswdMap;
								dlg.doc = doc;
								if (dlg.ShowDialog()== DialogResult.OK){
									hie.value = dlg.textBox1.Text;
								}
								m_form1.TopMost = tm;
							}
						// 第２暗証番号入力タイプ（ワンタイムパスワード）
						}else if (uInfo.ExePasswdType==2){
							// The focused element is captured before the dialog opens, so the
							// entered code goes to the field that had focus at that moment.
							HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
							RansuInfo ri = GetRansuu(doc);
							bool tm = m_form1.TopMost;
							m_form1.TopMost = false;
							InputSecMap dlg = new InputSecMap();
							dlg.MapData = uInfo.ExePasswdMap;
							dlg.m_ri = ri;
							if (dlg.ShowDialog()== DialogResult.OK){
								hie.value = dlg.textBox1.Text;
							}
							m_form1.TopMost = tm;
						// みずほ
						}else if (uInfo.ExePasswdType==3){
							int[] mp = GetMizuhoPasswd(doc);
							if (mp!=null){
								string[] str = GetMizuhoPasswdValue(mp,uInfo.ExePasswdMap);
								// Fixed field names: the four positions fill Anshu2, Anshu2_2,
								// Anshu2_3 and Anshu2_4 in order.
								InputParam(doc,str,"input\tname\tAnshu2\tAnshu2_2\tAnshu2_3\tAnshu2_4");
							}
						// テーブルの数字を取得する
						}else if (uInfo.ExePasswdType==4){
							InputTablePasswd(doc,uInfo.ExePasswdMap);
						// ごりよう雇用カード
						}else if (uInfo.ExePasswdType==5){
							HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
							RansuInfo ri = GetGoriyouCard(doc);
							string spass = GetMapCodeByRansuInfo(ri,uInfo.ExePasswdMap);
							if (spass!=""){
								hie.value = spass;
							}
						// 住信ネット銀行
						}else if (uInfo.ExePasswdType==6){
							//　固定値入力
							InputParam(doc,uInfo.ExePasswd,"input\tname\ttransPW");
							// Field names are fixed for this layout here, whereas SetExePasswd
							// reads them from ExePasswdId.
							InputNetBank(doc,uInfo.ExePasswdMap,"input\tname\tlv3AuthValue1","input\tname\tlv3AuthValue2");
						}else if (uInfo.ExePasswdType==8){
							Input4Passwd(doc,uInfo.ExePasswd,uInfo.ExePasswdId);
							InputTablePasswd1(doc,uInfo.ExePasswdMap);
						}else if (uInfo.ExePasswdType==9){
							Input7Passwd(doc,uInfo.ExePasswdId,uInfo.ExePasswdMap);
						}else if (uInfo.ExePasswdType==101){
							InputCibaBankPasswd(doc,uInfo.ExePasswdId,uInfo.ExePasswdMap);
						}else if (uInfo.ExePasswdType==102){
							HTMLInputElement hie = (HTMLInputElement)doc.activeElement;
							string spass = GetGunmaBankPasswd(doc,uInfo.ExePasswdMap);
							if (spass!=null){
								hie.value = spass;
							}
						}else if (uInfo.ExePasswdType==104){
							InputSinkinBobPasswd(doc,uInfo.ExePasswdId,uInfo.ExePasswdMap);
						}
					}
					Marshal.ReleaseComObject(doc);
				}catch{
				}
			}
		}
		// 第三暗証番号
		public void SetExePasswd(UrlInfo uInfo){

			// Runs the same ExePasswdType strategies as type 4 of InputLoginPasswd, but writes
			// through the field descriptors in ExePasswdId instead of the focused element.
			InternetExplorer ie= GetInternetExplorer(uInfo);
			if (ie!=null){
				HTMLDocument doc = (HTMLDocument)ie.Document;
				try{
					//　固定値入力
					if (uInfo.ExePasswdType==0){
						InputParam(doc,uInfo.ExePasswd,uInfo.ExePasswdId);
					//　画像なしナンバー入力
					}else if (uInfo.ExePasswdType==1){
						bool tm = m_form1.TopMost;
						m_form1.TopMost = false;
						InputSecMap dlg = new InputSecMap();
						dlg.MapData = uInfo.ExePasswdMap;
						dlg.doc = doc;
						
						if (dlg.ShowDialog()== DialogResult.OK){
							InputParam(doc,dlg.textBox1.Text,uInfo.ExePasswdId);
						}
						m_form1.TopMost = tm;
					// 第２暗証番号入力タイプ（ワンタイムパスワード）
					}else if (uInfo.ExePasswdType==2){
						RansuInfo ri = GetRansuu(doc);

						bool tm = m_form1.TopMost;
						m_form1.TopMost = false;
						InputSecMap dlg = new InputSecMap();
						dlg.MapData = uInfo.ExePasswdMap;
						dlg.m_ri = ri;
						if (dlg.ShowDialog()== DialogResult.OK){
							InputParam(doc,dlg.textBox1.Text,uInfo.ExePasswdId);
						}
						m_form1.TopMost = tm;
					// みずほ
					}else if (uInfo.ExePasswdType==3){
						int[] mp = GetMizuhoPasswd(doc);
						if (mp!=null){
							string[] str = GetMizuhoPasswdValue(mp,uInfo.ExePasswdMap);
							InputParam(doc,str,uInfo.ExePasswdId);
						}
					// テーブルの数字を取得する
					}else if (uInfo.ExePasswdType==4){
						//　テーブルパスワード入力
						InputTablePasswd(doc,uInfo.ExePasswdMap);
					// ごりよう雇用カード
					// 暗証番号の自動入力画像認式
					}else if (uInfo.ExePasswdType==5){
						RansuInfo ri = GetGoriyouCard(doc);
						string spass = GetMapCodeByRansuInfo(ri,uInfo.ExePasswdMap);
						if (spass!=""){
							//　パスワード入力
							InputParam(doc,spass,uInfo.ExePasswdId);
						}
					// ネット銀行
					}else if (uInfo.ExePasswdType==6){
						// ExePasswdId must have exactly five tab parts, tag, kind and three field
						// names: the first field takes the fixed ExePasswd and the other two the
						// map codes. Any other length skips this type.
						string[] sid = uInfo.ExePasswdId.Split('\t');
						if (sid.Length==5){
							string sid2 = sid[0] + "\t" + sid[1] + "\t" + sid[2];
							//　固定値入力
							InputParam(doc,uInfo.ExePasswd,sid2);
							sid2 = sid[0] + "\t" + sid[1] + "\t" + sid[3];
							string sid3 = sid[0] + "\t" + sid[1] + "\t" + sid[4];
							InputNetBank(doc,uInfo.ExePasswdMap,sid2,sid3);
						}
					}else if (uInfo.ExePasswdType==8){
						Input4Passwd(doc,uInfo.ExePasswd,uInfo.ExePasswdId);
						// Runs after Input4Passwd regardless of whether that found a table.
						InputTablePasswd1(doc,uInfo.ExePasswdMap);
					}else if (uInfo.ExePasswdType==9){
						Input7Passwd(doc,uInfo.ExePasswdId,uInfo.ExePasswdMap);
					}else if (uInfo.ExePasswdType==101){
						InputCibaBankPasswd(doc,uInfo.ExePasswdId,uInfo.ExePasswdMap);
					}else if (uInfo.ExePasswdType==102){
						string spass = GetGunmaBankPasswd(doc,uInfo.ExePasswdMap);
						if (spass!=null){
							InputParam(doc,spass,uInfo.ExePasswdId);
						}
					}else if (uInfo.ExePasswdType==104){
						InputSinkinBobPasswd(doc,uInfo.ExePasswdId,uInfo.ExePasswdMap);
					}
					Marshal.ReleaseComObject(doc);
				}catch{
				}
			}
		}
		// ポートフォリオページまでの操作
		public bool NaviPageFunc(XmlNode pNode,HTMLDocument iedoc,
			string login,string passwd,string portfolio){
			
			// Each child of pNode is one page step. Its Inputs children are lines
			// 'input<TAB>kind<TAB>field<TAB>value' with [login], [passwd] and [portfolio]
			// substituted, and lines not starting with input are skipped. Its Go child names the
			// element to click, after which the method waits on m_fie. Returns false as soon as a
			// wait times out.
			for (int i=0;i<pNode.ChildNodes.Count;i++){
				XmlNode wNode = pNode.ChildNodes[i].SelectSingleNode("Inputs");
				if (wNode!=null){
					for (int j=0;j<wNode.ChildNodes.Count;j++){
						string sid = wNode.ChildNodes[j].InnerText.
							Replace("[login]",login).
							Replace("[passwd]",passwd).
							Replace("[portfolio]",portfolio);
						string[] arr = sid.Split('\t');
						if (arr[0]=="input"){
							InputData(iedoc,arr[0],arr[1],arr[2],arr[3]);
						}
					}
				}
				wNode = pNode.ChildNodes[i].SelectSingleNode("Go");
				if (wNode!=null){
					string swk = wNode.InnerText.Replace("[portfolio]",portfolio);
					string[] arr = swk.Split('\t');
					ClickData(iedoc,arr[0],arr[1],arr[2]);
					// Waits on m_fie, so this method is meant for the browser GetPortfolio
					// creates.
					if (!WaitInput(m_fie)) return false;
				}
			}
			return true;
		}
		// テーブルから任意の文字を取得する
		public string GetHtmlInnerText(HTMLTableCell cell_c){
			// Uses the cell's whole text unless it contains strong elements, in which case the
			// last strong element with text wins.
			string pp = cell_c.innerText;
			IHTMLElementCollection sp4 = cell_c.getElementsByTagName("strong");
			foreach(HTMLPhraseElementClass htd in sp4){
				if (htd.innerText!=null){ 
					pp = htd.innerText;
				}
			}
			return pp;
		}
		
		// 表の情報をオブジェクトへ格納する
		public void GetTableData(HTMLDocument doc,string[] pmstr){
			// Clears the previous result, then reads every table whose border attribute is '0'. A
			// row with th cells replaces m_columns and records which header matches a name in
			// pmstr; any other row becomes a RowInfo whose cells are matched to columns by index,
			// each column consuming Span td cells. With headers [Name, Price(span 2)], a row of
			// three tds yields two CellInfo, the second holding two values.
			m_columns.Clear();
			m_rows.Clear();
			foreach(HTMLTableClass htc in doc.getElementsByTagName("table")){
				if ((string)htc.border == "0"){
					IHTMLElementCollection sp1 = htc.getElementsByTagName("tr");
					// 前日比の列番号
					int pmno=-1;
					foreach(HTMLTableRowClass htr in sp1){
						int i=0;
						IHTMLElementCollection sp2 = htr.getElementsByTagName("th");
						if (sp2.length>0){
							m_columns.Clear();
							i=0;
							foreach(HTMLTableCell sp in sp2){
								ColumnInfo cInfo = new ColumnInfo();
								cInfo.Title = sp.innerText;
								cInfo.Span = sp.colSpan;
								if (StringUtil.IsAttrs(pmstr,cInfo.Title)){
									pmno = i;
								}
								m_columns.Add(cInfo);
								i++;
							}
							Console.WriteLine();
						}else{
							RowInfo rInfo = new RowInfo();
							sp2 = htr.getElementsByTagName("td");
							IEnumerator tds = sp2.GetEnumerator();
							i=0;
							while (tds.MoveNext()){
								// Needs an earlier header row and no more logical cells in the row
								// than there are columns.
								ColumnInfo cInfo = (ColumnInfo)m_columns[i];
								CellInfo cell_c = new CellInfo();
								for (int j=0;j<cInfo.Span;j++){
									HTMLTableCell sp = (HTMLTableCell)tds.Current;
									//  改行拾う
									cell_c.Value[j] = GetHtmlInnerText(sp);
									// In the change column a value parsing below zero marks the
									// row negative; text that does not parse counts as 0 and
									// leaves the row positive.
									if (pmno==i && j==0){
										double no = 0;
										try{
											no = Convert.ToDouble(sp.innerText);
										}catch{
										}
										if (no<0) rInfo.pm = false;
									}
									
									// Moves within the span but not past its last sub-column,
									// because the outer loop's MoveNext does that.
									if (cInfo.Span>1 && j+1<cInfo.Span){
										tds.MoveNext();
									}
								}
								rInfo.m_cells.Add(cell_c);
								i++;
							}
							m_rows.Add(rInfo);
						}
					}
				}
			}
		}
		// 指定のカラム情報を取得
		public ColumnInfo GetColumnInfo(string title,ref int no){
			// Exact title match over m_columns in order; no receives the index or -1.
			no=-1;
			for (int i=0;i<m_columns.Count;i++){
				ColumnInfo wInfo = (ColumnInfo)m_columns[i];
				if (wInfo.Title==title){
					no = i;
					return wInfo;
				}
			}
			return null;
		}
		// XPath用の文字列リテラルを作る
		private static string XPathLiteral(string value){
			// Quotes a string as an XPath literal: single quotes when it has none, otherwise
			// double quotes when it has none of those, otherwise a concat() split at each single
			// quote. It's "x" becomes concat('It',"'",'s "x"'). null is treated as empty.
			if (value==null) value="";
			if (value.IndexOf('\'')<0) return "'"+value+"'";
			if (value.IndexOf('"')<0) return "\""+value+"\"";
			return "concat('"+value.Replace("'","',\"'\",'")+"')";
		}
		// カラム情報に追加
		public void AddColumnInfo(ColumnInfo cInfo,XmlNode pNode){
			// Sizes SubTitle, Style and Width to Span and fills them from the Col element of pNode
			// whose Title matches. Without a match or Subs, every sub-column gets the column
			// title, Style 0 and width 60. With Subs, sub-column i uses Sub i, or Sub 0 when there
			// are fewer Subs than Span.
			if (cInfo!=null){
				XmlNode wNode = (pNode==null) ? null : pNode.SelectSingleNode("Col[Title="+XPathLiteral(cInfo.Title)+"]");
				cInfo.Style = new int[cInfo.Span];
				cInfo.SubTitle = new string[cInfo.Span];
				cInfo.Width = new int[cInfo.Span];
				XmlNode wNode2 = (wNode==null) ? null : wNode.SelectSingleNode("Subs");
				for (int i=0;i<cInfo.Span;i++){
					if (wNode2==null || wNode2.ChildNodes.Count==0){
						cInfo.SubTitle[i] = cInfo.Title;
						cInfo.Style[i] = 0;
						cInfo.Width[i] = 60;
					}else{
						int no=i;
						if (i>=wNode2.ChildNodes.Count) no=0;
						
						cInfo.SubTitle[i] = XmlUtil.GetInnerText(wNode2.ChildNodes[no],"Title","");
						cInfo.Style[i] = XmlUtil.GetInnerInt(wNode2.ChildNodes[no],"Style",0);
						cInfo.Width[i] = XmlUtil.GetInnerInt(wNode2.ChildNodes[no],"Width",60);
					}
				}
			}
		}
		/// <summary>
		/// Creates a fresh browser per call, loads /top/Url from m_fdoc and spins until the page is
		/// complete, then runs the /top/Pages steps and parses the resulting document. The
		/// change-column names come from two built-in labels unless /top/PlusesMinuses supplies a
		/// '/'-separated list. Success means both columns and rows were found. The final block
		/// quits and releases the browser whether or not the scrape succeeded.
		/// </summary>
		public void GetPortfolio(string login,string passwd,string portfolio){
			try{
				m_fie = new InternetExplorerClass();
			}catch{
				m_fie = null;
			}
			HTMLDocument iedoc = null;
			try{
				if (m_fie!=null){
					m_fie.Visible = Program.m_util.GetProfileBool("Passwd","FinanceShow",false);
					m_fie.Silent = true;
					object flags = null;
					object targetFrameName = null;
					object postData=null;
					object headers =null;
					XmlNode pNode = m_fdoc.SelectSingleNode("/top/Url");
					m_fie.Navigate(pNode.InnerText,ref flags,ref targetFrameName,ref postData,ref headers);
					// There is no timeout here: the loop pumps messages until the browser reports
					// complete.
					while (m_fie.ReadyState!=tagREADYSTATE.READYSTATE_COMPLETE){
						Application.DoEvents();
					}
					iedoc = (HTMLDocument)m_fie.Document;
					pNode = m_fdoc.SelectSingleNode("/top/Pages");
					if (NaviPageFunc(pNode,iedoc,login,passwd,portfolio)){
						string[] pmstr = "前日比/前日差".Split('/');
						pNode = m_fdoc.SelectSingleNode("/top/PlusesMinuses");
						if (pNode!=null){
							pmstr = pNode.InnerText.Split('/');
						}
						GetTableData(iedoc,pmstr);
					}
					// 取得できたかチェック
					if (m_columns.Count>0 && m_rows.Count>0){
						// Time of the successful fetch as HH:mm:ss after a fixed label.
						m_lastgettime = " 最終取得："+ DateTime.Now.Hour.ToString("00")+":"
							+ DateTime.Now.Minute.ToString("00") + ":"
							+ DateTime.Now.Second.ToString("00");
					}else{
						m_lastgettime = " 株価情報の取得に失敗しました。";
					}
				}else{
					m_lastgettime = " 株価情報の取得に失敗しました。";
				}
			}catch{
				m_lastgettime = " 株価情報の取得に失敗しました。";
			}
			
			try{
				m_fie.Quit();
				if (iedoc!=null) Marshal.ReleaseComObject(iedoc);
				Marshal.ReleaseComObject(m_fie);
			}catch{
			
			}
		}
		// カラム幅の保存
		public void SaveColumnWidth(ListView lv){
			
			// Writes each ListView column's current width into the Sub whose Title equals the
			// header text, then saves m_fdoc as finance.xml in m_form1.m_cdn. Headers with no
			// matching Sub are skipped, and when several Subs share a title only the first is
			// updated.
			try{
				if (m_fdoc!=null){
					for (int i=0;i<lv.Columns.Count;i++){
						XmlNode pNode = m_fdoc.SelectSingleNode("/top/Cols/Col/Subs/Sub[Title="+XPathLiteral(lv.Columns[i].Text)+"]");
						if (pNode!=null){
							XmlUtil.SetInnerInt(pNode,"Width",lv.Columns[i].Width);
						}
					}
					m_fdoc.Save(m_form1.m_cdn + @"\finance.xml");
				}
			}catch{
			}
		}
		// リストビューに情報をセットする
		public void SetPFRows(ListView lv){
			// Needs m_dno from SetPFListView. Widths are saved first, then one item is added per
			// row whose cell count equals the column count; rows of another shape are left out.
			// Each chosen column adds Span texts and each -1 entry one blank, keeping sub-items
			// aligned with the headers SetPFListView built.
			if (m_dno!=null){
				// カラム幅の保存
				SaveColumnWidth(lv);
				for (int i=0;i<m_rows.Count;i++){
					
					RowInfo rInfo =(RowInfo)m_rows[i];
					if (rInfo.m_cells.Count==m_columns.Count){
						ListViewItem lItem=null;
						for (int j=0;j<m_dno.Length;j++){
							if (m_dno[j]>-1){
								CellInfo cInfo = (CellInfo)rInfo.m_cells[m_dno[j]];
								ColumnInfo wInfo = (ColumnInfo)m_columns[m_dno[j]];
								for (int k=0;k<wInfo.Span;k++){
									if (lItem==null){
										lItem = new ListViewItem(cInfo.Value[k]);
									}else{
										lItem.SubItems.Add(cInfo.Value[k]);
									}
								}
							}else{
								if (lItem==null){
									lItem = new ListViewItem("");
								}else{
									lItem.SubItems.Add("");
								}
							}
						}
						if (lItem!=null){
							if (!rInfo.pm) lItem.ForeColor = System.Drawing.Color.Red;
							lv.Items.Add(lItem);
						}
					}
				}
			}
		}
		// ポートフォリオ情報から取得リストを作る
		public void SetPFListView(System.Xml.XmlNode pNode,ListView lv){
			// Rebuilds the headers only when the view has none or m_ficols changed; otherwise it
			// only refills the items. Each '/'-separated name in m_ficols becomes Span headers
			// from the scraped column of that title, or one plain header when no such column
			// exists, and m_dno records the column index or -1 for SetPFRows.
			if (lv.Columns.Count==0 || m_curficols!=m_ficols){
				lv.Items.Clear();
				lv.Columns.Clear();
				if (m_ficols!="" && m_columns.Count>0 && m_rows.Count>0){
					string[] sdata = m_ficols.Split('/');
					m_dno = new int[sdata.Length];
					for (int i=0;i<sdata.Length;i++){
						int no=-1;
						ColumnInfo wInfo = GetColumnInfo(sdata[i],ref no);
						AddColumnInfo(wInfo,pNode);
						if (wInfo!=null){
							for (int j=0;j<wInfo.Span;j++){
								ColumnHeader hc = new System.Windows.Forms.ColumnHeader();
								hc.Text = wInfo.SubTitle[j];
								if (wInfo.Style[j]==1){
									hc.TextAlign = HorizontalAlignment.Right;
								}
								hc.Width = wInfo.Width[j];
								lv.Columns.Add(hc);
							}
						}else{
							lv.Columns.Add(sdata[i]);
						}
						m_dno[i]=no;
					}
					SetPFRows(lv);
				}
				m_curficols = m_ficols;
			}else{
				lv.Items.Clear();
				SetPFRows(lv);
			}
		}
		/// <summary>
		/// ウィンドウが開くのを待つ
		/// </summary>
		/// <param name="pname"></param>
		/// <param name="wname"></param>
		/// <returns></returns>
		public WindowCtrl OpenFindWindow(string pname,string wname){
			// Polls every 200 ms for the window and returns null after 101 misses, about 20
			// seconds.
			WindowCtrl wc = new WindowCtrl();
			int pno=0;
			int loopno=0;
			while (loopno==0){
				Thread.Sleep(200);
				if (wc.FindWindow(wname)){
					loopno=1;
				}else{
					pno++;
					if (pno>100) return null;
				}
			}
			return wc;
		}
		// 一般ドキュメントを開く
		public void OpenExeFile(UrlInfo uInfo){
			// A Url of '-' means nothing to run. Otherwise the title is logged, Url is started
			// with Param in working folder Work, and when AutoInput is on and Window is set, the
			// method waits for that window and fills it in the same order as AuthFunc.
			if (uInfo.Url!="-"){
				Program.m_log.WriteLog("ファイル実行："+uInfo.Title);
				ProcUtil pu = new ProcUtil();
				pu.ExeProcess(uInfo.Url,uInfo.Param,uInfo.Work,pu.PTHRO);
				if (uInfo.AutoInput && uInfo.Window!=""){
					WindowCtrl wc = OpenFindWindow(null,uInfo.Window);
					if (wc!=null){
						Thread.Sleep(1000);
						SetAutoData(wc,uInfo.LoginId,uInfo.Login);
						SetAutoData(wc,uInfo.Login2Id,uInfo.Login2);
						SetAutoData(wc,uInfo.Login3Id,uInfo.Login3);
						SetAutoData(wc,uInfo.PasswdId,uInfo.Passwd);
						SetAutoData(wc,uInfo.Passwd2Id,uInfo.Passwd2);
						SetAutoData(wc,uInfo.InfoId,uInfo.Info);
						SetAutoData(wc,uInfo.Info2Id,uInfo.Info2);
						if (!uInfo.UserCick) SetAutoClick(wc,uInfo.ClickId);
					}
				}
			}
		}
	}
}
