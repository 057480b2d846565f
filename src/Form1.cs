/*
 * Builds the main window and runs the entry workflow. The constructor reads UrlList.xml from the
 * current directory into m_urls and the group drop-down, and choosing a group refills listUrl
 * through ShowUrls. Opening an entry does one of two things: it hands the entry to
 * m_main.OpenExeFile, or it navigates a browser obtained from m_main and runs the dialog, auth and
 * auto-input steps. In the browser case it then stores the entry in m_cur and shows the fill
 * buttons; those buttons act on m_cur, so they stay hidden until a browser entry has opened. The
 * stock-price button is enabled only when finance.xml exists, and that file is loaded into
 * m_main.m_fdoc at startup for GetFinance.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using mshtml;
using SHDocVw;

namespace dorveBex {
	/// <summary>
	/// メイン画面
	/// </summary>
	public class Form1 : Form {
		// データフォルダ
		public string m_cdn = "";
		public MainClass m_main = new MainClass();
		// 最後に開いた項目
		public MainClass.UrlInfo m_cur = null;
		// 全ての項目
		public ArrayList m_urls = new ArrayList();
		public ComboBox comboGroup = new ComboBox();
		public ListView listUrl = new ListView();
		public ListView listFinance = new ListView();
		public Label labelFinance = new Label();
		private FlowLayoutPanel panelFill = new FlowLayoutPanel();

		public Form1(){
			m_cdn = Directory.GetCurrentDirectory();
			m_main.m_form1 = this;
			Text = "dorveBex";
			ClientSize = new Size(640,480);

			FlowLayoutPanel panelTop = new FlowLayoutPanel();
			panelTop.Dock = DockStyle.Top;
			panelTop.Height = 30;
			comboGroup.DropDownStyle = ComboBoxStyle.DropDownList;
			// This also fires when LoadUrls sets SelectedIndex to 0, which fills the list for the
			// first time.
			comboGroup.SelectedIndexChanged += delegate { ShowUrls(); };
			panelTop.Controls.Add(comboGroup);
			AddButton(panelTop,"開く",delegate { OpenSelected(); });
			Button buttonFinance = AddButton(panelTop,"株価取得",delegate { GetFinance(); });
			panelTop.Controls.Add(labelFinance);
			labelFinance.AutoSize = true;

			// 入力ボタン（InputLoginPasswd の種類、-1:第三暗証番号、-2:確認番号）
			panelFill.Dock = DockStyle.Top;
			panelFill.AutoSize = true;
			string[] titles = {"ログイン","ログイン2","ログイン3","パスワード","パスワード2","第二暗証","第三暗証","確認番号"};
			// These match titles by index, and each button's Tag gets the type at the same index,
			// so パスワード gets 2 and ログイン3 gets 5; FillButton_Click reads the type back from the Tag.
			int[] types = {0,1,5,2,3,4,-1,-2};
			for (int i=0;i<titles.Length;i++){
				AddButton(panelFill,titles[i],FillButton_Click).Tag = types[i];
			}

			listUrl.Dock = DockStyle.Fill;
			listUrl.View = View.Details;
			listUrl.FullRowSelect = true;
			listUrl.Columns.Add("タイトル",200);
			listUrl.Columns.Add("URL",300);
			listUrl.DoubleClick += delegate { OpenSelected(); };
			listFinance.Dock = DockStyle.Bottom;
			listFinance.Height = 160;
			listFinance.View = View.Details;
			buttonFinance.Enabled = File.Exists(Path.Combine(m_cdn,"finance.xml"));

			// WinForms docks the last-added control first, so panelTop takes the top edge,
			// panelFill sits below it, listFinance takes the bottom and listUrl fills what is
			// left; adding them in another order rearranges the layout.
			Controls.Add(listUrl);
			Controls.Add(listFinance);
			Controls.Add(panelFill);
			Controls.Add(panelTop);
			FormClosing += delegate {
				m_main.SaveColumnWidth(listFinance);
				m_main.AllRelease(listUrl);
			};

			LoadUrls();
			if (buttonFinance.Enabled){
				m_main.m_fdoc = new XmlDocument();
				m_main.m_fdoc.Load(Path.Combine(m_cdn,"finance.xml"));
				m_main.m_ficols = XmlUtil.GetInnerText(m_main.m_fdoc.DocumentElement,"ShowCols","");
			}
			ButtonAllHide();
		}

		private Button AddButton(Control parent,string text,EventHandler click){
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.Click += click;
			parent.Controls.Add(button);
			return button;
		}

		// 項目ファイルを読み込む
		public void LoadUrls(){
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(m_cdn,"UrlList.xml"));
			// This entry is a plain string, not a GroupInfo, so when it is selected the as-cast in
			// ShowUrls gives null and every entry is listed.
			comboGroup.Items.Add("すべて");
			foreach (XmlNode gNode in doc.SelectNodes("/top/Groups/Group")){
				comboGroup.Items.Add(new MainClass.GroupInfo(gNode));
			}
			foreach (XmlNode uNode in doc.SelectNodes("/top/Urls/Url")){
				m_urls.Add(new MainClass.UrlInfo(uNode));
			}
			comboGroup.SelectedIndex = 0;
		}

		// 選択中のグループの項目を表示する（Groups はカンマ区切り）
		public void ShowUrls(){
			MainClass.GroupInfo gInfo = comboGroup.SelectedItem as MainClass.GroupInfo;
			listUrl.Items.Clear();
			foreach (MainClass.UrlInfo uInfo in m_urls){
				// Names match exactly, with no trimming: an entry whose Groups is "Work,Bank"
				// appears under both Work and Bank.
				if (gInfo==null || Array.IndexOf(uInfo.Groups.Split(','),gInfo.Title)>-1){
					ListViewItem lItem = new ListViewItem(uInfo.Title);
					lItem.SubItems.Add(uInfo.Url);
					lItem.Tag = uInfo;
					listUrl.Items.Add(lItem);
				}
			}
		}

		private void OpenSelected(){
			if (listUrl.SelectedItems.Count>0) OpenUrl((MainClass.UrlInfo)listUrl.SelectedItems[0].Tag);
		}

		// 項目を開く
		public void OpenUrl(MainClass.UrlInfo uInfo){
			// Program entries return here, so m_cur and the fill buttons stay as they were.
			if (uInfo.Exe){
				m_main.OpenExeFile(uInfo);
				return;
			}
			InternetExplorer ie = m_main.OpenInternetExplorer(uInfo);
			if (ie==null) return;
			m_main.currentie = ie;
			object flags = null;
			object targetFrameName = null;
			object postData = null;
			object headers = null;
			string url = uInfo.ConvertUrl ? m_main.ConvertUrl(uInfo.Url) : uInfo.Url;
			ie.Navigate(url,ref flags,ref targetFrameName,ref postData,ref headers);
			m_main.WaitInput(ie);
			m_main.DialogFunc(uInfo);
			m_main.Dialog2Func(uInfo);
			if (uInfo.Auth) m_main.AuthFunc(uInfo);
			if (uInfo.AutoInput) m_main.SetLoginPasswd(uInfo);
			m_main.CurrentTitle = uInfo.Title;
			m_cur = uInfo;
			panelFill.Visible = true;
		}

		// 入力ボタンを隠す
		public void ButtonAllHide(){
			panelFill.Visible = false;
		}

		private void FillButton_Click(object sender,EventArgs e){
			bool alive = Program.m_util.GetProfileBool("Passwd","IndividualOpen",false)
				? m_main.IsAliveLocalIe(m_cur) : m_main.IsAliveGlobalIe();
			if (!alive) return;
			// -1 and -2 are the third-password and confirmation-number buttons; every other Tag is
			// passed on as the input type.
			int type = (int)((Button)sender).Tag;
			if (type==-1){
				m_main.SetExePasswd(m_cur);
			}else if (type==-2){
				HTMLDocument doc = (HTMLDocument)m_main.GetInternetExplorer(m_cur).Document;
				m_main.ConfirmUser(doc,m_cur.ExePasswdType,m_cur.ConfirmMap,m_cur.ConfirmId);
			}else{
				m_main.InputLoginPasswd(m_cur,type);
			}
		}

		// ポートフォリオを取得して表示する
		public void GetFinance(){
			XmlNode top = m_main.m_fdoc.DocumentElement;
			m_main.GetPortfolio(XmlUtil.GetInnerText(top,"Login",""),
				XmlUtil.GetInnerText(top,"Passwd",""),XmlUtil.GetInnerText(top,"Portfolio",""));
			m_main.SetPFListView(m_main.m_fdoc.SelectSingleNode("/top/Cols"),listFinance);
			labelFinance.Text = m_main.m_lastgettime;
		}
	}
}
