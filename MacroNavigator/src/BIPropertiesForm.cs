/*
 * Shows and edits the properties of one BACnet binary input object held in obj. refresh copies
 * obj.data into the controls while init is set, so the change handlers ignore those writes. A user
 * edit marks the edited control's Tag and enables Apply. Apply sends each marked property through
 * CommThread.SetProperties and clears its mark, and OK applies and then closes. While edits are
 * pending (Apply enabled), refresh updates only the read-only status fields, so incoming data
 * cannot overwrite what the user typed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MacroNavigator
{
    public class BIpropertiesForm : Form
    {
        /// <summary>
        /// Parameterless signature matching refresh, so the form can hand out its private refresh
        /// method.
        /// </summary>
        public delegate void TRefresh();
        BACnet.BACnetBI obj;
        /// <summary>
        /// Bound to refresh in the constructor; holders of the form call refresh through this
        /// delegate.
        /// </summary>
        public BIpropertiesForm.TRefresh DRefresh;
        private IContainer components = null;
        private TabControl tabControl;
        private TabPage tabPagePresentValue;
        private TabPage tabPageProperties;
        private TextBox textBoxDescription;
        private Label label1;
        private TextBox textBoxName;
        private Label label2;
        private TextBox textBoxExtendedType;
        private Label label4;
        private TabPage tabPageBIProperties;
        private CheckBox checkBoxOutOfService;
        private Label label10;
        private Panel panel6;
        private TextBox textBoxDeviceType;
        private Label label12;
        private Panel panel5;
        private Panel panel7;
        private TextBox textBoxStatusFlags;
        private TextBox textBoxEventState;
        private Label label14;
        private TextBox textBoxReliability;
        private Panel panel8;
        private Label label15;
        private TextBox textBoxActiveText;
        private TextBox textBoxInactiveText;
        private Label label17;
        private Label label19;
        private NumericUpDown numericUpDownInstance;
        private ComboBox comboBoxPolarity;
        private Panel panelPresentValueCombo;
        private ComboBox comboBoxPresentValue;
        private Label label9;
        private Label label11;
        private Label label13;
        private Label label7;
        private ComboBox comboBoxValBelow500;
        private Label label22;
        private Label label21;
        private ComboBox comboBoxValAbove3500;
        private Label label26;
        private ComboBox comboBoxVal2500_3500;
        private Label label25;
        private ComboBox comboBoxVal1500_2500;
        private Label label24;
        private ComboBox comboBoxVal500_1500;
        private Label label23;
        private NumericUpDown numericUpDownResistance;
        private Panel panel1;
        private Panel panel13;
        private Button buttonApply;
        private Button buttonOK;
        private Button buttonCancel;
        /// <summary>
        /// Fallback labels for the two present-value items, replaced by the object's texts when
        /// those are non-empty. Apply compares the combo text against active_text.
        /// </summary>
        string inactive_text = "INACTIVE";
        string active_text = "ACTIVE";

        /// <summary>
        /// Field initializers run before the constructor body, so init is already true during
        /// InitializeComponent and events raised there are ignored too.
        /// </summary>
        bool init = true;

        public BIpropertiesForm(BACnet.BACnetBI o)
        {
            this.InitializeComponent();
            this.DRefresh = new TRefresh(this.refresh);
            this.obj = o;
            this.Text = this.Text + " [" + this.obj.Name + "]";

            // Apply starts disabled, so this first call loads every editable control.
            this.refresh();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            CommThread.UnregisterObject(this);
        }

        private void refresh()
        {
            init = true;

            // An empty or null text keeps the previous label, which starts as "INACTIVE"/"ACTIVE",
            // so the combo never shows a blank item.
            if (obj.data.Inactive_Text != null && obj.data.Inactive_Text != "") inactive_text = obj.data.Inactive_Text;
            if (obj.data.Active_Text != null && obj.data.Active_Text != "") active_text = obj.data.Active_Text;

            // Item 0 stands for Present_Value false and item 1 for true. The items are replaced in
            // place rather than re-added, so these index meanings hold across refreshes.
            if (this.comboBoxPresentValue.Items.Count < 1) this.comboBoxPresentValue.Items.Add(inactive_text);
            else if (this.comboBoxPresentValue.Items[0].ToString() != inactive_text) this.comboBoxPresentValue.Items[0] = inactive_text;
            if (this.comboBoxPresentValue.Items.Count < 2) this.comboBoxPresentValue.Items.Add(active_text);
            else if (this.comboBoxPresentValue.Items[1].ToString() != active_text) this.comboBoxPresentValue.Items[1] = active_text;

            // NumericUpDown rejects values outside its range (0..4194303 here) with
            // ArgumentOutOfRangeException.
            this.numericUpDownInstance.Value = obj.Instance;

            // The Extended tab is shown only for a non-zero Extended_Type. Removing it keeps the
            // TabPage object in its field, so it can be added back later.
            if (obj.data.Extended_Type != 0)
            {
                this.textBoxExtendedType.Text = "PARAMETRIC INPUT";
                if (!this.tabControl.TabPages.Contains(this.tabPageBIProperties))
                    this.tabControl.TabPages.Add(this.tabPageBIProperties);
            }
            else
            {
                this.textBoxExtendedType.Text = "N/A";
                if (this.tabControl.TabPages.Contains(this.tabPageBIProperties))
                    this.tabControl.TabPages.Remove(this.tabPageBIProperties);
            }

            // Bits 0..3 map to BACNET_STATUS_FLAGS[0..3] and higher bits are ignored. For example,
            // flags 0x5 gives "name0,name2," and the trailing comma is cut to "{name0,name2}". A
            // flags value of 0 shows "OK".
            byte flags = obj.data.Status_Flags;
            string fs = "";
            for (int i = 0; i < 4; i++)
            {
                if ((flags & 0x1) != 0) fs += BACnet.Name.BACNET_STATUS_FLAGS[i] + ',';
                flags >>= 1;
            }
            if (fs.Length > 0) fs = "{" + fs.Substring(0, fs.Length - 1) + "}";
            else fs = "OK";
            this.textBoxStatusFlags.Text = fs;

            // The enum values index the name tables directly.
            this.textBoxEventState.Text = BACnet.Name.BACNET_EVENT_STATE[(int)obj.data.Event_State];
            this.textBoxReliability.Text = BACnet.Name.BACNET_RELIABILITY[(int)obj.data.Reliability];

            // An enabled Apply means unsent edits exist, so the editable controls are left
            // untouched.
            if (!this.buttonApply.Enabled)
            {
                // Tag is true while this drop-down is open or after a user change; skipping keeps
                // the selection from jumping under the user.
                if (this.comboBoxPresentValue.Tag == null || !(bool)this.comboBoxPresentValue.Tag)
                {
                    if (obj.data.Present_Value) this.comboBoxPresentValue.SelectedIndex = 1;
                    else this.comboBoxPresentValue.SelectedIndex = 0;
                }
                this.textBoxName.Text = obj.Name;
                this.textBoxDescription.Text = obj.Description;
                this.textBoxDeviceType.Text = obj.data.Device_Type;
                this.checkBoxOutOfService.Checked = obj.data.Out_Of_Service;
                if (this.comboBoxPolarity.Tag == null || !(bool)this.comboBoxPolarity.Tag)
                {
                    if(obj.data.Polarity) this.comboBoxPolarity.SelectedIndex = 1;
                    else this.comboBoxPolarity.SelectedIndex = 0;
                }
                // These boxes show the raw texts, which may be empty, while the combo items above
                // use the fallback labels.
                this.textBoxInactiveText.Text = obj.data.Inactive_Text;
                this.textBoxActiveText.Text = obj.data.Active_Text;
                if (obj.data.Extended_Type != 0)
                {
                    // The resistance range is 0..65535. Each range combo index 0..7 is the stored
                    // value itself, in the item order set in InitializeComponent.
                    this.numericUpDownResistance.Value = obj.data.Present_Resistance;
                    if (this.comboBoxValBelow500.Tag == null || !(bool)this.comboBoxValBelow500.Tag) this.comboBoxValBelow500.SelectedIndex = (int)obj.data.Value_4_Range_Below_500;
                    if (this.comboBoxVal500_1500.Tag == null || !(bool)this.comboBoxVal500_1500.Tag) this.comboBoxVal500_1500.SelectedIndex = (int)obj.data.Value_4_Range_500_1500;
                    if (this.comboBoxVal1500_2500.Tag == null || !(bool)this.comboBoxVal1500_2500.Tag) this.comboBoxVal1500_2500.SelectedIndex = (int)obj.data.Value_4_Range_1500_2500;
                    if (this.comboBoxVal2500_3500.Tag == null || !(bool)this.comboBoxVal2500_3500.Tag) this.comboBoxVal2500_3500.SelectedIndex = (int)obj.data.Value_4_Range_2500_3500;
                    if (this.comboBoxValAbove3500.Tag == null || !(bool)this.comboBoxValAbove3500.Tag) this.comboBoxValAbove3500.SelectedIndex = (int)obj.data.Value_4_Range_Above_3500;
                }
            }

            init = false;
        }

        /// <summary>
        /// Shared handler for every editable control. A non-null Tag is what makes Apply send that
        /// control's property.
        /// </summary>
        private void changed(object sender, EventArgs e)
        {
            if (!this.init)
            {
                ((Control)sender).Tag = true;
                this.buttonApply.Enabled = true;
            }
        }

        /// <summary>
        /// Marks the combo busy, so refresh will not change its selection while the list is open.
        /// </summary>
        private void comboBox_DropDown(object sender, EventArgs e)
        {
            ((Control)sender).Tag = true;
        }

        /// <summary>
        /// Resets Tag to false, not null, so a combo that was only opened and closed is still sent
        /// on the next Apply.
        /// </summary>
        private void comboBox_DropDownClosed(object sender, EventArgs e)
        {
            ((Control)sender).Tag = false;
        }

        /// <summary>
        /// Discards pending edits; nothing is sent.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Sends only the controls with a non-null Tag and resets each one to null, so repeated
        /// Apply calls do not resend unchanged values.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            if (this.comboBoxPresentValue.Tag != null)
            {
                byte val = 0x0;
                // Only an exact match with active_text yields true; any other text, including a
                // typed one, writes false.
                if (this.comboBoxPresentValue.Text == active_text) val = 0x1;
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_PRESENT_VALUE,
                    val != 0x0, (byte)0x1);
                this.comboBoxPresentValue.Tag = null;
            }
            if (this.textBoxName.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_OBJECT_NAME,
                    (string)this.textBoxName.Text);
                this.textBoxName.Tag = null;
            }
            if (this.textBoxDescription.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_DESCRIPTION,
                    (string)this.textBoxDescription.Text);
                this.textBoxDescription.Tag = null;
            }
            if (this.textBoxDeviceType.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_DEVICE_TYPE,
                    (string)this.textBoxDeviceType.Text);
                this.textBoxDeviceType.Tag = null;
            }
            if (this.checkBoxOutOfService.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_OUT_OF_SERVICE,
                    (bool)this.checkBoxOutOfService.Checked);
                this.checkBoxOutOfService.Tag = null;
            }
            if (this.comboBoxPolarity.Tag != null)
            {
                // Index 0 (NORMAL) writes false and 1 (REVERSE) writes true, the same mapping
                // refresh reads back.
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_POLARITY,
                    (bool)(this.comboBoxPolarity.SelectedIndex != 0));
                this.comboBoxPolarity.Tag = null;
            }
            if (this.textBoxInactiveText.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_INACTIVE_TEXT,
                    (string)this.textBoxInactiveText.Text);
                this.textBoxInactiveText.Tag = null;
            }
            if (this.textBoxActiveText.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_ACTIVE_TEXT,
                    (string)this.textBoxActiveText.Text);
                this.textBoxActiveText.Tag = null;
            }

            if (this.numericUpDownResistance.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_PRESENT_RESISTANCE,
                    (uint)this.numericUpDownResistance.Value);
                this.numericUpDownResistance.Tag = null;
            }
            if (this.comboBoxValBelow500.Tag != null)
            {
                // The selected index is written as the range value, mirroring how refresh maps
                // stored values to indices.
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_BELOW_500,
                    (byte)this.comboBoxValBelow500.SelectedIndex);
                this.comboBoxValBelow500.Tag = null;
            }
            if (this.comboBoxVal500_1500.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_500_1500,
                    (byte)this.comboBoxVal500_1500.SelectedIndex);
                this.comboBoxVal500_1500.Tag = null;
            }
            if (this.comboBoxVal1500_2500.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_1500_2500,
                    (byte)this.comboBoxVal1500_2500.SelectedIndex);
                this.comboBoxVal1500_2500.Tag = null;
            }
            if (this.comboBoxVal2500_3500.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_2500_3500,
                    (byte)this.comboBoxVal2500_3500.SelectedIndex);
                this.comboBoxVal2500_3500.Tag = null;
            }
            if (this.comboBoxValAbove3500.Tag != null)
            {
                CommThread.SetProperties(false, obj, BACnet.BACNET_PROPERTY_ID.BACNET_PROP_ID_VALUE_4_RANGE_ABOVE_3500,
                    (byte)this.comboBoxValAbove3500.SelectedIndex);
                this.comboBoxValAbove3500.Tag = null;
            }

            // Re-enables full reloads: the next refresh again overwrites the editable controls
            // from obj.data.
            this.buttonApply.Enabled = false;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Called directly, so it runs even when Apply is disabled; with no marked controls it
            // sends nothing.
            this.buttonApply_Click(sender, e);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three tabs and the button bar. It wires TextChanged, SelectedIndexChanged,
        /// ValueChanged and CheckStateChanged to changed, and the combo drop-down events to the Tag
        /// handlers. The eight range items are ordered so that each index equals the stored range
        /// value.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.tabPagePresentValue = new TabPage();
            this.panelPresentValueCombo = new Panel();
            this.comboBoxPresentValue = new ComboBox();
            this.label9 = new Label();
            this.tabPageProperties = new TabPage();
            this.panel8 = new Panel();
            this.comboBoxPolarity = new ComboBox();
            this.label15 = new Label();
            this.textBoxActiveText = new TextBox();
            this.textBoxInactiveText = new TextBox();
            this.label17 = new Label();
            this.label19 = new Label();
            this.panel7 = new Panel();
            this.textBoxReliability = new TextBox();
            this.label11 = new Label();
            this.label13 = new Label();
            this.textBoxStatusFlags = new TextBox();
            this.textBoxEventState = new TextBox();
            this.textBoxExtendedType = new TextBox();
            this.checkBoxOutOfService = new CheckBox();
            this.label4 = new Label();
            this.label14 = new Label();
            this.panel6 = new Panel();
            this.textBoxDeviceType = new TextBox();
            this.label12 = new Label();
            this.panel5 = new Panel();
            this.numericUpDownInstance = new NumericUpDown();
            this.textBoxDescription = new TextBox();
            this.label10 = new Label();
            this.label2 = new Label();
            this.textBoxName = new TextBox();
            this.label1 = new Label();
            this.tabPageBIProperties = new TabPage();
            this.numericUpDownResistance = new NumericUpDown();
            this.comboBoxValAbove3500 = new ComboBox();
            this.label26 = new Label();
            this.comboBoxVal2500_3500 = new ComboBox();
            this.label25 = new Label();
            this.comboBoxVal1500_2500 = new ComboBox();
            this.label24 = new Label();
            this.comboBoxVal500_1500 = new ComboBox();
            this.label23 = new Label();
            this.comboBoxValBelow500 = new ComboBox();
            this.label22 = new Label();
            this.label21 = new Label();
            this.label7 = new Label();
            this.panel1 = new Panel();
            this.panel13 = new Panel();
            this.buttonApply = new Button();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.tabControl.SuspendLayout();
            this.tabPagePresentValue.SuspendLayout();
            this.panelPresentValueCombo.SuspendLayout();
            this.tabPageProperties.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel5.SuspendLayout();
            this.numericUpDownInstance.BeginInit();
            this.tabPageBIProperties.SuspendLayout();
            this.numericUpDownResistance.BeginInit();
            this.panel1.SuspendLayout();
            this.panel13.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add((Control)this.tabPagePresentValue);
            this.tabControl.Controls.Add((Control)this.tabPageProperties);
            this.tabControl.Controls.Add((Control)this.tabPageBIProperties);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(311, 420);
            this.tabControl.TabIndex = 0;
            // 
            // tabPagePresentValue
            // 
            this.tabPagePresentValue.Controls.Add((Control)this.panelPresentValueCombo);
            this.tabPagePresentValue.Location = new System.Drawing.Point(4, 22);
            this.tabPagePresentValue.Name = "tabPagePresentValue";
            this.tabPagePresentValue.Padding = new Padding(3);
            this.tabPagePresentValue.Size = new System.Drawing.Size(303, 394);
            this.tabPagePresentValue.TabIndex = 0;
            this.tabPagePresentValue.Text = "Present Value";
            this.tabPagePresentValue.UseVisualStyleBackColor = true;
            // 
            // panelPresentValueCombo
            // 
            this.panelPresentValueCombo.Controls.Add((Control)this.comboBoxPresentValue);
            this.panelPresentValueCombo.Controls.Add((Control)this.label9);
            this.panelPresentValueCombo.Dock = DockStyle.Top;
            this.panelPresentValueCombo.Location = new System.Drawing.Point(3, 3);
            this.panelPresentValueCombo.Name = "panelPresentValueCombo";
            this.panelPresentValueCombo.Size = new System.Drawing.Size(297, 27);
            this.panelPresentValueCombo.TabIndex = 7;
            // 
            // comboBoxPresentValue
            // 
            this.comboBoxPresentValue.FormattingEnabled = true;
            this.comboBoxPresentValue.Location = new System.Drawing.Point(87, 6);
            this.comboBoxPresentValue.Name = "comboBoxPresentValue";
            this.comboBoxPresentValue.Size = new System.Drawing.Size(131, 21);
            this.comboBoxPresentValue.TabIndex = 1;
            this.comboBoxPresentValue.DropDown += new EventHandler(this.comboBox_DropDown);
            this.comboBoxPresentValue.SelectedIndexChanged += new EventHandler(this.changed);
            this.comboBoxPresentValue.DropDownClosed += new EventHandler(this.comboBox_DropDownClosed);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(5, 9);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(76, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "Present Value:";
            // 
            // tabPageProperties
            // 
            this.tabPageProperties.Controls.Add((Control)this.panel8);
            this.tabPageProperties.Controls.Add((Control)this.panel7);
            this.tabPageProperties.Controls.Add((Control)this.panel6);
            this.tabPageProperties.Controls.Add((Control)this.panel5);
            this.tabPageProperties.Location = new System.Drawing.Point(4, 22);
            this.tabPageProperties.Name = "tabPageProperties";
            this.tabPageProperties.Padding = new Padding(3);
            this.tabPageProperties.Size = new System.Drawing.Size(303, 394);
            this.tabPageProperties.TabIndex = 1;
            this.tabPageProperties.Text = "Properties";
            this.tabPageProperties.UseVisualStyleBackColor = true;
            // 
            // panel8
            // 
            this.panel8.Controls.Add((Control)this.comboBoxPolarity);
            this.panel8.Controls.Add((Control)this.label15);
            this.panel8.Controls.Add((Control)this.textBoxActiveText);
            this.panel8.Controls.Add((Control)this.textBoxInactiveText);
            this.panel8.Controls.Add((Control)this.label17);
            this.panel8.Controls.Add((Control)this.label19);
            this.panel8.Dock = DockStyle.Top;
            this.panel8.Location = new System.Drawing.Point(3, 281);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(297, 78);
            this.panel8.TabIndex = 22;
            // 
            // comboBoxPolarity
            // 
            this.comboBoxPolarity.FormattingEnabled = true;
            this.comboBoxPolarity.Items.AddRange(new object[2]
            {
        (object) "NORMAL",
        (object) "REVERSE"
            });
            this.comboBoxPolarity.Location = new System.Drawing.Point(90, 6);
            this.comboBoxPolarity.Name = "comboBoxPolarity";
            this.comboBoxPolarity.Size = new System.Drawing.Size(133, 21);
            this.comboBoxPolarity.TabIndex = 10;
            this.comboBoxPolarity.Text = "NORMAL";
            this.comboBoxPolarity.DropDown += new EventHandler(this.comboBox_DropDown);
            this.comboBoxPolarity.SelectedIndexChanged += new EventHandler(this.changed);
            this.comboBoxPolarity.DropDownClosed += new EventHandler(this.comboBox_DropDownClosed);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(20, 61);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(64, 13);
            this.label15.TabIndex = 17;
            this.label15.Text = "Active Text:";
            // 
            // textBoxActiveText
            // 
            this.textBoxActiveText.Location = new System.Drawing.Point(90, 58);
            this.textBoxActiveText.Name = "textBoxActiveText";
            this.textBoxActiveText.Size = new System.Drawing.Size(133, 20);
            this.textBoxActiveText.TabIndex = 12;
            this.textBoxActiveText.TextChanged += new EventHandler(this.changed);
            // 
            // textBoxInactiveText
            // 
            this.textBoxInactiveText.Location = new System.Drawing.Point(90, 32);
            this.textBoxInactiveText.Name = "textBoxInactiveText";
            this.textBoxInactiveText.Size = new System.Drawing.Size(133, 20);
            this.textBoxInactiveText.TabIndex = 11;
            this.textBoxInactiveText.TextChanged += new EventHandler(this.changed);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(12, 35);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(72, 13);
            this.label17.TabIndex = 12;
            this.label17.Text = "Inactive Text:";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(40, 9);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(44, 13);
            this.label19.TabIndex = 10;
            this.label19.Text = "Polarity:";
            // 
            // panel7
            // 
            this.panel7.Controls.Add((Control)this.textBoxReliability);
            this.panel7.Controls.Add((Control)this.label11);
            this.panel7.Controls.Add((Control)this.label13);
            this.panel7.Controls.Add((Control)this.textBoxStatusFlags);
            this.panel7.Controls.Add((Control)this.textBoxEventState);
            this.panel7.Controls.Add((Control)this.textBoxExtendedType);
            this.panel7.Controls.Add((Control)this.checkBoxOutOfService);
            this.panel7.Controls.Add((Control)this.label4);
            this.panel7.Controls.Add((Control)this.label14);
            this.panel7.Dock = DockStyle.Top;
            this.panel7.Location = new System.Drawing.Point(3, 157);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(297, 124);
            this.panel7.TabIndex = 21;
            // 
            // textBoxReliability
            // 
            this.textBoxReliability.Enabled = false;
            this.textBoxReliability.Location = new System.Drawing.Point(90, 84);
            this.textBoxReliability.Name = "textBoxReliability";
            this.textBoxReliability.Size = new System.Drawing.Size(133, 20);
            this.textBoxReliability.TabIndex = 8;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(16, 35);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(68, 13);
            this.label11.TabIndex = 17;
            this.label11.Text = "Status Flags:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(30, 87);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(54, 13);
            this.label13.TabIndex = 8;
            this.label13.Text = "Reliability:";
            // 
            // textBoxStatusFlags
            // 
            this.textBoxStatusFlags.Enabled = false;
            this.textBoxStatusFlags.Location = new System.Drawing.Point(90, 32);
            this.textBoxStatusFlags.Name = "textBoxStatusFlags";
            this.textBoxStatusFlags.Size = new System.Drawing.Size(133, 20);
            this.textBoxStatusFlags.TabIndex = 6;
            // 
            // textBoxEventState
            // 
            this.textBoxEventState.Enabled = false;
            this.textBoxEventState.Location = new System.Drawing.Point(90, 58);
            this.textBoxEventState.Name = "textBoxEventState";
            this.textBoxEventState.Size = new System.Drawing.Size(133, 20);
            this.textBoxEventState.TabIndex = 7;
            // 
            // textBoxExtendedType
            // 
            this.textBoxExtendedType.Enabled = false;
            this.textBoxExtendedType.Location = new System.Drawing.Point(90, 6);
            this.textBoxExtendedType.Name = "textBoxExtendedType";
            this.textBoxExtendedType.Size = new System.Drawing.Size(133, 20);
            this.textBoxExtendedType.TabIndex = 5;
            // 
            // checkBoxOutOfService
            // 
            this.checkBoxOutOfService.AutoSize = true;
            this.checkBoxOutOfService.CheckAlign = ContentAlignment.MiddleRight;
            this.checkBoxOutOfService.Location = new System.Drawing.Point(5, 110);
            this.checkBoxOutOfService.Name = "checkBoxOutOfService";
            this.checkBoxOutOfService.Size = new System.Drawing.Size(99, 17);
            this.checkBoxOutOfService.TabIndex = 9;
            this.checkBoxOutOfService.Text = "Out Of Service:";
            this.checkBoxOutOfService.UseVisualStyleBackColor = true;
            this.checkBoxOutOfService.CheckStateChanged += new EventHandler(this.changed);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(2, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Extended Type:";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(18, 61);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(66, 13);
            this.label14.TabIndex = 6;
            this.label14.Text = "Event State:";
            // 
            // panel6
            // 
            this.panel6.Controls.Add((Control)this.textBoxDeviceType);
            this.panel6.Controls.Add((Control)this.label12);
            this.panel6.Dock = DockStyle.Top;
            this.panel6.Location = new System.Drawing.Point(3, 105);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(297, 52);
            this.panel6.TabIndex = 20;
            // 
            // textBoxDeviceType
            // 
            this.textBoxDeviceType.Location = new System.Drawing.Point(90, 6);
            this.textBoxDeviceType.Multiline = true;
            this.textBoxDeviceType.Name = "textBoxDeviceType";
            this.textBoxDeviceType.Size = new System.Drawing.Size(133, 45);
            this.textBoxDeviceType.TabIndex = 4;
            this.textBoxDeviceType.TextChanged += new EventHandler(this.changed);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(13, 9);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(71, 13);
            this.label12.TabIndex = 8;
            this.label12.Text = "Device Type:";
            // 
            // panel5
            // 
            this.panel5.Controls.Add((Control)this.numericUpDownInstance);
            this.panel5.Controls.Add((Control)this.textBoxDescription);
            this.panel5.Controls.Add((Control)this.label10);
            this.panel5.Controls.Add((Control)this.label2);
            this.panel5.Controls.Add((Control)this.textBoxName);
            this.panel5.Controls.Add((Control)this.label1);
            this.panel5.Dock = DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(3, 3);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(297, 102);
            this.panel5.TabIndex = 19;
            // 
            // numericUpDownInstance
            // 
            this.numericUpDownInstance.Enabled = false;
            this.numericUpDownInstance.Location = new System.Drawing.Point(90, 4);
            this.numericUpDownInstance.Maximum = new Decimal(new int[4]
            {
        4194303,
        0,
        0,
        0
            });
            this.numericUpDownInstance.Name = "numericUpDownInstance";
            this.numericUpDownInstance.Size = new System.Drawing.Size(73, 20);
            this.numericUpDownInstance.TabIndex = 1;
            this.numericUpDownInstance.TextAlign = HorizontalAlignment.Right;
            this.numericUpDownInstance.Value = new Decimal(new int[4]
            {
        4194303,
        0,
        0,
        0
            });
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Location = new System.Drawing.Point(90, 56);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(133, 45);
            this.textBoxDescription.TabIndex = 3;
            this.textBoxDescription.TextChanged += new EventHandler(this.changed);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(33, 6);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(51, 13);
            this.label10.TabIndex = 17;
            this.label10.Text = "Instance:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(21, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Description:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(90, 30);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(133, 20);
            this.textBoxName.TabIndex = 2;
            this.textBoxName.TextChanged += new EventHandler(this.changed);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(46, 33);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Name:";
            // 
            // tabPageBIProperties
            // 
            this.tabPageBIProperties.Controls.Add((Control)this.numericUpDownResistance);
            this.tabPageBIProperties.Controls.Add((Control)this.comboBoxValAbove3500);
            this.tabPageBIProperties.Controls.Add((Control)this.label26);
            this.tabPageBIProperties.Controls.Add((Control)this.comboBoxVal2500_3500);
            this.tabPageBIProperties.Controls.Add((Control)this.label25);
            this.tabPageBIProperties.Controls.Add((Control)this.comboBoxVal1500_2500);
            this.tabPageBIProperties.Controls.Add((Control)this.label24);
            this.tabPageBIProperties.Controls.Add((Control)this.comboBoxVal500_1500);
            this.tabPageBIProperties.Controls.Add((Control)this.label23);
            this.tabPageBIProperties.Controls.Add((Control)this.comboBoxValBelow500);
            this.tabPageBIProperties.Controls.Add((Control)this.label22);
            this.tabPageBIProperties.Controls.Add((Control)this.label21);
            this.tabPageBIProperties.Controls.Add((Control)this.label7);
            this.tabPageBIProperties.Location = new System.Drawing.Point(4, 22);
            this.tabPageBIProperties.Name = "tabPageBIProperties";
            this.tabPageBIProperties.Size = new System.Drawing.Size(303, 394);
            this.tabPageBIProperties.TabIndex = 2;
            this.tabPageBIProperties.Text = "Extended";
            this.tabPageBIProperties.UseVisualStyleBackColor = true;
            // 
            // numericUpDownResistance
            // 
            this.numericUpDownResistance.Location = new System.Drawing.Point(132, 7);
            this.numericUpDownResistance.Maximum = new Decimal(new int[4]
            {
        65535,
        0,
        0,
        0
            });
            this.numericUpDownResistance.Name = "numericUpDownResistance";
            this.numericUpDownResistance.Size = new System.Drawing.Size(72, 20);
            this.numericUpDownResistance.TabIndex = 1;
            this.numericUpDownResistance.Value = new Decimal(new int[4]
            {
        1000,
        0,
        0,
        0
            });
            this.numericUpDownResistance.ValueChanged += new EventHandler(this.changed);
            // 
            // comboBoxValAbove3500
            // 
            this.comboBoxValAbove3500.FormattingEnabled = true;
            this.comboBoxValAbove3500.Items.AddRange(new object[8]
            {
        (object) "INACTIVE",
        (object) "ACTIVE",
        (object) "INACTIVE & FAULT",
        (object) "ACTIVE & FAULT",
        (object) "INACTIVE & ALARM",
        (object) "ACTIVE & ALARM",
        (object) "INACTIVE & FAULT & ALARM",
        (object) "ACTIVE & FAULT & ALARM"
            });
            this.comboBoxValAbove3500.Location = new System.Drawing.Point(132, 141);
            this.comboBoxValAbove3500.Name = "comboBoxValAbove3500";
            this.comboBoxValAbove3500.Size = new System.Drawing.Size(168, 21);
            this.comboBoxValAbove3500.TabIndex = 6;
            this.comboBoxValAbove3500.Text = "INACTIVE & FAULT & ALARM";
            this.comboBoxValAbove3500.DropDown += new EventHandler(this.comboBox_DropDown);
            this.comboBoxValAbove3500.SelectedIndexChanged += new EventHandler(this.changed);
            this.comboBoxValAbove3500.DropDownClosed += new EventHandler(this.comboBox_DropDownClosed);
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(3, 144);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(123, 13);
            this.label26.TabIndex = 30;
            this.label26.Text = "Value Above 3500 Ohm:";
            // 
            // comboBoxVal2500_3500
            // 
            this.comboBoxVal2500_3500.FormattingEnabled = true;
            this.comboBoxVal2500_3500.Items.AddRange(new object[8]
            {
        (object) "INACTIVE",
        (object) "ACTIVE",
        (object) "INACTIVE & FAULT",
        (object) "ACTIVE & FAULT",
        (object) "INACTIVE & ALARM",
        (object) "ACTIVE & ALARM",
        (object) "INACTIVE & FAULT & ALARM",
        (object) "ACTIVE & FAULT & ALARM"
            });
            this.comboBoxVal2500_3500.Location = new System.Drawing.Point(132, 114);
            this.comboBoxVal2500_3500.Name = "comboBoxVal2500_3500";
            this.comboBoxVal2500_3500.Size = new System.Drawing.Size(168, 21);
            this.comboBoxVal2500_3500.TabIndex = 5;
            this.comboBoxVal2500_3500.Text = "INACTIVE & FAULT & ALARM";
            this.comboBoxVal2500_3500.DropDown += new EventHandler(this.comboBox_DropDown);
            this.comboBoxVal2500_3500.SelectedIndexChanged += new EventHandler(this.changed);
            this.comboBoxVal2500_3500.DropDownClosed += new EventHandler(this.comboBox_DropDownClosed);
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(10, 117);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(116, 13);
            this.label25.TabIndex = 28;
            this.label25.Text = "Value 2500-3500 Ohm:";
            // 
            // comboBoxVal1500_2500
            // 
            this.comboBoxVal1500_2500.FormattingEnabled = true;
            this.comboBoxVal1500_2500.Items.AddRange(new object[8]
            {
        (object) "INACTIVE",
        (object) "ACTIVE",
        (object) "INACTIVE & FAULT",
        (object) "ACTIVE & FAULT",
        (object) "INACTIVE & ALARM",
        (object) "ACTIVE & ALARM",
        (object) "INACTIVE & FAULT & ALARM",
        (object) "ACTIVE & FAULT & ALARM"
            });
            this.comboBoxVal1500_2500.Location = new System.Drawing.Point(132, 87);
            this.comboBoxVal1500_2500.Name = "comboBoxVal1500_2500";
            this.comboBoxVal1500_2500.Size = new System.Drawing.Size(168, 21);
            this.comboBoxVal1500_2500.TabIndex = 4;
            this.comboBoxVal1500_2500.Text = "INACTIVE & FAULT & ALARM";
            this.comboBoxVal1500_2500.DropDown += new EventHandler(this.comboBox_DropDown);
            this.comboBoxVal1500_2500.SelectedIndexChanged += new EventHandler(this.changed);
            this.comboBoxVal1500_2500.DropDownClosed += new EventHandler(this.comboBox_DropDownClosed);
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(10, 90);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(116, 13);
            this.label24.TabIndex = 26;
            this.label24.Text = "Value 1500-2500 Ohm:";
            // 
            // comboBoxVal500_1500
            // 
            this.comboBoxVal500_1500.FormattingEnabled = true;
            this.comboBoxVal500_1500.Items.AddRange(new object[8]
            {
        (object) "INACTIVE",
        (object) "ACTIVE",
        (object) "INACTIVE & FAULT",
        (object) "ACTIVE & FAULT",
        (object) "INACTIVE & ALARM",
        (object) "ACTIVE & ALARM",
        (object) "INACTIVE & FAULT & ALARM",
        (object) "ACTIVE & FAULT & ALARM"
            });
            this.comboBoxVal500_1500.Location = new System.Drawing.Point(132, 60);
            this.comboBoxVal500_1500.Name = "comboBoxVal500_1500";
            this.comboBoxVal500_1500.Size = new System.Drawing.Size(168, 21);
            this.comboBoxVal500_1500.TabIndex = 3;
            this.comboBoxVal500_1500.Text = "INACTIVE & FAULT & ALARM";
            this.comboBoxVal500_1500.DropDown += new EventHandler(this.comboBox_DropDown);
            this.comboBoxVal500_1500.SelectedIndexChanged += new EventHandler(this.changed);
            this.comboBoxVal500_1500.DropDownClosed += new EventHandler(this.comboBox_DropDownClosed);
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(16, 63);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(110, 13);
            this.label23.TabIndex = 24;
            this.label23.Text = "Value 500-1500 Ohm:";
            // 
            // comboBoxValBelow500
            // 
            this.comboBoxValBelow500.FormattingEnabled = true;
            this.comboBoxValBelow500.Items.AddRange(new object[8]
            {
        (object) "INACTIVE",
        (object) "ACTIVE",
        (object) "INACTIVE & FAULT",
        (object) "ACTIVE & FAULT",
        (object) "INACTIVE & ALARM",
        (object) "ACTIVE & ALARM",
        (object) "INACTIVE & FAULT & ALARM",
        (object) "ACTIVE & FAULT & ALARM"
            });
            this.comboBoxValBelow500.Location = new System.Drawing.Point(132, 33);
            this.comboBoxValBelow500.Name = "comboBoxValBelow500";
            this.comboBoxValBelow500.Size = new System.Drawing.Size(168, 21);
            this.comboBoxValBelow500.TabIndex = 2;
            this.comboBoxValBelow500.Text = "INACTIVE & FAULT & ALARM";
            this.comboBoxValBelow500.DropDown += new EventHandler(this.comboBox_DropDown);
            this.comboBoxValBelow500.SelectedIndexChanged += new EventHandler(this.changed);
            this.comboBoxValBelow500.DropDownClosed += new EventHandler(this.comboBox_DropDownClosed);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(11, 36);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(115, 13);
            this.label22.TabIndex = 22;
            this.label22.Text = "Value Below 500 Ohm:";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(210, 9);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(29, 13);
            this.label21.TabIndex = 21;
            this.label21.Text = "Ohm";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(24, 9);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(102, 13);
            this.label7.TabIndex = 19;
            this.label7.Text = "Present Resistance:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add((Control)this.panel13);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 420);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(311, 30);
            this.panel1.TabIndex = 7;
            // 
            // panel13
            // 
            this.panel13.Controls.Add((Control)this.buttonApply);
            this.panel13.Controls.Add((Control)this.buttonOK);
            this.panel13.Controls.Add((Control)this.buttonCancel);
            this.panel13.Dock = DockStyle.Right;
            this.panel13.Location = new System.Drawing.Point(68, 0);
            this.panel13.Name = "panel13";
            this.panel13.Size = new System.Drawing.Size(243, 30);
            this.panel13.TabIndex = 3;
            // 
            // buttonApply
            // 
            this.buttonApply.Enabled = false;
            this.buttonApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.buttonApply.Location = new System.Drawing.Point(84, 3);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 2;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new EventHandler(this.buttonApply_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            this.buttonOK.Location = new System.Drawing.Point(3, 3);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.buttonCancel.Location = new System.Drawing.Point(165, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // BIpropertiesForm
            // 
            this.AcceptButton = (IButtonControl)this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = (IButtonControl)this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(311, 450);
            this.Controls.Add((Control)this.tabControl);
            this.Controls.Add((Control)this.panel1);
            this.Name = "BIpropertiesForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "BI Properties";
            this.tabControl.ResumeLayout(false);
            this.tabPagePresentValue.ResumeLayout(false);
            this.panelPresentValueCombo.ResumeLayout(false);
            this.panelPresentValueCombo.PerformLayout();
            this.tabPageProperties.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            this.panel7.ResumeLayout(false);
            this.panel7.PerformLayout();
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.numericUpDownInstance.EndInit();
            this.tabPageBIProperties.ResumeLayout(false);
            this.tabPageBIProperties.PerformLayout();
            this.numericUpDownResistance.EndInit();
            this.panel1.ResumeLayout(false);
            this.panel13.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
