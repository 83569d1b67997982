using System;
using System.Timers;

namespace Brarito.UpdateServices.KernelExtension
{
    public class ConfigPreferencePage : System.Windows.Forms.UserControl, Brarito.KioskEngine.ComponentModel.IPreferencePageHost
    {
        #region Data Members

        private bool m_loading = false;

        #endregion

        #region Methods

        public ConfigPreferencePage() {
            this.InitializeComponent();
        }

        #region IPreferencePageHost

        public bool SaveValues(Brarito.KioskEngine.ComponentModel.IPreferencePage preferencePage)
        {
            preferencePage.SetValue("SelectedConfig", (m_configFileComboBox.Text ?? string.Empty));
            return true;
        }

        public void LoadValues(Brarito.KioskEngine.ComponentModel.IPreferencePage preferencePage)
        {
            m_loading = true;

            m_configFileComboBox.Items.Clear();
            var selectedItem = preferencePage.GetValue<string>("SelectedConfig", string.Empty);

            // Load the config names first
            var configService = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IConfigurationService>();
            if(configService != null)
            {
                var items = configService.GetItems();
                foreach(var i in items)
                {
                    m_configFileComboBox.Items.Add(i.Key);
                }
                if(items.Count == 1)
                    m_configFileComboBox.SelectedIndex = 0;
                else if(selectedItem != string.Empty && m_configFileComboBox.Items.Contains(selectedItem))
                    m_configFileComboBox.Text = selectedItem;

                // Now refresh the configuration categories
                RefreshCategories();

                m_loading = false;

                RefreshSettings();
            }
        }

        #endregion

        private void RefreshCategories()
        {
            m_categoriesListBox.Items.Clear();
            m_categoriesListBox.SuspendLayout();
            var configService = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IConfigurationService>();
            if(configService != null)
            {
                var file = (string)m_configFileComboBox.SelectedItem;
                if(file != null && file != string.Empty)
                {
                    var items = new System.Collections.Generic.List<string>();
                    if(configService.GetCategoryNames(file, out items))
                    {
                        foreach(var item in items)
                            m_categoriesListBox.Items.Add(item, true);
                    }
                }
            }
            m_categoriesListBox.ResumeLayout();
        }

        private void RefreshSettings()
        {
            if(m_loading)
                return;
            m_configValuesListView.Items.Clear();
            m_configValuesListView.SuspendLayout();
            var file = (string)m_configFileComboBox.SelectedItem;
            if(file != null && file != string.Empty)
            {
                var configService = Core.ServiceLocator.Instance.GetService<Brarito.KioskEngine.ComponentModel.IConfigurationService>();
                if(configService != null)
                {
                    foreach(string c in m_categoriesListBox.CheckedItems)
                    {
                        var settingNames = new System.Collections.Generic.List<string>();
                        configService.GetSettingNames(file, c, out settingNames);
                        foreach(var settingName in settingNames)
                        {
                            if(m_checkboxActiveOnly.Checked)
                            {
                                Brarito.KioskEngine.ComponentModel.ConfigurationData data = new Brarito.KioskEngine.ComponentModel.ConfigurationData();
                                if(configService.TryGetConfigurationData(file, c, settingName, out data))
                                {
                                    var item = CreateListItem(data);
                                    m_configValuesListView.Items.Add(item);
                                }
                            }
                            else
                            {
                                var dataList = new System.Collections.Generic.List<Brarito.KioskEngine.ComponentModel.ConfigurationData>();
                                configService.GetAllConfigurationData(file, c, settingName, out dataList);
                                foreach(var data in dataList)
                                {
                                    var item = CreateListItem(data);
                                    m_configValuesListView.Items.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            m_configValuesListView.ResumeLayout();
        }

        private System.Windows.Forms.ListViewItem CreateListItem(Brarito.KioskEngine.ComponentModel.ConfigurationData data)
        {
            return new System.Windows.Forms.ListViewItem(new string[] 
                {
                    data.CategoryName, 
                    data.SettingName, 
                    data.SettingDataType,
                    (data.Value.GetType() == typeof(string)? data.Value : "(Object)"), 
                    data.EffectiveTime.ToString("dd-MMM-yyyy"), 
                    (!data.ExpireTime.HasValue? string.Empty : data.ExpireTime.Value.ToString("dd-MMM-yyyy"))
                });
        }

        #region Events

        private void m_configFileComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshCategories();
            RefreshSettings();
        }

        private void m_categoriesListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            RefreshSettings();
        }

        private void m_categoriesListBox_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // The new check state is applied after this event, so refresh once it is in place
            if(m_categoriesListBox.IsHandleCreated)
                m_categoriesListBox.BeginInvoke(new Action(RefreshSettings));
        }

        private void m_checkboxActiveOnly_CheckedChanged(object sender, EventArgs e)
        {
            RefreshSettings();
        }

        #endregion

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.m_checkboxActiveOnly = new System.Windows.Forms.CheckBox();
            this.m_configFileComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_headerLabel = new System.Windows.Forms.Label();
            this.m_categoriesListBox = new System.Windows.Forms.CheckedListBox();
            this.m_configValuesListView = new System.Windows.Forms.ListView();
            this.m_categoryColumn = new System.Windows.Forms.ColumnHeader();
            this.m_settingNameColumn = new System.Windows.Forms.ColumnHeader();
            this.m_settingValueColumn = new System.Windows.Forms.ColumnHeader();
            this.m_effDateColumn = new System.Windows.Forms.ColumnHeader();
            this.m_expDateColumn = new System.Windows.Forms.ColumnHeader();
            this.m_valuesLabel = new System.Windows.Forms.Label();
            this.m_dataTypeColumn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // m_checkboxActiveOnly
            // 
            this.m_checkboxActiveOnly.AutoSize = true;
            this.m_checkboxActiveOnly.Checked = true;
            this.m_checkboxActiveOnly.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_checkboxActiveOnly.Location = new System.Drawing.Point(414, 60);
            this.m_checkboxActiveOnly.Name = "m_checkboxActiveOnly";
            this.m_checkboxActiveOnly.Size = new System.Drawing.Size(110, 17);
            this.m_checkboxActiveOnly.TabIndex = 0;
            this.m_checkboxActiveOnly.Text = "Show Active Only";
            this.m_checkboxActiveOnly.UseVisualStyleBackColor = true;
            this.m_checkboxActiveOnly.CheckedChanged += new System.EventHandler(this.m_checkboxActiveOnly_CheckedChanged);
            // 
            // m_configFileComboBox
            // 
            this.m_configFileComboBox.FormattingEnabled = true;
            this.m_configFileComboBox.Location = new System.Drawing.Point(75, 57);
            this.m_configFileComboBox.Name = "m_configFileComboBox";
            this.m_configFileComboBox.Size = new System.Drawing.Size(297, 21);
            this.m_configFileComboBox.TabIndex = 1;
            this.m_configFileComboBox.SelectedIndexChanged += new System.EventHandler(this.m_configFileComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 60);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Config File";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 96);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Categories";
            // 
            // m_headerLabel
            // 
            this.m_headerLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_headerLabel.BackColor = System.Drawing.Color.IndianRed;
            this.m_headerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_headerLabel.ForeColor = System.Drawing.Color.White;
            this.m_headerLabel.Location = new System.Drawing.Point(0, 0);
            this.m_headerLabel.Name = "m_headerLabel";
            this.m_headerLabel.Size = new System.Drawing.Size(542, 38);
            this.m_headerLabel.TabIndex = 5;
            this.m_headerLabel.Text = "  Update Service: Configuration";
            this.m_headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_categoriesListBox
            // 
            this.m_categoriesListBox.FormattingEnabled = true;
            this.m_categoriesListBox.Location = new System.Drawing.Point(77, 96);
            this.m_categoriesListBox.Name = "m_categoriesListBox";
            this.m_categoriesListBox.Size = new System.Drawing.Size(295, 109);
            this.m_categoriesListBox.TabIndex = 6;
            this.m_categoriesListBox.SelectedValueChanged += new System.EventHandler(this.m_categoriesListBox_SelectedValueChanged);
            this.m_categoriesListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_categoriesListBox_ItemCheck);
            // 
            // m_configValuesListView
            // 
            this.m_configValuesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_categoryColumn,
            this.m_settingNameColumn,
            this.m_dataTypeColumn,
            this.m_settingValueColumn,
            this.m_effDateColumn,
            this.m_expDateColumn});
            this.m_configValuesListView.FullRowSelect = true;
            this.m_configValuesListView.GridLines = true;
            this.m_configValuesListView.HideSelection = false;
            this.m_configValuesListView.Location = new System.Drawing.Point(16, 237);
            this.m_configValuesListView.Name = "m_configValuesListView";
            this.m_configValuesListView.Size = new System.Drawing.Size(508, 244);
            this.m_configValuesListView.TabIndex = 7;
            this.m_configValuesListView.UseCompatibleStateImageBehavior = false;
            this.m_configValuesListView.View = System.Windows.Forms.View.Details;
            // 
            // m_categoryColumn
            // 
            this.m_categoryColumn.Text = "Category";
            this.m_categoryColumn.Width = 74;
            // 
            // m_settingNameColumn
            // 
            this.m_settingNameColumn.Text = "Setting Name";
            this.m_settingNameColumn.Width = 96;
            // 
            // m_settingValueColumn
            // 
            this.m_settingValueColumn.Text = "Setting Value";
            this.m_settingValueColumn.Width = 108;
            // 
            // m_effDateColumn
            // 
            this.m_effDateColumn.Text = "Eff Date";
            this.m_effDateColumn.Width = 73;
            // 
            // m_expDateColumn
            // 
            this.m_expDateColumn.Text = "Exp Date";
            this.m_expDateColumn.Width = 71;
            // 
            // m_valuesLabel
            // 
            this.m_valuesLabel.AutoSize = true;
            this.m_valuesLabel.Location = new System.Drawing.Point(16, 221);
            this.m_valuesLabel.Name = "m_valuesLabel";
            this.m_valuesLabel.Size = new System.Drawing.Size(104, 13);
            this.m_valuesLabel.TabIndex = 8;
            this.m_valuesLabel.Text = "Configuration Values";
            // 
            // m_dataTypeColumn
            // 
            this.m_dataTypeColumn.Text = "Type";
            this.m_dataTypeColumn.Width = 64;
            // 
            // ConfigPreferencePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_valuesLabel);
            this.Controls.Add(this.m_configValuesListView);
            this.Controls.Add(this.m_categoriesListBox);
            this.Controls.Add(this.m_headerLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_configFileComboBox);
            this.Controls.Add(this.m_checkboxActiveOnly);
            this.Name = "ConfigPreferencePage";
            this.Size = new System.Drawing.Size(542, 506);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Data Members

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox m_checkboxActiveOnly;
        private System.Windows.Forms.ComboBox m_configFileComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label m_headerLabel;
        private System.Windows.Forms.CheckedListBox m_categoriesListBox;
        private System.Windows.Forms.ListView m_configValuesListView;
        private System.Windows.Forms.Label m_valuesLabel;
        private System.Windows.Forms.ColumnHeader m_categoryColumn;
        private System.Windows.Forms.ColumnHeader m_settingNameColumn;
        private System.Windows.Forms.ColumnHeader m_settingValueColumn;
        private System.Windows.Forms.ColumnHeader m_effDateColumn;
        private System.Windows.Forms.ColumnHeader m_expDateColumn;
        private System.Windows.Forms.ColumnHeader m_dataTypeColumn;

        #endregion
    }
}
