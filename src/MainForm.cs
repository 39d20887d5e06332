/*
 * Builds the main window from a menu, a picture box, a three-column grid and a status label, and
 * runs a WinForms timer that polls the controller. On each tick the timer handler first drops the
 * connection if SetIPForm set GlVars.flagPress_buttonReSet. Then, while GlVars.flagAllowedModBus
 * is true, it reads registers through DataExchangeModBusTCP, which fills GlVars.bitField, and
 * decodes them with ParseData into GlVars fields. Last it copies those fields into the grid,
 * picture and status line. This form, SetIPForm and the decoders share no references and pass all
 * state through static GlVars fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GasDispenserStationTelemetric
{
    /// <summary>
    /// Main window: the dispenser picture, a table of what ParseData decodes for nozzles A and B,
    /// and the status line. Its timer polls the controller while GlVars.flagAllowedModBus is set.
    /// </summary>
    class MainForm : Form
    {
        /// <summary>
        /// Serves as the renderer's colour table and also whitens the menu item texts.
        /// </summary>
        private readonly ColorsStrMenu colorsStrMenu = new ColorsStrMenu();
        /// <summary>
        /// One instance lives as long as the form, so the Disconnect call in the tick acts on the
        /// same object whose ReadRegisters the tick calls.
        /// </summary>
        private readonly DataExchangeModBusTCP dataExchangeModBusTCP = new DataExchangeModBusTCP();
        private readonly ParseData parseData = new ParseData();
        private readonly PictureBox pictureBox = new PictureBox();
        private readonly DataGridView dataGridView = new DataGridView();
        private readonly Label labelStatus = new Label();
        private readonly Timer timerModBus = new Timer();
        /// <summary>
        /// Stays null until the first showPicture call, and a null bool? never equals a bool, so
        /// that first call always builds an image.
        /// </summary>
        private bool? pictureTwoNozzle;

        public MainForm()
        {
            // Runs before any control is built and before the timer starts, so whatever it
            // computes in GlVars is set before the first tick.
            GlVars.calculateAddress();

            Text = "Телеметрия ГЗК";
            ClientSize = new Size(1000, 700);

            dataGridView.Dock = DockStyle.Fill;
            dataGridView.ReadOnly = true;
            dataGridView.AllowUserToAddRows = false;
            dataGridView.RowHeadersVisible = false;
            dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // Rows are not created here; showRow adds them on demand the first time showData fills
            // the grid.
            dataGridView.Columns.Add("parameter", "Параметр");
            dataGridView.Columns.Add("nozzleA", "A");
            dataGridView.Columns.Add("nozzleB", "B");

            pictureBox.Dock = DockStyle.Left;
            pictureBox.Width = 400;
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            // Builds the initial picture from GlVars.flagTwoNozzle as it stands before any
            // register has been read.
            showPicture();

            labelStatus.Dock = DockStyle.Bottom;

            MenuStrip menuStrip = new MenuStrip();
            menuStrip.Renderer = new ToolStripProfessionalRenderer(colorsStrMenu);
            menuStrip.BackColor = colorsStrMenu.ImageMarginGradientMiddle;
            ToolStripMenuItem menuConnection = new ToolStripMenuItem("Подключение к ГЗК", null, menuConnection_Click);
            menuStrip.Items.Add(menuConnection);
            // Only top-level items are walked here; the tests show SetWhiteColor also reaches
            // nested submenus.
            foreach (ToolStripMenuItem item in menuStrip.Items)
            {
                colorsStrMenu.SetWhiteColor(item);
            }
            MainMenuStrip = menuStrip;

            // WinForms docks from the last control in the collection to the first. The menu
            // therefore takes the top edge, the label the bottom and the picture the left 400
            // pixels, and the grid, added first, fills the rest.
            Controls.Add(dataGridView);
            Controls.Add(pictureBox);
            Controls.Add(labelStatus);
            Controls.Add(menuStrip);

            showStatus();
            // The timer runs for the form's whole life and the tick tests the flag, so connecting
            // or disconnecting in the dialog only flips GlVars flags. Its interval is in
            // milliseconds.
            timerModBus.Interval = GlVars.PeriodModBusTCP;
            timerModBus.Tick += timerModBus_Tick;
            timerModBus.Start();
        }

        private void menuConnection_Click(object sender, EventArgs e)
        {
            using (SetIPForm setIPForm = new SetIPForm())
            {
                setIPForm.ShowDialog(this);
            }
            // The dialog writes GlVars.Status, so the label is refreshed as soon as it closes
            // rather than waiting for the next tick.
            showStatus();
        }

        /// <summary>
        /// Public so tests can run one polling pass directly without a message loop.
        /// </summary>
        public void timerModBus_Tick(object sender, EventArgs e)
        {
            if (GlVars.flagPress_buttonReSet)
            {
                dataExchangeModBusTCP.Disconnect();
                // Clearing the flag here makes each disconnect request from the dialog take effect
                // only once.
                GlVars.flagPress_buttonReSet = false;
            }
            if (GlVars.flagAllowedModBus)
            {
                try
                {
                    // Read and decode come before any display call. A failure in either jumps to
                    // the catch, and the grid and picture keep the values from the last good pass.
                    dataExchangeModBusTCP.ReadRegisters();
                    parseData.parseDataIN();
                    GlVars.Status = "ГЗК подключена.";
                    GlVars.StatusColor = "Green";
                    showData();
                    showPicture();
                }
                catch (Exception ex)
                {
                    GlVars.Status = "Нет связи с ГЗК: " + ex.Message;
                    GlVars.StatusColor = "Red";
                }
            }
            // Runs on every tick, even while polling is off, so a status set by the dialog
            // appears.
            showStatus();
        }

        private void showStatus()
        {
            labelStatus.Text = GlVars.Status;
            // GlVars.StatusColor holds a known colour name such as "Green" or "Red", resolved by
            // name here.
            labelStatus.ForeColor = Color.FromName(GlVars.StatusColor);
        }

        /// <summary>
        /// Rebuilds the picture only when the number of nozzles changes, and disposes the old one.
        /// </summary>
        private void showPicture()
        {
            if (pictureTwoNozzle == GlVars.flagTwoNozzle)
            {
                return;
            }
            // The general picture is always first; with two nozzles the second is appended and
            // CombineBitmap joins them left to right.
            List<string> files = new List<string> { GlVars.fullPathGeneral2pPNG };
            if (GlVars.flagTwoNozzle)
            {
                files.Add(GlVars.fullPathSecond2pPNG);
            }
            // The new image is assigned before the old one is disposed, so the PictureBox never
            // holds a disposed image.
            Image oldImage = pictureBox.Image;
            pictureBox.Image = CombineBitmaps.CombineBitmap(files);
            if (oldImage != null)
            {
                oldImage.Dispose();
            }
            pictureTwoNozzle = GlVars.flagTwoNozzle;
        }

        private void showData()
        {
            // Row indices follow call order from 0. Row 0 is always the gas density, which the
            // tests read at column 1 for nozzle A.
            int row = 0;
            showRow(row++, "Плотность газа", GlVars.Density, "");
            showRow(row++, "Освещение (регистр)", GlVars.LIGHT, "");
            showRow(row++, "Температура", GlVars.Temperature, "");
            showRow(row++, "Цена", GlVars.Price, "");
            showRow(row++, "Версия", GlVars.VersionHardware, "");
            showRow(row++, "Давление", GlVars.Pressure_A, GlVars.Pressure_B);
            showRow(row++, "Плотность массомера", GlVars.massDensity_A, GlVars.massDensity_B);
            showRow(row++, "Температура массомера", GlVars.massTemperature_A, GlVars.massTemperature_B);
            showRow(row++, "Расход, кг", GlVars.massFlowKG_A, GlVars.massFlowKG_B);
            showRow(row++, "Расход, объём", GlVars.massFlowVolume_A, GlVars.massFlowVolume_B);
            showRow(row++, "Счётчик, кг", GlVars.SUMkg_A, GlVars.SUMkg_B);
            showRow(row++, "Счётчик, нм3", GlVars.SUMnm3_A, GlVars.SUMnm3_B);
            showRow(row++, "Объём дозы", GlVars.Volume_A, GlVars.Volume_B);
            showRow(row++, "Сумма", GlVars.Amount_A, GlVars.Amount_B);
            showRow(row++, "Ошибка", GlVars.ErrorA, GlVars.ErrorB);
            showRow(row++, "Статус", GlVars.StatusA, GlVars.StatusB);
            // Boolean flags are shown as the words for yes and no.
            showRow(row++, "Красная лампа", yesNo(GlVars.columnRed_A), yesNo(GlVars.columnRed_B));
            showRow(row++, "Зелёная лампа", yesNo(GlVars.columnGreen_A), yesNo(GlVars.columnGreen_B));
            showRow(row++, "Зуммер", yesNo(GlVars.buzzer_A), yesNo(GlVars.buzzer_B));
            showRow(row++, "Клапан высокого давления", yesNo(GlVars.highPressureValve_A), yesNo(GlVars.highPressureValve_B));
            showRow(row++, "Клапан среднего давления", yesNo(GlVars.mediumPressureValve_A), yesNo(GlVars.mediumPressureValve_B));
            showRow(row++, "Клапан низкого давления", yesNo(GlVars.lowPressureValve_A), yesNo(GlVars.lowPressureValve_B));
            showRow(row++, "Кнопка СТАРТ", yesNo(GlVars.START_A), yesNo(GlVars.START_B));
            showRow(row++, "Кнопка СТОП", yesNo(GlVars.STOP_A), yesNo(GlVars.STOP_B));
            // Values that belong to the whole dispenser leave the B column as an empty string.
            showRow(row++, "Питание массомера", yesNo(GlVars.power_Massmetr), "");
            showRow(row++, "Подогрев", yesNo(GlVars.HEATER), "");
            showRow(row++, "Освещение (выход)", yesNo(GlVars.LIGHToutput), "");
            showRow(row++, "Ключ калибровки", yesNo(GlVars.keyOperationCalibration), "");
            showRow(row++, "Двери", yesNo(GlVars.DOORS), "");
        }

        private void showRow(int row, string parameter, object valueA, object valueB)
        {
            // On the first pass the grid is empty, so each call adds exactly one row. Later passes
            // find the row present and overwrite it in place. For example, a call for row 3 on a
            // grid with 3 rows adds the fourth row.
            if (dataGridView.Rows.Count <= row)
            {
                dataGridView.Rows.Add();
            }
            // Values go into the cells in column order: parameter, A, B.
            dataGridView.Rows[row].SetValues(parameter, valueA, valueB);
        }

        private static string yesNo(bool value)
        {
            return value ? "да" : "нет";
        }
    }
}
