// Stand-in for Internet Explorer's automation objects (SHDocVw, mshtml), which
// these machines don't have. It loads local pages (file paths, file:// URLs,
// http(s) on this machine) into a DOM parsed by HtmlAgilityPack, with only the
// types and members that dorveBex calls. It shows no window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using mshtml;

namespace SHDocVw {
	public enum tagREADYSTATE { READYSTATE_UNINITIALIZED = 0, READYSTATE_COMPLETE = 4 }

	public delegate void DWebBrowserEvents2_NewWindow3EventHandler(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl);

	public interface InternetExplorer {
		void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
		object Document { get; }
		bool Busy { get; }
		tagREADYSTATE ReadyState { get; }
		bool Visible { get; set; }
		bool Silent { get; set; }
		void Quit();
		event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
	}

	public class InternetExplorerClass : InternetExplorer {
		HTMLDocument m_doc = new HTMLDocument();
		bool m_visible, m_quit;
		tagREADYSTATE m_state = tagREADYSTATE.READYSTATE_UNINITIALIZED;
		public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;

		public InternetExplorerClass() { m_doc.m_browser = this; }
		/// <summary>
		/// Loads the page synchronously and ignores Flags, TargetFrameName, PostData and Headers;
		/// Internet Explorer's Navigate returns before the page has loaded and does use those
		/// arguments.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers) {
			m_doc.Load(URL);
			m_state = tagREADYSTATE.READYSTATE_COMPLETE;
		}
		// The page's document stays one object, its contents following each page loaded.
		public object Document { get { Alive(); return m_doc; } }
		/// <summary>
		/// Always false in this stub because loading has finished when Navigate returns; Internet
		/// Explorer reports true while a page is loading.
		/// </summary>
		public bool Busy { get { return false; } }
		public tagREADYSTATE ReadyState { get { return m_state; } }
		public bool Visible { get { Alive(); return m_visible; } set { Alive(); m_visible = value; } }
		/// <summary>
		/// Only stored in this stub; in Internet Explorer, Silent suppresses dialog boxes.
		/// </summary>
		public bool Silent { get; set; }
		public void Quit() { m_quit = true; }
		// A browser that has quit answers no more, as a closed window's object does; dorveBex checks it by Visible.
		void Alive() { if (m_quit) throw new System.Runtime.InteropServices.COMException("The browser has been closed."); }

		internal void OpenNewWindow(string context, string url) {
			object disp = null;
			bool cancel = false;
			if (NewWindow3 != null) NewWindow3(ref disp, ref cancel, 0, context, url);
		}
	}
}

namespace mshtml {
	public interface IHTMLElementCollection : IEnumerable {
		int length { get; }
		object item(object name, object index);
	}

	class ElementCollection : List<HTMLGenericElementClass>, IHTMLElementCollection {
		public ElementCollection(IEnumerable<HTMLGenericElementClass> items) : base(items) { }
		public int length { get { return Count; } }
		public object item(object name, object index) {
			int i = Convert.ToInt32(index);
			return i >= 0 && i < Count ? this[i] : null;
		}
	}

	public class HTMLWindow2 {
		public string name { get; internal set; }
		public object document { get; internal set; }
	}

	public class FramesCollection {
		internal List<HTMLWindow2> m_list = new List<HTMLWindow2>();
		public int length { get { return m_list.Count; } }
		public object item(ref object pvarIndex) { return m_list[Convert.ToInt32(pvarIndex)]; }
	}

	public class HTMLDocument {
		internal SHDocVw.InternetExplorerClass m_browser;
		internal Uri m_url;
		HtmlDocument m_html = new HtmlDocument();
		Dictionary<HtmlNode, HTMLGenericElementClass> m_elements = new Dictionary<HtmlNode, HTMLGenericElementClass>();
		internal HTMLGenericElementClass m_active;
		public FramesCollection frames { get; private set; }

		public HTMLDocument() { frames = new FramesCollection(); }

		internal void Load(string url) {
			Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
			if (!uri.IsAbsoluteUri) uri = new Uri(System.IO.Path.GetFullPath(url));
			string html = "";
			try {
				if (uri.IsFile) {
					html = System.IO.File.ReadAllText(uri.LocalPath);
				} else {
					using (WebClient wc = new WebClient()) { wc.Encoding = System.Text.Encoding.UTF8; html = wc.DownloadString(uri); }
				}
			} catch (Exception) {
				// A page that can't be loaded shows as an empty page, as a browser's error page.
			}
			m_url = uri;
			m_html = new HtmlDocument();
			m_html.LoadHtml(html);
			m_elements.Clear();
			frames = new FramesCollection();
			foreach (HtmlNode f in m_html.DocumentNode.Descendants().Where(n => n.Name == "frame" || n.Name == "iframe")) {
				HTMLDocument fdoc = new HTMLDocument();
				fdoc.m_browser = m_browser;
				fdoc.Load(new Uri(uri, f.GetAttributeValue("src", "")).AbsoluteUri);
				frames.m_list.Add(new HTMLWindow2 { name = f.GetAttributeValue("name", ""), document = fdoc });
			}
			HtmlNode auto = m_html.DocumentNode.Descendants().FirstOrDefault(n => n.Attributes["autofocus"] != null);
			m_active = auto == null ? null : Wrap(auto);
		}

		public object activeElement { get { return m_active; } }

		public IHTMLElementCollection getElementsByTagName(string v) {
			return Find(m_html.DocumentNode, v);
		}

		internal IHTMLElementCollection Find(HtmlNode root, string tag) {
			tag = tag.ToLowerInvariant();
			return new ElementCollection(root.Descendants().Where(n => n.NodeType == HtmlNodeType.Element && n.Name == tag).Select(Wrap));
		}

		internal HTMLGenericElementClass Wrap(HtmlNode node) {
			HTMLGenericElementClass e;
			if (m_elements.TryGetValue(node, out e)) return e;
			switch (node.Name) {
				case "input": e = new HTMLInputElementClass(); break;
				case "a": e = new HTMLAnchorElement(); break;
				case "button": e = new HTMLButtonElement(); break;
				case "div": e = new HTMLDivElementClass(); break;
				case "p": e = new HTMLParaElementClass(); break;
				case "span": e = new HTMLSpanElementClass(); break;
				case "font": e = new HTMLFontElementClass(); break;
				case "strong": e = new HTMLPhraseElementClass(); break;
				case "table": e = new HTMLTableClass(); break;
				case "tr": e = new HTMLTableRowClass(); break;
				case "td": case "th": e = new HTMLTableCellClass(); break;
				default: e = new HTMLGenericElementClass(); break;
			}
			e.m_node = node;
			e.m_doc = this;
			m_elements[node] = e;
			return e;
		}

		// A frame's link or form loads into that frame, as in a browser.
		internal void Go(string url) { Load(new Uri(m_url, url).AbsoluteUri); }
	}

	// Any element; the tags that dorveBex casts to have their own classes below.
	public class HTMLGenericElementClass {
		internal HtmlNode m_node;
		internal HTMLDocument m_doc;

		protected string Attr(string name) { return m_node.GetAttributeValue(name, ""); }
		public string id { get { return Attr("id"); } }
		public short tabIndex { get { short t; return short.TryParse(Attr("tabindex"), out t) ? t : (short)0; } }
		public string outerHTML { get { return m_node.OuterHtml; } }
		public string innerText {
			get {
				string s = Regex.Replace(m_node.InnerHtml, @"<br\s*/?>", "\u0001", RegexOptions.IgnoreCase);
				HtmlDocument d = new HtmlDocument();
				d.LoadHtml(s);
				s = Regex.Replace(HtmlEntity.DeEntitize(d.DocumentNode.InnerText), @"\s+", " ").Trim();
				s = Regex.Replace(s, @" ?\u0001 ?", "\r\n");
				return s.Length == 0 ? null : s;
			}
		}
		public IHTMLElementCollection getElementsByTagName(string v) { return m_doc.Find(m_node, v); }
		// What a user's click into the element does: it becomes the active element.
		public void focus() { m_doc.m_active = this; }
		/// <summary>
		/// Does nothing in this stub for tags without their own override; in Internet Explorer,
		/// click() fires the element's click event and any script attached to it.
		/// </summary>
		public virtual void click() { }

		/// <summary>
		/// Navigates to the form's action without sending the field values, unlike a browser's
		/// submit, which sends them with the request.
		/// </summary>
		internal void Submit() {
			HtmlNode form = m_node.Ancestors("form").FirstOrDefault();
			if (form != null) m_doc.Go(form.GetAttributeValue("action", ""));
		}
	}

	public interface HTMLInputElement {
		string type { get; }
		string name { get; }
		string id { get; }
		string value { get; set; }
		string alt { get; }
		short tabIndex { get; }
		bool @checked { get; set; }
		void click();
	}

	public class HTMLInputElementClass : HTMLGenericElementClass, HTMLInputElement {
		public string type { get { string t = Attr("type").ToLowerInvariant(); return t == "" ? "text" : t; } }
		public string name { get { return Attr("name"); } }
		public string alt { get { return Attr("alt"); } }
		public string value { get { return HtmlEntity.DeEntitize(Attr("value")); } set { m_node.SetAttributeValue("value", value); } }
		public bool @checked {
			get { return m_node.Attributes["checked"] != null; }
			set { if (value) m_node.SetAttributeValue("checked", "checked"); else m_node.Attributes.Remove("checked"); }
		}
		public override void click() {
			if (type == "submit" || type == "image") Submit();
			else if (type == "checkbox") @checked = !@checked;
		}
	}

	public class HTMLAnchorElement : HTMLGenericElementClass {
		public string href { get { string h = Attr("href"); return h == "" ? "" : new Uri(m_doc.m_url, h).AbsoluteUri; } }
		public override void click() {
			if (href == "") return;
			if (Attr("target") == "_blank") m_doc.m_browser.OpenNewWindow(m_doc.m_url.AbsoluteUri, href);
			else m_doc.Go(href);
		}
	}

	public class HTMLButtonElement : HTMLGenericElementClass {
		public string value { get { return Attr("value"); } }
		public override void click() {
			string t = Attr("type").ToLowerInvariant();
			if (t == "" || t == "submit") Submit();
		}
	}

	public class HTMLDivElementClass : HTMLGenericElementClass { }
	public class HTMLParaElementClass : HTMLGenericElementClass { }
	public interface HTMLSpanElement { string innerText { get; } }
	public class HTMLSpanElementClass : HTMLGenericElementClass, HTMLSpanElement { }
	public class HTMLFontElementClass : HTMLGenericElementClass { }
	public class HTMLPhraseElementClass : HTMLGenericElementClass { }

	public class HTMLTableClass : HTMLGenericElementClass {
		public object border { get { return m_node.Attributes["border"] == null ? null : Attr("border"); } }
		public IHTMLElementCollection rows {
			get { return new ElementCollection(getElementsByTagName("tr").Cast<HTMLGenericElementClass>().Where(r => r.m_node.Ancestors("table").First() == m_node)); }
		}
	}

	public interface HTMLTableRow { IHTMLElementCollection getElementsByTagName(string v); }
	public interface IHTMLTableRow { IHTMLElementCollection cells { get; } }
	public class HTMLTableRowClass : HTMLGenericElementClass, HTMLTableRow, IHTMLTableRow {
		public IHTMLElementCollection cells {
			get { return new ElementCollection(m_node.ChildNodes.Where(n => n.Name == "td" || n.Name == "th").Select(m_doc.Wrap)); }
		}
	}

	public interface HTMLTableCell {
		int colSpan { get; }
		string innerText { get; }
		IHTMLElementCollection getElementsByTagName(string v);
	}
	public class HTMLTableCellClass : HTMLGenericElementClass, HTMLTableCell {
		public int colSpan { get { int c; return int.TryParse(Attr("colspan"), out c) && c > 0 ? c : 1; } }
	}
}
