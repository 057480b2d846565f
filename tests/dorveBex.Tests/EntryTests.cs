/*
 * xUnit tests that build Form1 over temporary data through TestData and check the entry list,
 * browser opening and stored entry data. They cover group filtering, opening a page with
 * ConvertUrl and following a new-window link, and one browser per entry when IndividualOpen is on.
 * They also cover the ten-item log and reading, writing and copying an entry through XML.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using mshtml;
using Xunit;

namespace dorveBex.Tests {
	public class EntryTests {
		[Fact]
		public void StartListsEntriesAndGroupChoiceFilters() {
			using (TestData t = new TestData("<Url><Title>A</Title><Groups>Bank</Groups></Url><Url><Title>B</Title><Groups>Work,Bank</Groups></Url><Url><Title>C</Title></Url>",
				"<Group><Title>Bank</Title></Group><Group><Title>Work</Title></Group>")) {
				Func<string> titles = () => string.Join(",", t.Form.listUrl.Items.Cast<ListViewItem>().Select(i => ((MainClass.UrlInfo)i.Tag).Title));
				Assert.Equal("A,B,C", titles());
				// Index 0 is すべて and index 1 is Bank, so index 2 selects Work, which only B names.
				t.Form.comboGroup.SelectedIndex = 2;
				Assert.Equal("B", titles());
				t.Form.comboGroup.SelectedIndex = 0;
				Assert.Equal("A,B,C", titles());
			}
		}

		[Fact]
		public void OpenSiteConvertsUrlAndNewWindowOpensInSameBrowser() {
			using (TestData t = new TestData()) {
				t.Page("p" + DateTime.Now.ToString("yyyyMMdd") + ".html", "<a href='n.html' target='_blank'>new</a>");
				t.Page("n.html", "<p>second</p>");
				// The page file is named with today's date while the entry asks for p[today].html,
				// so the test expects ConvertUrl to put the date in place of [today].
				t.Open(Path.Combine(t.Dir, "p[today].html"), "<ConvertUrl>true</ConvertUrl><Title>Site</Title>");
				Assert.Equal("Site", t.Main.CurrentTitle);
				SHDocVw.InternetExplorer ie = t.Main.currentie;
				((HTMLAnchorElement)t.Doc.getElementsByTagName("a").item(null, 0)).click();
				Assert.Equal("second", ((HTMLParaElementClass)t.Doc.getElementsByTagName("p").item(null, 0)).innerText);
				t.Open(Path.Combine(t.Dir, "n.html"));
				Assert.Same(ie, t.Main.currentie);
			}
		}

		[Fact]
		public void IndividualOpenGivesEachEntryItsOwnBrowser() {
			using (TestData t = new TestData(individual: true)) {
				string page = t.Page("p.html", "");
				MainClass.UrlInfo a = t.Open(page), b = t.Open(page);
				Assert.NotNull(a.m_ie);
				Assert.NotSame(a.m_ie, b.m_ie);
				// With IndividualOpen, each entry keeps its own browser and the shared m_ie stays
				// null.
				Assert.Null(t.Main.m_ie);
			}
		}

		[Fact]
		public void LogKeepsTenNewestFirstAndReloads() {
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			LogUtil log = new LogUtil(dir);
			for (int i = 1; i <= 12; i++) Assert.True(log.WriteLog("op" + i));
			log.Save();
			XmlNodeList logs = new LogUtil(dir).m_topNode.ChildNodes;
			// Twelve writes keep ten, newest first: op12 comes first and op3 last, so op1 and op2
			// are dropped.
			Assert.Equal(10, logs.Count);
			Assert.Equal("op12", XmlUtil.GetInnerText(logs[0], "Text", ""));
			Assert.Equal("op3", XmlUtil.GetInnerText(logs[9], "Text", ""));
			Assert.NotEqual("", XmlUtil.GetInnerText(logs[0], "Date", ""));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void EntryTakesDefaultsAndRoundTripsThroughXml() {
			// ExePasswdType x doesn't parse and falls back to 0, Dialog yes gives false, and
			// AutoInput and UserCick default to true.
			MainClass.UrlInfo u = TestData.Entry("<Title>T</Title><ExePasswdType>x</ExePasswdType><Dialog>yes</Dialog>");
			Assert.True(u.AutoInput);
			Assert.True(u.UserCick);
			Assert.False(u.Dialog);
			Assert.Equal(0, u.ExePasswdType);
			u.Url = "http://a/";
			u.ExePasswdType = 4;
			u.UserCick = false;
			XmlDocument doc = new XmlDocument();
			XmlNode node = doc.AppendChild(doc.CreateElement("Url"));
			u.SetNode(node);
			u.Title = "changed";
			// Writing again after a change must update the existing Title element rather than add
			// another.
			u.SetNode(node);
			Assert.Single(node.SelectNodes("Title").Cast<XmlNode>());
			MainClass.UrlInfo back = new MainClass.UrlInfo(node);
			Assert.Equal(new object[] { "changed", "http://a/", 4, false }, new object[] { back.Title, back.Url, back.ExePasswdType, back.UserCick });
			MainClass.UrlInfo copy = new MainClass.UrlInfo();
			copy.SetValue(back.Clone());
			Assert.Equal("http://a/", copy.Url);
			MainClass.GroupInfo g = new MainClass.GroupInfo { Title = "Bank", Passwd = "p" };
			g.SetNode(node);
			Assert.Equal("p", new MainClass.GroupInfo(node).Passwd);
		}
	}
}
