/*
 * Dialog listing string keys that can be renamed in place. Bind adds one item per key, Add appends
 * a placeholder for the user to rename, Delete removes the selected items, and GetKeys returns the
 * texts in list order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Icons;

namespace ElbeRix.Flow.Designer.Forms
{
	public partial class KeysEditorForm : Form
	{
		private Button btnAddKey;
		private Button btnDelete;
		private ListView keyList;
		private Button ok;
		private Button cancel;

		public KeysEditorForm()
		{
			InitializeComponent();
			// The single icon sits at index 0, which every item uses.
			keyList.SmallImageList = new ImageList();
			keyList.SmallImageList.Images.Add(ScriptEditorIcons.VariableIcon);
		}
		public List<string> GetKeys()
		{
			return keyList.Items.Cast<ListViewItem>().Select(c => c.Text).ToList();
		}

		public void Bind(List<string> keys)
		{
			foreach(var key in keys)
			{
				keyList.Items.Add(new ListViewItem(key, 0));
			}
		}


		private void BtnAddKey_Click(object sender, System.EventArgs e)
		{
			keyList.Items.Add(new ListViewItem("keyName", 0));
		}

		private void BtnDelete_Click(object sender, System.EventArgs e)
		{
			// Selected items are copied first, because removing items changes the collection being
			// enumerated.
			foreach (var item in keyList.SelectedItems.Cast<ListViewItem>().ToList())
			{
				keyList.Items.Remove(item);
			}
		}
	}
}
