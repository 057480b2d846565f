using System.Linq;
using mshtml;
using Xunit;

namespace dorveBex.Tests {
	public class FillTests {
		/// <summary>
		/// Rows after the two leading fields are numbered from 1, so row 2 column 3 is 8 and row 3
		/// column 2 is B.
		/// </summary>
		const string Map = "x,y,1/2/3/4/5,6/7/8/9/0,A/B/C/D/E,F/G/H/I/J";

		// Opens a page (with frames name=body) as an entry with these fields.
		static TestData Site(string body, string fields, params string[] frames) {
			TestData t = new TestData();
			foreach (string f in frames) {
				// Split into at most two parts, because the body itself holds '=' inside its
				// attributes.
				string[] nb = f.Split(new[] { '=' }, 2);
				t.Page(nb[0] + ".html", nb[1]);
				body += "<iframe name='" + nb[0] + "' src='" + nb[0] + ".html'></iframe>";
			}
			t.Open(t.Page("p.html", body), fields + "<ExePasswdMap>" + Map + "</ExePasswdMap>");
			return t;
		}

		static HTMLDocument Frame(TestData t, int no) {
			// item takes its index by ref, hence the boxed local; frames are indexed in the order
			// their iframes appear in the page.
			object o = no;
			return (HTMLDocument)((HTMLWindow2)t.Doc.frames.item(ref o)).document;
		}

		[Fact]
		public void AutoFillFindsFieldsInFramesAndSetsCheckBoxes() {
			// LoginId names frame f2 and PasswdId uses *, and the test expects both to reach the
			// inputs inside frame f2.
			using (TestData t = Site("", "<Login>taro</Login><LoginId>input:f2\tname\tuser</LoginId><Passwd>pw1</Passwd><PasswdId>input:*\tid\tpw</PasswdId>"
				+ "<Info>true</Info><InfoId>input:f2\tname\tkeep</InfoId>",
				"f1=<p>menu</p>", "f2=<input name='user'><input type='password' id='pw' name='p'><input type='checkbox' name='keep'>")) {
				// Index 1, because frame f1 is added first.
				HTMLDocument f2 = Frame(t, 1);
				Assert.Equal("taro", t.Input("user", f2).value);
				Assert.Equal("pw1", t.Input("p", f2).value);
				Assert.True(t.Input("keep", f2).@checked);
			}
		}

		[Fact]
		public void AutoFillClicksLoginThenFinalButtonOnlyWhenUserClickIsOff() {
			string fields = "<Login>taro</Login><LoginId>input\tname\tuser</LoginId><LoginClickId>input\tname\tgo</LoginClickId>"
				+ "<Passwd>pw1</Passwd><PasswdId>input\tname\tpw</PasswdId><ClickId>button\tinnerText\tSend</ClickId>";
			foreach (bool userClick in new[] { true, false }) {
				using (TestData t = new TestData()) {
					t.Page("two.html", "<form action='three.html'><input name='pw'><button>Send</button></form>");
					t.Page("three.html", "<p>in</p>");
					t.Open(t.Page("one.html", "<form action='two.html'><input name='user'><input type='submit' name='go'></form>"),
						fields + "<UserCick>" + userClick + "</UserCick>");
					// With UserCick on, the password is typed on page two and the run stops there;
					// with it off, the Send button is also clicked and page three loads.
					if (userClick) Assert.Equal("pw1", t.Value("pw"));
					else Assert.Equal("in", ((HTMLParaElementClass)t.Doc.getElementsByTagName("p").item(null, 0)).innerText);
				}
			}
		}

		[Fact]
		public void FillButtonsTypeIntoFocusedFieldAndHideWhenBrowserIsGone() {
			using (TestData t = Site("<input name='a'><input name='b'><input name='c'><input name='d'><input name='e'>",
				"<Login>L1</Login><Login2>L2</Login2><Login3>L3</Login3><Passwd>P1</Passwd><Passwd2>P2</Passwd2>")) {
				string[] buttons = { "ログイン", "ログイン2", "ログイン3", "パスワード", "パスワード2" };
				for (int i = 0; i < 5; i++) {
					// Focusing sets the stub's active element, and button i is expected to type
					// its value into that field.
					t.Focus("abcde".Substring(i, 1));
					t.Click(buttons[i]);
				}
				Assert.Equal("L1,L2,L3,P1,P2", string.Join(",", "abcde".Select(c => t.Value(c.ToString()))));
				// After Quit, the stub's Document and Visible throw COMException; the test expects
				// the fill buttons to end up hidden.
				t.Main.currentie.Quit();
				t.Main.SetLoginPasswd(t.Form.m_cur);
				t.Click("ログイン");
				Assert.False(t.Button("ログイン").Visible);
			}
		}

		[Fact]
		public void FixedSecondAndThirdPasswords() {
			// 第二暗証 types 777 into the focused field a, and 第三暗証 puts 777 into b, named by
			// ExePasswdId.
			using (TestData t = Site("<input name='a'><input name='b'>", "<ExePasswd>777</ExePasswd><ExePasswdId>input\tname\tb</ExePasswdId>")) {
				t.Focus("a");
				t.Click("第二暗証");
				t.Click("第三暗証");
				Assert.Equal("777,777", t.Value("a") + "," + t.Value("b"));
			}
		}

		[Fact]
		public void NumberMapDialogTypesWhatTheUserEnters() {
			using (TestData t = Site("<input name='a'>", "<ExePasswdType>1</ExePasswdType>")) {
				t.Focus("a");
				// The dialog is answered with 4321, and that answer is what lands in the focused
				// field.
				TestData.AnswerDialog(d => d.textBox1.Text = "4321");
				t.Click("第二暗証");
				Assert.Equal("4321", t.Value("a"));
			}
		}

		[Fact]
		public void RandomCardDialogStartsWithTheCodeAtThePagesPosition() {
			// The page asks for row 2, column 3, three digits. Row 2 of Map is 6/7/8/9/0, so
			// columns 3 to 5 give 890. The dialog shows this code prefilled, and the empty answer
			// keeps it.
			using (TestData t = Site("<p>ご契約カードの乱数表で、2行目の3列目の数字から右へ3桁を入力</p><input name='a'>",
				"<ExePasswdType>2</ExePasswdType><ExePasswdId>input\tname\ta</ExePasswdId>")) {
				TestData.AnswerDialog(d => { });
				t.Click("第三暗証");
				Assert.Equal("890", t.Value("a"));
			}
		}

		[Fact]
		public void DigitPositionsFillFourFields() {
			// The page names positions 2, 4, 1 and 5, and the expected 2415 matches those
			// positions in row 1 of Map.
			using (TestData t = Site("<font>2番目</font><font>4番目</font><font>1番目</font><font>5番目</font>"
				+ "<input name='Anshu2'><input name='Anshu2_2'><input name='Anshu2_3'><input name='Anshu2_4'>", "<ExePasswdType>3</ExePasswdType>")) {
				t.Click("第二暗証");
				Assert.Equal("2415", string.Concat(new[] { "Anshu2", "Anshu2_2", "Anshu2_3", "Anshu2_4" }.Select(t.Value)));
			}
		}

		[Fact]
		public void TablesAreFilledFromTheMap() {
			// A 2×2 grid of inputs is expected to take 1 and 2 from row 1 and 6 and 7 from row 2
			// of Map.
			using (TestData t = Site("<table><tr><th>ア</th><th>イ</th></tr><tr><td><input name='a'></td><td><input name='b'></td></tr>"
				+ "<tr><td><input name='c'></td><td><input name='d'></td></tr></table>", "<ExePasswdType>4</ExePasswdType>")) {
				t.Click("第二暗証");
				Assert.Equal("1267", string.Concat("abcd".Select(c => t.Value(c.ToString()))));
			}
			// Type 8 puts ExePasswd 9876 into the first table's four fields and fills the second
			// table as in the case above.
			using (TestData t = Site("<table><tr><td><input name='f1'></td><td><input name='f2'></td><td><input name='f3'></td><td><input name='f4'></td></tr></table>"
				+ "<table><tr><th>A</th><th>B</th></tr><tr><td><input name='a'></td><td><input name='b'></td></tr><tr><td><input name='c'></td><td><input name='d'></td></tr></table>",
				"<ExePasswdType>8</ExePasswdType><ExePasswd>9876</ExePasswd>")) {
				t.Click("第三暗証");
				Assert.Equal("98761267", string.Concat(new[] { "f1", "f2", "f3", "f4", "a", "b", "c", "d" }.Select(t.Value)));
			}
		}

		[Fact]
		public void TableInMainFrameFillsRowsThreeAndSix() {
			// Six rows where only rows 3 and 6 hold inputs; they are expected to get 1, 2 and 6,
			// 7, the same values as the two-row grid.
			string rows = string.Concat(Enumerable.Range(1, 6).Select(r => r == 3 || r == 6 ? "<tr><td><input name='r" + r + "a'></td><td><input name='r" + r + "b'></td></tr>" : "<tr><td>-</td></tr>"));
			using (TestData t = Site("", "<ExePasswdType>9</ExePasswdType>", "main=<table><tr><td>▼キャッシュカードの裏面に記載された数字</td></tr>" + rows + "</table>")) {
				t.Click("第二暗証");
				HTMLDocument main = Frame(t, 0);
				Assert.Equal("1267", string.Concat(new[] { "r3a", "r3b", "r6a", "r6b" }.Select(n => t.Input(n, main).value)));
			}
		}

		[Fact]
		public void CardCoordinatesAndTwoDigits() {
			// い is the second kana column and 3 the row, so row 3 column 2 of Map gives B.
			using (TestData t = Site("<span>「い」の下と「3」の右</span><input name='a'>", "<ExePasswdType>5</ExePasswdType>")) {
				t.Focus("a");
				t.Click("第二暗証");
				Assert.Equal("B", t.Value("a"));
			}
			using (TestData t = Site("<span>よろしければ取引確認番号の2桁目、4桁目を入力</span><input name='a'>", "<ExePasswdType>102</ExePasswdType>")) {
				t.Focus("a");
				t.Click("第二暗証");
				Assert.Equal("24", t.Value("a"));
			}
		}

		[Fact]
		public void NetBankFillsFixedValueAndTwoCardCells() {
			// 55 goes to t. B-3, read as column B of row 3, gives B, and A-2, read as column A of
			// row 2, gives 6, matching the expected values.
			using (TestData t = Site("<div>B-3を入力</div><div>A-2を入力</div><input name='t'><input name='v1'><input name='v2'>",
				"<ExePasswdType>6</ExePasswdType><ExePasswd>55</ExePasswd><ExePasswdId>input\tname\tt\tv1\tv2</ExePasswdId>")) {
				t.Click("第三暗証");
				Assert.Equal("55,B,6", t.Value("t") + "," + t.Value("v1") + "," + t.Value("v2"));
			}
		}

		[Fact]
		public void FrameTablesFillPasswordCells() {
			// The header labels (3)(1)(5)(2) are expected to give 3152, the digits at those
			// positions in row 1 of Map.
			using (TestData t = Site("", "<ExePasswdType>101</ExePasswdType>", "f=<table><tr><td>(3)</td><td>(1)</td><td>(5)</td><td>(2)</td></tr>"
				+ "<tr><td><input type='password' name='a'></td><td><input type='password' name='b'></td><td><input type='password' name='c'></td><td><input type='password' name='d'></td></tr></table>")) {
				t.Click("第二暗証");
				Assert.Equal("3152", string.Concat("abcd".Select(c => t.Input(c.ToString(), Frame(t, 0)).value)));
			}
			using (TestData t = Site("", "<ExePasswdType>104</ExePasswdType>", "f=<table><tr><td><span>(1)(ｳ)</span><input type='password' name='a'></td>"
				+ "<td><span>(2)(ア)</span><input type='password' name='b'></td></tr></table>")) {
				t.Click("第二暗証");
				Assert.Equal("31", t.Input("a", Frame(t, 0)).value + t.Input("b", Frame(t, 0)).value);
			}
		}

		[Fact]
		public void ConfirmationNumbersByLettersPositionsAndColumns() {
			// Builds a confirmation map in the slash-separated row form: after the two skipped
			// fields come rows of 1 to 0, A to J, a to j and K to T.
			string map = "<ConfirmMap>x,y,1234567890,ABCDEFGHIJ,abcdefghij,KLMNOPQRST</ConfirmMap>".Replace("1234567890", "1/2/6/0/3/9/5/9/9/7")
				.Replace("ABCDEFGHIJ", "A/B/C/D/E/F/G/H/I/J").Replace("abcdefghij", "a/b/c/d/e/f/g/h/i/j").Replace("KLMNOPQRST", "K/L/M/N/O/P/Q/R/S/T");
			// C2 and A3 on the page are expected to give c and K in the two fields named by
			// ConfirmId.
			using (TestData t = Site("<strong>C2</strong><strong>A3</strong><input name='c1'><input name='c2'>",
				"<ExePasswdType>7</ExePasswdType><ConfirmId>input\tname\tc1\tc2</ConfirmId>" + map)) {
				t.Click("確認番号");
				Assert.Equal("cK", t.Value("c1") + t.Value("c2"));
			}
			using (TestData t = Site("", "<ExePasswdType>100</ExePasswdType>" + map, "main=<table><tr><td>確認番号のうち3番目の数字（１桁）</td><td><input name='a'></td></tr>"
				+ "<tr><td>7番目の数字（１桁）</td><td><input name='b'></td></tr></table>")) {
				t.Click("確認番号");
				Assert.Equal("37", t.Input("a", Frame(t, 0)).value + t.Input("b", Frame(t, 0)).value);
			}
			// The <br> inside the header becomes a line break in the stub's innerText, and the
			// test expects positions 2 and 5 to still be read from that text.
			using (TestData t = Site("<table><tr><th>左から<br>2桁目と5桁目を入力して下さい。</th></tr></table><input name='c1'><input name='c2'>",
				"<ExePasswdType>103</ExePasswdType><ConfirmId>input\tname\tc1\tc2</ConfirmId>" + map)) {
				t.Click("確認番号");
				Assert.Equal("25", t.Value("c1") + t.Value("c2"));
			}
		}
	}
}
