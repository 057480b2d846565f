/*
 * Builds a fresh data folder in the temporary directory for each test and starts Form1 on it. The
 * folder holds an ini file, UrlList.xml and, when given, finance.xml. The constructor makes the
 * folder the current directory and replaces Program's shared profile and log before creating the
 * form. Because these are process-wide, the assembly attribute turns off parallel test runs. Tests
 * write pages with Page, open entries with Open or Entry, reach the browser document through Doc
 * and Input, and press buttons by their text. Dispose frees the form, leaves the folder and
 * deletes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using dorveBex;
using mshtml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dorveBex.Tests {
	// A data folder in a temporary directory, with the program started on it as Program.Main does.
	public class TestData : IDisposable {
		/// <summary>
		/// Format N gives 32 hex digits with no dashes, so each instance gets its own folder name.
		/// </summary>
		public string Dir = Path.Combine(Path.GetTempPath(), "dorveBex" + Guid.NewGuid().ToString("N"));
		public Form1 Form;

		public TestData(string urls = "", string groups = "", bool individual = false, string finance = null) {
			Directory.CreateDirectory(Dir);
			// A bool concatenated into a string gives True or False.
			File.WriteAllText(Path.Combine(Dir, "dorveBex.ini"), "[Passwd]\nIndividualOpen=" + individual + "\nFinanceWaitCount=50\n");
			// groups and urls go in as raw XML fragments, so they must be well-formed.
			File.WriteAllText(Path.Combine(Dir, "UrlList.xml"), "<top><Groups>" + groups + "</Groups><Urls>" + urls + "</Urls></top>");
			if (finance != null) File.WriteAllText(Path.Combine(Dir, "finance.xml"), finance);
			// Relative paths used during the test now resolve inside Dir.
			Directory.SetCurrentDirectory(Dir);
			Program.m_util = new ProfileUtil(Path.Combine(Dir, "dorveBex.ini"));
			Program.m_log = new LogUtil(Dir);
			Form = new Form1();
		}

		public MainClass Main { get { return Form.m_main; } }

		public string Page(string name, string body) {
			string path = Path.Combine(Dir, name);
			// The full path is returned so it can be passed as the url of an entry.
			File.WriteAllText(path, "<html><body>" + body + "</body></html>");
			return path;
		}

		// Opens an entry the way a double-click in the list does.
		public MainClass.UrlInfo Open(string url, string fields = "") {
			MainClass.UrlInfo u = Entry("<url>" + url + "</url>" + fields);
			Form.OpenUrl(u);
			return u;
		}

		public static MainClass.UrlInfo Entry(string fields) {
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// fields is the inner XML of a Url element; malformed fields make LoadXml throw.
			doc.LoadXml("<Url>" + fields + "</Url>");
			return new MainClass.UrlInfo(doc.DocumentElement);
		}

		/// <summary>
		/// Only usable once the current browser has a loaded HTML document.
		/// </summary>
		public HTMLDocument Doc { get { return (HTMLDocument)Main.currentie.Document; } }

		public HTMLInputElementClass Input(string name, HTMLDocument doc = null) {
			// First throws InvalidOperationException if no input has that name.
			return (doc ?? Doc).getElementsByTagName("input").Cast<HTMLInputElementClass>().First(i => i.name == name);
		}

		public string Value(string name) { return Input(name).value; }

		public void Focus(string name) { Input(name).focus(); }

		// Clicks a button of the main window, as a user does.
		public void Click(string text) {
			// PerformClick does nothing unless the button can be selected, and that needs the form
			// to be visible.
			Form.Show();
			Button(text).PerformClick();
		}

		public Button Button(string text) { return Controls(Form).OfType<Button>().First(c => c.Text == text); }

		static System.Collections.Generic.IEnumerable<Control> Controls(Control parent) {
			// Depth-first: each control comes before its children, so nested buttons are found
			// too.
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
		}

		// Answers the InputSecMap dialog once it shows: act on it, then OK.
		public static void AnswerDialog(Action<InputSecMap> act) {
			// Set to null first so the lambda can refer to itself and unsubscribe.
			EventHandler h = null;
			h = (s, e) => {
				InputSecMap d = Application.OpenForms.OfType<InputSecMap>().FirstOrDefault();
				if (d == null || !d.Visible) return;
				// Unsubscribes before acting so the answer runs once, even if act lets Idle fire
				// again.
				Application.Idle -= h;
				act(d);
				// Setting DialogResult closes a dialog shown modally; call AnswerDialog before the
				// code that shows it.
				d.DialogResult = DialogResult.OK;
			};
			Application.Idle += h;
		}

		public void Dispose() {
			Form.Dispose();
			// Leaves Dir first, because the current directory cannot be deleted.
			Directory.SetCurrentDirectory(Path.GetTempPath());
			// Delete failures are ignored, for example when a file is still held open.
			try { Directory.Delete(Dir, true); } catch { }
		}
	}
}
