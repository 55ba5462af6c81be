/*
 * Lets the user edit saved drawing defaults (font, text width factor, scale and which room tag and
 * room table parts are shown) in a dialog. The constructor builds the controls, collects installed
 * font names, replaces captions with localized strings and shrinks the form. SettingForm_Load then
 * binds the choice lists and selects the values stored in Properties.Settings.Default.
 * btnSave_Click writes every control back into the same settings object, saves it and closes;
 * btnCancel_Click closes without writing anything.
 */
using acad_bimtools.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace acad_bimtools.Setting
{
    public partial class SettingForm : Form
    {
        /// <summary>
        /// Installed font family names. The constructor fills this list through LoadFonts, and
        /// SettingForm_Load uses it as the combo box data source, so it must be filled before the
        /// form is shown.
        /// </summary>
        List<string> fonts;

        public SettingForm()
        {
            InitializeComponent();
            LoadFonts();
            float dpiY;

            using (Graphics graphics = this.CreateGraphics())
            {
                float dpiX = graphics.DpiX;
                dpiY = graphics.DpiY;
            }

            gbRoom.Visible = false;
            // The room group is hidden and the form is cut to 220 px per 100 dpi of vertical
            // resolution: at 96 dpi, 220 * 96 / 100 = 211 px. Save and Cancel are anchored to the
            // bottom, so they move up with the shorter form.
            this.Height = (int)(220 * dpiY / 100);
            gbCommon.Text = MelroBex.LocalizationManager.GetString("generic");
            lblFont.Text = MelroBex.LocalizationManager.GetString("Font");
            lblWidthFactor.Text = MelroBex.LocalizationManager.GetString("WidthFactor");
            gbRoom.Text = MelroBex.LocalizationManager.GetString("Room2");
            lblScale.Text = MelroBex.LocalizationManager.GetString("Scale");
            // Newlines in the localized text are replaced with spaces so the group box caption
            // stays on one line.
            gbRoomTag.Text = MelroBex.LocalizationManager.GetString("BtnRoomTag").Replace("\n", " ");
            gbRoomTable.Text = MelroBex.LocalizationManager.GetString("BtnRoomTable").Replace("\n", " ");
            chbRoomName.Text = MelroBex.LocalizationManager.GetString("VisibleRoomName");
            chbRoomArea.Text = MelroBex.LocalizationManager.GetString("VisibleRoomArea");
            chbFloor.Text = MelroBex.LocalizationManager.GetString("VisibleFloorCol");
            chbWall.Text = MelroBex.LocalizationManager.GetString("VisibleWallCol");
            chbCeiling.Text = MelroBex.LocalizationManager.GetString("VisibleCeilingCol");
            chbNote.Text = MelroBex.LocalizationManager.GetString("VisibleNoteCol");
            btnSave.Text = MelroBex.LocalizationManager.GetString("btn.save");
            btnCancel.Text = MelroBex.LocalizationManager.GetString("BtnCancel");
        }

        private void SettingForm_Load(object sender, EventArgs e)
        {
            var settings = Properties.Settings.Default;

            Icon = Resources.settings;
            Text = "SolveRia Tools | " +  MelroBex.LocalizationManager.GetString("BtnSettingsLocal");
            cbbFonts.DataSource = fonts;
            // If the saved font is not installed, FirstOrDefault gives null instead of a list
            // entry.
            cbbFonts.SelectedItem = fonts.Where(x => x == settings.Font).FirstOrDefault();

            var scales = new string[] { "1:50", "1:100" };

            cbbScale.DataSource = scales;
            // The stored scale is matched by substring. Scale 100 gives "100", which is found only
            // in "1:100", and 50 is found only in "1:50".
            cbbScale.SelectedItem = scales.Where(x => x.Contains(settings.Scale.ToString())).FirstOrDefault();

            var widthFactors = new double[] { 1.0, 0.9, 0.8, 0.7, 0.6 };

            cbbWidthFactor.DataSource = widthFactors;
            // Doubles are matched by exact equality, so a stored 0.85 matches nothing, and the
            // default 0 is not in the list.
            cbbWidthFactor.SelectedItem = widthFactors.Where(x => x == settings.WidthFactor).FirstOrDefault();

            chbRoomName.Checked = settings.RName;
            chbRoomArea.Checked = settings.RArea;
            chbFloor.Checked = settings.RFloor;
            chbWall.Checked = settings.RWall;
            chbCeiling.Checked = settings.RCeiling;
            chbNote.Checked = settings.RNote;
        }

        private void LoadFonts()
        {
            fonts = new List<string>();

            FontFamily[] fontFamilies = new InstalledFontCollection().Families;
            int count = fontFamilies.Length;
            for (int j = 0; j < count; ++j)
            {
                fonts.Add(fontFamilies[j].Name);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            var settings = Properties.Settings.Default;

            try
            {
                settings.Font = (string)cbbFonts.SelectedItem;
                settings.WidthFactor = Convert.ToDouble(cbbWidthFactor.SelectedItem, CultureInfo.InvariantCulture.NumberFormat);
                // "1:100" loses its "1:" prefix and becomes 100.0. The remaining text holds only
                // digits, so the culture used by the conversion does not change the result.
                settings.Scale = Convert.ToDouble(((string)cbbScale.SelectedItem).Replace("1:", string.Empty));
                settings.RName = chbRoomName.Checked;
                settings.RArea = chbRoomArea.Checked;
                settings.RFloor = chbFloor.Checked;
                settings.RWall = chbWall.Checked;
                settings.RCeiling = chbCeiling.Checked;
                settings.RNote = chbNote.Checked;
                // The settings are saved only after every conversion above has succeeded. Any
                // exception is shown in an error box, and the form stays open.
                settings.Save();
                System.Windows.Forms.MessageBox.Show(MelroBex.LocalizationManager.GetString("MsgSettingsSaved"), MelroBex.LocalizationManager.GetString("STR_INFO"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, MelroBex.LocalizationManager.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }


}
