/*
 * Tests the finance view against three local pages: a login form, a menu linking the portfolio,
 * and a portfolio table. Finance takes the data folder's finance.xml, points its login at the
 * given page, and fills in the user, the portfolio name and an extra 損益 column. TestData writes
 * the result into its temporary folder before Form1 is built. Each test then calls GetFinance and
 * checks the list view and the status label.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace dorveBex.Tests {
	public class FinanceTests {
		// The shipped finance.xml, pointed at local pages.
		static string Finance(string url) {
			// The path climbs five folders up from the test output directory to reach the data
			// folder.
			string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../data/finance.xml"));
			// Each Replace only acts on an exact match, so if finance.xml no longer holds one of
			// these strings, the setting is silently left unchanged.
			return xml.Replace("http://localhost:8000/login.html", url).Replace("<Login></Login>", "<Login>taro</Login>").Replace("<Portfolio></Portfolio>", "<Portfolio>Main</Portfolio>").Replace("前日比</ShowCols>", "前日比/損益</ShowCols>");
		}

		[Fact]
		public void PortfolioRowsListedMinusRowsRedWidthsSaved() {
			using (TestData t = new TestData(finance: Finance("login.html"))) {
				t.Page("login.html", "<form action='menu.html'><input name='user'><input name='pass'><input type='submit' name='login'></form>");
				t.Page("menu.html", "<a href='pf.html'>Main</a>");
				t.Page("pf.html", "<table border='0'><tr><th>銘柄</th><th>現在値</th><th>前日比</th><th>損益</th></tr>"
					+ "<tr><td><strong>トヨタ</strong> 7203</td><td>2,500</td><td>+12</td><td>900</td></tr><tr><td>ソニー</td><td>3,100</td><td>-40</td><td>-8</td></tr></table>");
				t.Form.GetFinance();
				ListView lv = t.Form.listFinance;
				Assert.Equal("銘柄,現在値,前日比,損益", string.Join(",", lv.Columns.Cast<ColumnHeader>().Select(c => c.Text)));
				// 損益 has no entry in Cols: it shows under its own title at the default width.
				Assert.Equal(60, lv.Columns[3].Width);
				Assert.Equal(new[] { "トヨタ", "ソニー" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));
				// Only the row with minus values is drawn red.
				Assert.Equal(System.Drawing.Color.Red, lv.Items[1].ForeColor);
				Assert.NotEqual(System.Drawing.Color.Red, lv.Items[0].ForeColor);
				Assert.StartsWith(" 最終取得", t.Form.labelFinance.Text);
				lv.Columns[0].Width = 150;
				// Close sends WM_CLOSE only once the form has a window handle, so Show is needed
				// for the closing path that saves the widths.
				t.Form.Show();
				t.Form.Close();
				Assert.Contains("<Width>150</Width>", File.ReadAllText(Path.Combine(t.Dir, "finance.xml")));
			}
		}

		[Fact]
		public void PortfolioFailureIsReported() {
			using (TestData t = new TestData(finance: Finance("login.html"))) {
				t.Page("login.html", "<form action='menu.html'><input name='user'><input name='pass'><input type='submit' name='login'></form>");
				t.Page("menu.html", "<a href='pf.html'>Main</a>");
				// A page with no table must leave the list empty and show the failure text.
				t.Page("pf.html", "<p>maintenance</p>");
				t.Form.GetFinance();
				Assert.Equal(" 株価情報の取得に失敗しました。", t.Form.labelFinance.Text);
				Assert.Empty(t.Form.listFinance.Items);
			}
		}
	}
}
