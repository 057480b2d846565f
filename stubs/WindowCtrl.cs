// Stand-in for WindowCtrl, which on Windows fills other programs' windows through
// Win32 window control. These machines have none, so it finds the window among
// this process's open forms by its text, and the control by its name.
using System;
using System.Linq;
using System.Windows.Forms;

namespace dorveBex {
	public class WindowCtrl {
		Form m_window = null;

		public bool FindWindow(string title) {
			m_window = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title);
			return m_window != null;
		}

		Control GetControl(string id) {
			Control[] found = m_window == null ? new Control[0] : m_window.Controls.Find(id, true);
			return found.Length > 0 ? found[0] : null;
		}

		public void InputText(string id, string text) {
			Control c = GetControl(id);
			if (c != null) c.Text = text;
		}

		public void ButtonClick(string id) {
			Control c = GetControl(id);
			if (c is RadioButton) ((RadioButton)c).Checked = true;
			else if (c is IButtonControl) ((IButtonControl)c).PerformClick();
		}

		public void SetCheck(string id, string value) {
			CheckBox c = GetControl(id) as CheckBox;
			if (c != null) c.Checked = Convert.ToBoolean(value);
		}

		public void SetCurSel(string id, string value) {
			int no = Convert.ToInt32(value);
			Control c = GetControl(id);
			if (c is ListView) ((ListView)c).Items[no].Selected = true;
			else if (c is ListControl) ((ListControl)c).SelectedIndex = no;
		}
	}
}
