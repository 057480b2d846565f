/*
 * Dialog that lists a number card table parsed from MapData and returns the code typed into
 * textBox1; OK and Cancel set DialogResult and answer Enter and Esc. The table is built on Load,
 * so MapData and m_ri must be set before showing. When m_ri gives a positive row, column and
 * count, the box starts with the code at that position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using mshtml;

namespace dorveBex {
	/// <summary>
	/// 暗証番号表を見て入力するダイアログ
	/// </summary>
	public class InputSecMap : Form {
		// 暗証番号表（先頭の２項目の後に、'/'区切りの行が','区切りで続く）
		public string MapData = "";
		public HTMLDocument doc = null;
		// ページから読んだ位置
		public MainClass.RansuInfo m_ri = null;
		public TextBox textBox1 = new TextBox();
		public ListView listMap = new ListView();

		public InputSecMap(){
			Text = "暗証番号入力";
			ClientSize = new Size(360,260);
			listMap.View = View.Details;
			listMap.GridLines = true;
			listMap.SetBounds(10,10,340,180);
			textBox1.SetBounds(10,200,160,24);
			Button buttonOk = new Button();
			buttonOk.Text = "OK";
			buttonOk.DialogResult = DialogResult.OK;
			buttonOk.SetBounds(190,200,75,24);
			Button buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(275,200,75,24);
			Controls.AddRange(new Control[]{listMap,textBox1,buttonOk,buttonCancel});
			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			Load += delegate { ShowMap(); };
		}

		// 表を表示し、位置が分かっていればその番号を入れておく
		private void ShowMap(){
			string[] rows = MapData.Split(',');
			listMap.Columns.Add("",30);
			// The first two comma fields are skipped, so "x,y,1/2/3/4/5,6/7/8/9/0" gives row 1
			// holding 1 to 5 and row 2 holding 6 to 0, with the row number in column 0.
			for (int i=2;i<rows.Length;i++){
				string[] cells = rows[i].Split('/');
				while (listMap.Columns.Count<=cells.Length) listMap.Columns.Add((listMap.Columns.Count).ToString(),30);
				ListViewItem lItem = new ListViewItem((i-1).ToString());
				lItem.SubItems.AddRange(cells);
				listMap.Items.Add(lItem);
			}
			if (m_ri!=null && m_ri.row>0 && m_ri.col>0 && m_ri.cnt>0){
				textBox1.Text = new MainClass().GetMapCodeByRansuInfo(m_ri,MapData);
			}
		}
	}
}
