/*
 * Edits the HMI part of the controller configuration held in the dataset data: the language names,
 * the menu tree, and the display settings of each variable. InitializeData loads the dataset into
 * the controls, and each control's handler writes edits straight back into the dataset rows. The
 * flag settingItem keeps handlers from writing back while the form itself fills the controls.
 * Every tree node's Tag holds its MenuItemRow, and most handlers find their row through the
 * selected node. UpdateRegisters and UpdateCalendar are static and keep the dataset in step with
 * the project's variable list.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// The HMI menu tree, the languages and the HMI settings of the variables.
    /// </summary>
    public partial class CtrlEditorForm
    {
        /// <summary>
        /// True while code copies row values into the controls, so the change handlers that check
        /// it return instead of writing those same values back into the rows.
        /// </summary>
        private bool settingItem;

        /// <summary>
        /// A new array on each call; entry i edits column Name(i+1) of the selected menu item, and
        /// the handlers read a box's Tag as that 1-based number.
        /// </summary>
        private TextBox[] NameBoxes
        {
            get { return new TextBox[] { textBoxName1, textBoxName2, textBoxName3, textBoxName4, textBoxName5, textBoxName6, textBoxName7, textBoxName8, textBoxName9 }; }
        }

        /// <summary>
        /// Entry i edits column Name(i+1) of the languages row, and its Tag is read the same way.
        /// </summary>
        private TextBox[] LangBoxes
        {
            get { return new TextBox[] { textBoxLang1, textBoxLang2, textBoxLang3, textBoxLang4, textBoxLang5, textBoxLang6, textBoxLang7, textBoxLang8, textBoxLang9 }; }
        }

        /// <summary>
        /// Only row 0 is ever used; on an empty table the first read adds a row with one language,
        /// so merely reading this changes data.
        /// </summary>
        private CtrlConf.LanguagesRow languages
        {
            get
            {
                if (data.Languages.Count == 0)
                {
                    CtrlConf.LanguagesRow l = data.Languages.NewLanguagesRow();
                    l.LangNo = 1;
                    l.Name1 = "English";
                    data.Languages.AddLanguagesRow(l);
                }
                return data.Languages[0];
            }
        }

        /// <summary>
        /// Returns the first ROOT row found; when there is none it adds one with no variable
        /// (RegUID -1) and a new page UID.
        /// </summary>
        private CtrlConf.MenuItemRow root
        {
            get
            {
                foreach (CtrlConf.MenuItemRow r in data.MenuItem)
                    if (r.Type == "ROOT")
                        return r;
                CtrlConf.MenuItemRow n = data.MenuItem.NewMenuItemRow();
                n.Type = "ROOT";
                n.Name1 = "Menu";
                n.PageUID = Common.NextPageUId();
                n.RegUID = -1;
                data.MenuItem.AddMenuItemRow(n);
                return n;
            }
        }

        /// <summary>
        /// Fills the form from the HMI configuration: menu tree, languages and variables.
        /// </summary>
        private void InitializeData()
        {
            // The language boxes and the language count are set with the flag on, so they are not
            // written back; setting numericUpDownLang still runs its handler, which rebuilds the
            // enabled boxes and the language list.
            settingItem = true;
            CtrlConf.LanguagesRow l = languages;
            // The count is kept within 1 to 9, e.g. 12 gives 9, 0 gives 1, and a null count gives
            // 1.
            int n = l.IsLangNoNull() ? 1 : Math.Max(1, Math.Min(9, l.LangNo));
            TextBox[] langs = LangBoxes;
            for (int i = 0; i < 9; i++)
                langs[i].Text = Convert.IsDBNull(l["Name" + (i + 1)]) ? "" : (string)l["Name" + (i + 1)];
            numericUpDownLang.Value = n;
            settingItem = false;

            treeViewMenu.Nodes.Clear();
            CtrlConf.MenuItemRow r = root;
            TreeNode rn = new TreeNode(itemText(r));
            rn.Tag = r;
            treeViewMenu.Nodes.Add(rn);
            addNodes(rn.Nodes, r);
            rn.Expand();

            // Entry 0 is blank and means no variable, so entry i+1 is registersList[i];
            // comboBoxRegister_SelectedIndexChanged and treeViewMenu_AfterSelect rely on this
            // offset.
            comboBoxRegister.Items.Clear();
            comboBoxRegister.Items.Add("");
            foreach (Variable v in registersList)
                comboBoxRegister.Items.Add(v.Name);
            CtrlUpdate(true);
            // Selecting the root raises treeViewMenu_AfterSelect, which fills the item panel.
            treeViewMenu.SelectedNode = rn;
            // Whatever filling the form added (the default languages or root row, for example)
            // becomes the saved state, so Modified starts out false.
            data.AcceptChanges();
        }

        /// <summary>
        /// True when the menu, the variables' settings or the open main pages hold unsaved
        /// changes.
        /// </summary>
        public bool Modified
        {
            get { return data.HasChanges() || (mpef != null && !mpef.IsDisposed && mpef.Modified); }
        }

        /// <summary>
        /// Writes the menu and variables' settings and the open main pages to their files.
        /// </summary>
        public void SaveAll()
        {
            // The save button's handler does the writing; AcceptChanges afterwards makes data
            // report no changes, and mpef is saved only while it is open.
            buttonSave_Click(this, EventArgs.Empty);
            data.AcceptChanges();
            if (mpef != null && !mpef.IsDisposed)
                mpef.Save();
        }

        /// <summary>
        /// Closes the editor and its main pages editor without saving.
        /// </summary>
        public void CloseAll()
        {
            // Neither form is saved first.
            if (mpef != null)
                mpef.Dispose();
            Dispose();
        }

        /// <summary>
        /// Builds the nodes depth first, in the order GetMenuItemRows gives each row's children;
        /// RecUpdateRegsNameInNodes depends on that same order.
        /// </summary>
        private void addNodes(TreeNodeCollection nodes, CtrlConf.MenuItemRow parent)
        {
            foreach (CtrlConf.MenuItemRow r in parent.GetMenuItemRows())
            {
                TreeNode n = new TreeNode(itemText(r));
                n.Tag = r;
                nodes.Add(n);
                addNodes(n.Nodes, r);
            }
        }

        /// <summary>
        /// The 0-based language shown; no selection (-1) counts as the first language.
        /// </summary>
        private int currentLang
        {
            get { return Math.Max(0, comboBoxCurrentLang.SelectedIndex); }
        }

        // the item's name in the language shown, with its variable for variable items
        private string itemText(CtrlConf.MenuItemRow r)
        {
            // E.g. with the second language shown, Name2 is read; a null name shows as empty, and
            // a Variable item whose RegUID matches a variable gets " (" + its name + ")" appended.
            object o = r["Name" + (currentLang + 1)];
            string s = Convert.IsDBNull(o) ? "" : (string)o;
            if (r.Type == "Variable")
                foreach (Variable v in registersList)
                    if (v.UID == r.RegUID)
                        s += " (" + v.Name + ")";
            return s;
        }

        /// <summary>
        /// Walks tree nodes and rows side by side by position, assuming addNodes built them in the
        /// same order, and stops at the shorter of the two lists; j counts each node visited.
        /// </summary>
        private void RecUpdateRegsNameInNodes(TreeNodeCollection nodes, CtrlConf.MenuItemRow[] menus, ref int j)
        {
            for (int i = 0; i < nodes.Count && i < menus.Length; i++)
            {
                nodes[i].Text = itemText(menus[i]);
                j++;
                RecUpdateRegsNameInNodes(nodes[i].Nodes, menus[i].GetMenuItemRows(), ref j);
            }
        }

        /// <summary>
        /// Gives every variable its row of HMI settings, keeps the rows' numbers and names in
        /// step with the variables, and drops the rows (and menu links) of variables that are
        /// gone.
        /// </summary>
        private static void UpdateRegisters(ArrayList registers, CtrlConf data)
        {
            // Every current variable by UID, used below to find rows whose variable is gone.
            Hashtable uids = new Hashtable();
            foreach (Variable v in registers)
            {
                uids[v.UID] = v;
                CtrlConf.RegisterRow r = FindRegisterByUID(data, v.UID);
                // A new row gets defaults: CheckBoxes for digital variables, Fixed for the rest,
                // not editable, one digit after the dot, zero limits and empty texts.
                if (r == null)
                {
                    r = data.Register.NewRegisterRow();
                    r.UID = v.UID;
                    r.Visual = v.SType == SubType.Digital ? "CheckBoxes" : "Fixed";
                    r.Editable = 0;
                    r.DigitsAfterDot = 1;
                    r.MinVal = r.MaxVal = r.IncVal = 0;
                    r.SIunit = "";
                    r.Unstable = "";
                    data.Register.AddRegisterRow(r);
                }
                // Fields are written only when null or different, so rows that already match stay
                // unchanged and do not count as modifications.
                if (r.IsNoNull() || r.No != v.Index)
                    r.No = v.Index;
                if (r.IsNameNull() || r.Name != v.Name)
                    r.Name = v.Name;
                // Bits is kept only for digital variables, as their number of registers.
                if (v.SType == SubType.Digital && (r.IsBitsNull() || r.Bits != v.Regs.Count))
                    r.Bits = v.Regs.Count;
            }
            // Rows are enumerated from a copy, since deleting a row added since the last
            // AcceptChanges removes it from the live collection.
            foreach (CtrlConf.RegisterRow r in new ArrayList(data.Register.Rows))
                if (!uids.ContainsKey(r.UID))
                {
                    // The variable's enum rows go before the variable's own row.
                    foreach (CtrlConf.EnumRow e in r.GetEnumRows())
                        e.Delete();
                    r.Delete();
                }
            // Menu items linked to a vanished variable fall back to -1, the value used throughout
            // for no variable; items already null or negative are left alone.
            foreach (CtrlConf.MenuItemRow m in data.MenuItem)
                if (!m.IsRegUIDNull() && m.RegUID >= 0 && !uids.ContainsKey(m.RegUID))
                    m.RegUID = -1;
        }

        /// <summary>
        /// The calendar variables in the order of their ranks. Devices with the newer calendar
        /// show them in a "Calendar" menu under the root, kept here to hold exactly them.
        /// </summary>
        private static ArrayList UpdateCalendar(ArrayList registers, CtrlConf data, MainForm mf)
        {
            // The calendar variables, sorted by ascending Rank.
            ArrayList cal = new ArrayList();
            foreach (Variable v in registers)
                if (v.isCalendarReg)
                    cal.Add(v);
            cal.Sort(new RankOrder());
            string dev = mf.GetDeviceName();
            // Length above 4 makes the five-character Substring valid; for these three device-name
            // prefixes the list is returned without any change to the menu.
            if (dev.Length > 4 && (dev.Substring(0, 5) == "ELP07" || dev.Substring(0, 5) == "ELP09" || dev.Substring(0, 5) == "ELP10"))
                return cal;

            // The root is searched here without the root property, so no root row is created; if
            // several exist the last one wins, and with none nothing changes.
            CtrlConf.MenuItemRow rootRow = null, calMenu = null;
            foreach (CtrlConf.MenuItemRow r in data.MenuItem)
                if (r.Type == "ROOT")
                    rootRow = r;
            if (rootRow == null)
                return cal;
            // The calendar menu is a Menu child of the root whose Name1 is exactly "Calendar"; the
            // last such child is used.
            foreach (CtrlConf.MenuItemRow r in rootRow.GetMenuItemRows())
                if (r.Type == "Menu" && !r.IsName1Null() && r.Name1 == "Calendar")
                    calMenu = r;
            // With no calendar variables and no such menu, no empty menu is created.
            if (calMenu == null && cal.Count == 0)
                return cal;
            if (calMenu == null)
            {
                calMenu = data.MenuItem.NewMenuItemRow();
                calMenu.Type = "Menu";
                calMenu.Name1 = "Calendar";
                calMenu.RegUID = -1;
                calMenu.PageUID = Common.NextPageUId();
                calMenu.Parent_ID = rootRow.ID;
                data.MenuItem.AddMenuItemRow(calMenu);
            }
            // Any child of the calendar menu whose RegUID matches no calendar variable is deleted,
            // whatever its type; shown maps the RegUID of each kept child to its row.
            Hashtable shown = new Hashtable();
            foreach (CtrlConf.MenuItemRow r in calMenu.GetMenuItemRows())
            {
                bool keep = false;
                foreach (Variable v in cal)
                    if (v.UID == r.RegUID)
                        keep = true;
                if (keep)
                    shown[r.RegUID] = r;
                else
                    r.Delete();
            }
            // Each calendar variable not yet shown gets a Variable item after the kept ones, named
            // only in the first language; e.g. three calendar variables with one already shown add
            // two rows, in rank order.
            foreach (Variable v in cal)
                if (!shown.ContainsKey(v.UID))
                {
                    CtrlConf.MenuItemRow r = data.MenuItem.NewMenuItemRow();
                    r.Type = "Variable";
                    r.Name1 = v.Name;
                    r.RegUID = v.UID;
                    r.PageUID = Common.NextPageUId();
                    r.Parent_ID = calMenu.ID;
                    data.MenuItem.AddMenuItemRow(r);
                }
            return cal;
        }

        /// <summary>
        /// ArrayList.Sort is not stable, so variables with equal Rank may come out in any order.
        /// </summary>
        private class RankOrder : IComparer
        {
            public int Compare(object x, object y)
            {
                return ((Variable)x).Rank.CompareTo(((Variable)y).Rank);
            }
        }

        /// <summary>
        /// Sets the number of languages; only that many names are edited and can be shown.
        /// </summary>
        private void numericUpDownLang_ValueChanged(object sender, EventArgs e)
        {
            int n = (int)numericUpDownLang.Value;
            // The count is stored only when the user changes it; while InitializeData sets it, the
            // row keeps its value.
            if (!settingItem)
                languages.LangNo = n;
            TextBox[] langs = LangBoxes, names = NameBoxes;
            // Boxes past the count are disabled but keep their text.
            for (int i = 0; i < 9; i++)
            {
                langs[i].Enabled = i < n;
                names[i].Enabled = i < n;
            }
            // The list of languages to show is rebuilt, a blank name showing as "Language i"; the
            // old choice is kept but clamped, e.g. the fifth language with a new count of 3
            // becomes index 2, and -1 becomes 0.
            int cur = comboBoxCurrentLang.SelectedIndex;
            comboBoxCurrentLang.Items.Clear();
            for (int i = 0; i < n; i++)
                comboBoxCurrentLang.Items.Add(langs[i].Text == "" ? "Language " + (i + 1) : langs[i].Text);
            comboBoxCurrentLang.SelectedIndex = Math.Max(0, Math.Min(cur, n - 1));
            // There may be no tree yet to relabel.
            if (treeViewMenu.Nodes.Count > 0)
                showNodeTexts();
        }

        // the menu tree's texts again, in the language shown
        private void showNodeTexts()
        {
            // Takes the root row from the first node's Tag, relabels it, then relabels the
            // branches below.
            int j = 1;
            CtrlConf.MenuItemRow root = (CtrlConf.MenuItemRow)treeViewMenu.Nodes[0].Tag;
            treeViewMenu.Nodes[0].Text = itemText(root);
            RecUpdateRegsNameInNodes(treeViewMenu.Nodes[0].Nodes, root.GetMenuItemRows(), ref j);
        }

        private void textBoxLang_TextChanged(object sender, EventArgs e)
        {
            if (settingItem)
                return;
            // Tag holds the language's 1-based number; the matching list entry is renamed only
            // when that language is within the current count.
            int i = (int)((TextBox)sender).Tag;
            languages["Name" + i] = ((TextBox)sender).Text;
            if (i - 1 < comboBoxCurrentLang.Items.Count)
                comboBoxCurrentLang.Items[i - 1] = ((TextBox)sender).Text;
        }

        private void comboBoxCurrentLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (treeViewMenu.Nodes.Count == 0)
                return;
            // Both the tree labels and the preview follow the language chosen.
            showNodeTexts();
            showLcd();
        }

        private void listViewRegs_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking the sorted column again flips the order; another column starts ascending.
            if (e.Column == sortColumn)
                listViewRegs.Sorting = listViewRegs.Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            else
            {
                sortColumn = e.Column;
                listViewRegs.Sorting = SortOrder.Ascending;
            }
            listViewRegs.ListViewItemSorter = new ListViewItemComparer(e.Column, listViewRegs.Sorting);
            listViewRegs.Sort();
        }

        private CtrlConf.MenuItemRow selectedItem
        {
            // Null when no node is selected.
            get { return treeViewMenu.SelectedNode == null ? null : (CtrlConf.MenuItemRow)treeViewMenu.SelectedNode.Tag; }
        }

        private void showLcd()
        {
            CtrlConf.MenuItemRow r = selectedItem;
            if (r == null)
                return;
            // Redraws the preview for the selected item in the language shown; every edit that can
            // change what the item shows ends here.
            VirtualHMIForm.Show(lcd2x16, data, r, currentLang, registersList);
        }

        private void treeViewMenu_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The flag stays on while the controls are filled, so their change handlers leave the
            // row as it is.
            CtrlConf.MenuItemRow r = selectedItem;
            settingItem = true;
            bool isRoot = r.Type == "ROOT";
            // The root has no type of its own: its panel is disabled and the type list shows
            // nothing.
            panelMenuItem.Enabled = !isRoot;
            comboBoxType.SelectedItem = isRoot ? null : r.Type;
            TextBox[] names = NameBoxes;
            for (int i = 0; i < 9; i++)
                names[i].Text = Convert.IsDBNull(r["Name" + (i + 1)]) ? "" : (string)r["Name" + (i + 1)];
            // Blank entry 0 unless a variable matches, then its index plus one.
            comboBoxRegister.SelectedIndex = 0;
            for (int i = 0; i < registersList.Count; i++)
                if (!r.IsRegUIDNull() && ((Variable)registersList[i]).UID == r.RegUID)
                    comboBoxRegister.SelectedIndex = i + 1;
            comboBoxRegister.Enabled = r.Type == "Variable";
            checkBoxDisableInBasic.Checked = !r.IsDisableInBasicNull() && r.DisableInBasic;
            checkBoxPassProt.Checked = !r.IsPassProtNull() && r.PassProt;
            checkBoxShowFromVar.Checked = !r.IsShowFromVarNull() && r.ShowFromVar;
            // comboBoxShowVars has no blank entry, so its index equals the variable's position, or
            // -1 when none matches.
            comboBoxShowVars.SelectedIndex = -1;
            for (int i = 0; i < registersList.Count; i++)
                if (!r.IsShowVarUIDNull() && ((Variable)registersList[i]).UID == r.ShowVarUID)
                    comboBoxShowVars.SelectedIndex = i;
            numericUpDownShowBit.Value = r.IsShowBitNull() ? 0 : r.ShowBit;
            settingItem = false;
            showLcd();
        }

        private void treeViewMenu_MouseDown(object sender, MouseEventArgs e)
        {
            // Selecting the node under the pointer on any mouse button makes the context menu act
            // on it; the root cannot be removed, cut or copied, and Paste needs a copied branch.
            TreeNode n = treeViewMenu.GetNodeAt(e.X, e.Y);
            if (n != null)
                treeViewMenu.SelectedNode = n;
            bool root = n != null && n.Parent == null;
            menuItemRemove.Enabled = menuItemCut.Enabled = menuItemCopy.Enabled = n != null && !root;
            menuItemPaste.Enabled = n != null && copedData != null;
        }

        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (settingItem || selectedItem == null || comboBoxType.SelectedItem == null)
                return;
            // The item keeps its RegUID when its type changes; only the variable list's enabled
            // state follows.
            selectedItem.Type = (string)comboBoxType.SelectedItem;
            comboBoxRegister.Enabled = selectedItem.Type == "Variable";
            treeViewMenu.SelectedNode.Text = itemText(selectedItem);
            showLcd();
        }

        private void comboBoxRegister_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (settingItem || selectedItem == null)
                return;
            int i = comboBoxRegister.SelectedIndex;
            // The blank entry (0) or no selection (-1) gives -1; otherwise the index is one past
            // the variable's position.
            selectedItem.RegUID = i <= 0 ? -1 : ((Variable)registersList[i - 1]).UID;
            treeViewMenu.SelectedNode.Text = itemText(selectedItem);
            showLcd();
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            if (settingItem || selectedItem == null)
                return;
            // Tag gives the 1-based language column to write.
            selectedItem["Name" + (int)((TextBox)sender).Tag] = ((TextBox)sender).Text;
            treeViewMenu.SelectedNode.Text = itemText(selectedItem);
            showLcd();
        }

        private void checkBoxItem_CheckedChanged(object sender, EventArgs e)
        {
            if (settingItem || selectedItem == null)
                return;
            // One handler serves all these controls, so all five fields are rewritten whenever any
            // one changes; no variable chosen gives -1.
            selectedItem.DisableInBasic = checkBoxDisableInBasic.Checked;
            selectedItem.PassProt = checkBoxPassProt.Checked;
            selectedItem.ShowFromVar = checkBoxShowFromVar.Checked;
            selectedItem.ShowVarUID = comboBoxShowVars.SelectedIndex < 0 ? -1 : ((Variable)registersList[comboBoxShowVars.SelectedIndex]).UID;
            selectedItem.ShowBit = (byte)numericUpDownShowBit.Value;
        }

        /// <summary>
        /// Sets the flag on the row and, recursively, on every row below it.
        /// </summary>
        private void setPassProt(CtrlConf.MenuItemRow r, bool on)
        {
            r.PassProt = on;
            foreach (CtrlConf.MenuItemRow c in r.GetMenuItemRows())
                setPassProt(c, on);
        }

        /// <summary>
        /// Asks for the password for the selected item and everything under it.
        /// </summary>
        private void buttonPassAsk_Click(object sender, EventArgs e)
        {
            if (selectedItem == null)
                return;
            setPassProt(selectedItem, true);
            // Re-running the select handler shows the new flag; that handler ignores its event
            // argument.
            treeViewMenu_AfterSelect(sender, null);
        }

        /// <summary>
        /// Adds a day-of-week item under the selected menu.
        /// </summary>
        private void buttonDoW_Click(object sender, EventArgs e)
        {
            if (selectedItem != null)
                addItem("Date (DoW)", "Day of week");
        }

        /// <summary>
        /// Needs a selected item. The name fills every language column up to LangNo, e.g. LangNo 3
        /// writes Name1 to Name3; the new node is added under the selected one and then selected,
        /// raising treeViewMenu_AfterSelect.
        /// </summary>
        private void addItem(string type, string name)
        {
            CtrlConf.MenuItemRow r = data.MenuItem.NewMenuItemRow();
            r.Type = type;
            for (int i = 1; i <= languages.LangNo; i++)
                r["Name" + i] = name;
            r.RegUID = -1;
            r.PageUID = Common.NextPageUId();
            r.Parent_ID = selectedItem.ID;
            data.MenuItem.AddMenuItemRow(r);
            TreeNode n = new TreeNode(itemText(r));
            n.Tag = r;
            treeViewMenu.SelectedNode.Nodes.Add(n);
            treeViewMenu.SelectedNode = n;
        }

        private void menuItemAdd_Click(object sender, EventArgs e)
        {
            if (selectedItem != null)
                addItem("Menu", "New item");
        }

        /// <summary>
        /// Children go first; each page UID is released through Common.RemovePageUId before its row
        /// is deleted.
        /// </summary>
        private void removeRows(CtrlConf.MenuItemRow r)
        {
            foreach (CtrlConf.MenuItemRow c in r.GetMenuItemRows())
                removeRows(c);
            Common.RemovePageUId(r.PageUID);
            r.Delete();
        }

        private void menuItemRemove_Click(object sender, EventArgs e)
        {
            TreeNode n = treeViewMenu.SelectedNode;
            // The root cannot be removed.
            if (n == null || n.Parent == null)
                return;
            removeRows((CtrlConf.MenuItemRow)n.Tag);
            n.Remove();
        }

        // copies a branch of the menu into another CtrlConf, under the row parentId
        private static void copyRows(CtrlConf.MenuItemRow r, CtrlConf to, int parentId, bool newUIDs)
        {
            // The new row takes all of the source row's values but keeps the ID it was given, so
            // IDs stay unique in the target; its parent and, when asked, its page UID are
            // replaced, and children follow under the new ID.
            CtrlConf.MenuItemRow c = to.MenuItem.NewMenuItemRow();
            int id = c.ID;
            c.ItemArray = r.ItemArray;
            c.ID = id;
            c.Parent_ID = parentId;
            if (newUIDs)
                c.PageUID = Common.NextPageUId();
            to.MenuItem.AddMenuItemRow(c);
            foreach (CtrlConf.MenuItemRow ch in r.GetMenuItemRows())
                copyRows(ch, to, c.ID, newUIDs);
        }

        private void menuItemCopy_Click(object sender, EventArgs e)
        {
            TreeNode n = treeViewMenu.SelectedNode;
            if (n == null || n.Parent == null)
                return;
            // A new dataset holds only this branch, its top row under parent -1, with the original
            // page UIDs.
            copedData = new CtrlConf();
            copyRows((CtrlConf.MenuItemRow)n.Tag, copedData, -1, false);
        }

        private void menuItemCut_Click(object sender, EventArgs e)
        {
            // Copy must run first, while the selected rows still exist.
            menuItemCopy_Click(sender, e);
            menuItemRemove_Click(sender, e);
        }

        private void menuItemPaste_Click(object sender, EventArgs e)
        {
            if (copedData == null || selectedItem == null)
                return;
            // Each top row of the copied branch is added under the selected item with new page
            // UIDs; copedData is kept, so one copy can be pasted several times.
            foreach (CtrlConf.MenuItemRow r in copedData.MenuItem)
                if (r.Parent_ID == -1)
                    copyRows(r, data, selectedItem.ID, true);
            TreeNode n = treeViewMenu.SelectedNode;
            // The selected node's children are rebuilt from the rows rather than patched.
            n.Nodes.Clear();
            addNodes(n.Nodes, selectedItem);
            n.Expand();
        }

        private void listViewRegs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The register row comes from the first selected list item's Tag; with none the
            // settings group is disabled.
            selectedReg = listViewRegs.SelectedItems.Count > 0 ? listViewRegs.SelectedItems[0].Tag as CtrlConf.RegisterRow : null;
            groupBoxRegister.Enabled = selectedReg != null;
            if (selectedReg == null || setRegProp)
                return;
            // The flag stops registerProperty_Changed and numericUpDownVarAddr_ValueChanged from
            // writing while the controls are filled.
            setRegProp = true;
            comboBoxVisual.SelectedItem = selectedReg.IsVisualNull() ? null : selectedReg.Visual;
            // Stored values are clamped before display, e.g. 5 digits after the dot shows as 3 and
            // a negative step as 0.
            numericUpDownDigitsAfterDot.Value = selectedReg.IsDigitsAfterDotNull() ? 0 : Math.Min(3, selectedReg.DigitsAfterDot);
            checkBoxEditable.Checked = !selectedReg.IsEditableNull() && selectedReg.Editable != 0;
            numericUpDownMinVal.Value = selectedReg.IsMinValNull() ? 0 : selectedReg.MinVal;
            numericUpDownMaxVal.Value = selectedReg.IsMaxValNull() ? 0 : selectedReg.MaxVal;
            numericUpDownIncVal.Value = selectedReg.IsIncValNull() ? 0 : Math.Max(0, selectedReg.IncVal);
            textBoxSIunit.Text = selectedReg.IsSIunitNull() ? "" : selectedReg.SIunit;
            textBoxUnstable.Text = selectedReg.IsUnstableNull() ? "" : selectedReg.Unstable;
            numericUpDownbitNo.Value = selectedReg.IsBitsNull() ? 0 : Math.Min(32, selectedReg.Bits);
            panelVarAddr.Visible = true;
            // The address is parsed from the list item's text.
            numericUpDownVarAddr.Value = int.Parse(listViewRegs.SelectedItems[0].Text);
            setRegProp = false;
        }

        private void registerProperty_Changed(object sender, EventArgs e)
        {
            if (setRegProp || selectedReg == null)
                return;
            // Visual is kept when no entry is chosen; every other field is rewritten from its
            // control on each change.
            if (comboBoxVisual.SelectedItem != null)
                selectedReg.Visual = (string)comboBoxVisual.SelectedItem;
            selectedReg.DigitsAfterDot = (int)numericUpDownDigitsAfterDot.Value;
            selectedReg.Editable = checkBoxEditable.Checked ? 1 : 0;
            selectedReg.MinVal = (int)numericUpDownMinVal.Value;
            selectedReg.MaxVal = (int)numericUpDownMaxVal.Value;
            selectedReg.IncVal = (int)numericUpDownIncVal.Value;
            selectedReg.SIunit = textBoxSIunit.Text;
            selectedReg.Unstable = textBoxUnstable.Text;
            selectedReg.Bits = (int)numericUpDownbitNo.Value;
            // Editable variables are listed in dark green, the others in dark blue.
            listViewRegs.SelectedItems[0].ForeColor = selectedReg.Editable != 0 ? Color.DarkGreen : Color.DarkBlue;
            showLcd();
        }

        /// <summary>
        /// Moves the selected variable to another address; the main window follows when the
        /// timer fires.
        /// </summary>
        private void numericUpDownVarAddr_ValueChanged(object sender, EventArgs e)
        {
            if (setRegProp || selectedReg == null)
                return;
            int to = (int)numericUpDownVarAddr.Value;
            // An address past the last one is replaced by the last, e.g. 12 with 10 variables
            // gives 9; that assignment raises this handler again with the valid value.
            if (to >= registersList.Count)
            {
                numericUpDownVarAddr.Value = registersList.Count - 1;
                return;
            }
            // Only the selected variable moves, and only when its index differs; restarting the
            // timer delays its tick after every change.
            foreach (Variable v in registersList)
                if (v.UID == selectedReg.UID && v.Index != to)
                {
                    MainForm.project.MoveRegistersId(v.Index, to);
                    mainForm.ProjectModify();
                    CtrlUpdate(false);
                    timerValAddr.Stop();
                    timerValAddr.Start();
                    break;
                }
        }

        /// <summary>
        /// Edits the values and names of an enumerated variable.
        /// </summary>
        private void buttonEditEnum_Click(object sender, EventArgs e)
        {
            if (selectedReg == null)
                return;
            // One Value column plus one name column per language.
            int n = languages.LangNo;
            Form f = new Form();
            f.Text = "Enum - " + selectedReg.Name;
            f.ClientSize = new Size(120 + n * 110, 300);
            f.StartPosition = FormStartPosition.CenterParent;
            DataGridView g = new DataGridView();
            g.Dock = DockStyle.Fill;
            g.ColumnCount = n + 1;
            g.Columns[0].HeaderText = "Value";
            for (int i = 1; i <= n; i++)
                g.Columns[i].HeaderText = LangBoxes[i - 1].Text == "" ? "Name " + i : LangBoxes[i - 1].Text;
            foreach (CtrlConf.EnumRow r in selectedReg.GetEnumRows())
            {
                object[] v = new object[n + 1];
                v[0] = r.Value.ToString();
                for (int i = 1; i <= n; i++)
                    v[i] = r["Name" + i];
                g.Rows.Add(v);
            }
            f.Controls.Add(g);
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            f.Controls.Add(ok);
            // Closing without OK leaves the enum rows as they were.
            if (f.ShowDialog(this) != DialogResult.OK)
            {
                f.Dispose();
                return;
            }
            // EndEdit commits a cell still being edited before the grid is read.
            g.EndEdit();
            // All enum rows are replaced by the grid's rows; a row whose value is not an integer,
            // such as "x" or blank, is dropped, and empty names become "".
            foreach (CtrlConf.EnumRow r in selectedReg.GetEnumRows())
                r.Delete();
            foreach (DataGridViewRow gr in g.Rows)
            {
                int value;
                if (gr.IsNewRow || !int.TryParse(Convert.ToString(gr.Cells[0].Value), out value))
                    continue;
                CtrlConf.EnumRow r = data.Enum.NewEnumRow();
                r.Parent_ID = selectedReg.ID;
                r.Value = value;
                for (int i = 1; i <= n; i++)
                    r["Name" + i] = Convert.ToString(gr.Cells[i].Value);
                data.Enum.AddEnumRow(r);
            }
            f.Dispose();
        }

        /// <summary>
        /// Each node takes 18 pixels of height, indented 20 pixels per level from x 10; y carries
        /// on across branches.
        /// </summary>
        private void drawMenu(Graphics g, Font font, TreeNodeCollection nodes, int depth, ref int y)
        {
            foreach (TreeNode n in nodes)
            {
                g.DrawString(n.Text, font, Brushes.Black, 10 + depth * 20, y);
                y += 18;
                drawMenu(g, font, n.Nodes, depth + 1, ref y);
            }
        }

        /// <summary>
        /// Counts nodes at every level.
        /// </summary>
        private int countNodes(TreeNodeCollection nodes)
        {
            int c = nodes.Count;
            foreach (TreeNode n in nodes)
                c += countNodes(n.Nodes);
            return c;
        }

        /// <summary>
        /// Draws the menu tree, in the language shown, into Menu.png in the project folder.
        /// </summary>
        private void generateMenuPNGToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Font font = new Font("Microsoft Sans Serif", 9);
            // 10 pixels above and below plus 18 per node, e.g. 5 nodes give a 400 by 110 image.
            Bitmap b = new Bitmap(400, 20 + countNodes(treeViewMenu.Nodes) * 18);
            Graphics g = Graphics.FromImage(b);
            g.Clear(Color.White);
            int y = 10;
            drawMenu(g, font, treeViewMenu.Nodes, 0, ref y);
            g.Dispose();
            // The folder string is joined directly to the file name.
            string fn = Project.ProjectFolder + "Menu.png";
            try
            {
                b.Save(fn, ImageFormat.Png);
                MessageBox.Show(this, "The menu was written to " + fn, "Generate Menu PNG", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The bitmap is released whether or not the save succeeded.
            b.Dispose();
        }
    }
}
