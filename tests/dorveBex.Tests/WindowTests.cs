/*
 * Checks that opening an entry fills in and clicks controls in a separate top-level window found
 * by its title. Dlg is a visible form titled Dlg whose controls have names that entries can
 * address, and its ok button counts its clicks. One test opens a page entry with two dialog steps,
 * a login, an info checkbox and a click. The other runs a program entry, then checks the log line,
 * the login text and the file the started process makes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace dorveBex.Tests {
	public class WindowTests {
		// Another program's dialog window.
		class Dlg : Form {
			/// <summary>
			/// These Name values are what the tab-separated entry fields refer to.
			/// </summary>
			public TextBox edit1 = new TextBox { Name = "edit1" }, edit2 = new TextBox { Name = "edit2" };
			public CheckBox chk = new CheckBox { Name = "chk" };
			public ListBox list = new ListBox { Name = "list" };
			public RadioButton radio = new RadioButton { Name = "radio" };
			public int clicks;
			public Dlg() {
				Text = "Dlg";
				Button ok = new Button { Name = "ok" };
				ok.Click += delegate { clicks++; };
				list.Items.AddRange(new object[] { "a", "b", "c" });
				FlowLayoutPanel p = new FlowLayoutPanel { Dock = DockStyle.Fill };
				p.Controls.AddRange(new Control[] { edit1, edit2, chk, list, radio, ok });
				Controls.Add(p);
				// Shown at once so the window exists before the entry is opened.
				Show();
			}
		}

		[Fact]
		public void OpeningSiteFillsAndClicksDialogWindows() {
			using (TestData t = new TestData())
			using (Dlg dlg = new Dlg()) {
				// Fields are tab-separated: ChangeId gives window title and button; ChangeParamId
				// gives control, kind and value, so list LISTVIEW 2 selects index 2 ("c").
				t.Open(t.Page("p.html", ""), "<Dialog>true</Dialog><ChangeId>Dlg\tok</ChangeId><ChangeParamId>edit1\tEDIT\thello</ChangeParamId>"
					+ "<Dialog2>true</Dialog2><ChangeId2>Dlg\tok</ChangeId2><ChangeParamId2>list\tLISTVIEW\t2</ChangeParamId2>"
					+ "<Auth>true</Auth><Window>Dlg</Window><Login>taro</Login><LoginId>edit2\tEDIT</LoginId><Info>true</Info><InfoId>chk\tCHECKBUTTON</InfoId>"
					+ "<UserCick>false</UserCick><ClickId>radio</ClickId>");
				// clicks is 2 because ChangeId and ChangeId2 both name ok.
				Assert.Equal(new object[] { "hello", 2, "taro", true, true, 2 },
					new object[] { dlg.edit1.Text, dlg.list.SelectedIndex, dlg.edit2.Text, dlg.chk.Checked, dlg.radio.Checked, dlg.clicks });
				// DialogFunc returns false when no window titled None exists.
				Assert.False(t.Main.DialogFunc(TestData.Entry("<Dialog>true</Dialog><ChangeId>None\tok</ChangeId>")));
			}
		}

		[Fact]
		public void RunProgramLogsStartsItAndFillsItsWindow() {
			using (TestData t = new TestData())
			using (Dlg dlg = new Dlg()) {
				string touched = Path.Combine(t.Dir, "touched");
				t.Form.OpenUrl(TestData.Entry("<Title>Editor</Title><Exe>true</Exe><url>/usr/bin/touch</url><Param>" + touched + "</Param>"
					+ "<Window>Dlg</Window><Login>taro</Login><LoginId>edit1\tEDIT</LoginId>"));
				// The newest log entry's Text is ファイル実行： followed by the entry's Title.
				Assert.Equal("ファイル実行：Editor", XmlUtil.GetInnerText(Program.m_log.m_topNode.FirstChild, "Text", ""));
				Assert.Equal("taro", dlg.edit1.Text);
				// The process starts in the background, so this waits up to 50 × 100 ms = 5 s for
				// the file.
				for (int i = 0; i < 50 && !File.Exists(touched); i++) Thread.Sleep(100);
				Assert.True(File.Exists(touched));
			}
		}
	}
}
