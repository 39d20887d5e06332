/*
 * Drives MainForm and SetIPForm on the test thread without a message loop. The timer handler is
 * called by hand against a ControllerStandIn, and the dialog buttons are pressed with
 * PerformClick. Both forms keep their state in static GlVars fields, so each test sets the flags
 * it needs and resets the ones other tests read.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GasDispenserStationTelemetric.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void TimerPass_ShowsDecodedValuesAndRebuildsThePicture()
        {
            int[] registers = new int[42];
            registers[0x00] = 7000;
            // Only nozzle A's red lamp is set, so decoding leaves GlVars.flagTwoNozzle false and
            // the picture shrinks to the general image.
            registers[0x02] = GlVars.columnRed_A_detect;
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Set before construction so the constructor combines both pictures, 400 pixels wide
            // in all.
            GlVars.flagTwoNozzle = true;
            using (ControllerStandIn controller = new ControllerStandIn(registers))
            using (MainForm mainForm = new MainForm())
            {
                GlVars.IPAddress = "127.0.0.1";
                GlVars.Port = controller.Port.ToString();
                GlVars.flagAllowedModBus = true;
                mainForm.Show();
                PictureBox pictureBox = mainForm.Controls.OfType<PictureBox>().Single();
                Assert.Equal(400, pictureBox.Image.Width);

                // One polling pass by hand. Clearing the flag afterwards keeps any later real tick
                // from polling.
                mainForm.timerModBus_Tick(null, EventArgs.Empty);
                GlVars.flagAllowedModBus = false;

                DataGridView dataGridView = mainForm.Controls.OfType<DataGridView>().Single();
                // Row 0, column 1 is the density for nozzle A: register value 7000 read as "0.7".
                Assert.Equal("0.7", dataGridView.Rows[0].Cells[1].Value);
                Assert.Equal("ГЗК подключена.", GlVars.Status);
                // With a single nozzle only the general image remains, 200 pixels wide.
                Assert.Equal(200, pictureBox.Image.Width);
            }
        }

        [Fact]
        public void ConnectionDialog_KeepsItsStateInGlVars()
        {
            // Keeps the connect button from starting the auto-close timer.
            GlVars.flagAllowed_PauseClouseSetIPport = false;
            using (SetIPForm setIPForm = new SetIPForm())
            {
                setIPForm.Show();
                TextBox[] textBoxes = setIPForm.Controls.OfType<TextBox>().ToArray();
                textBoxes[0].Text = "127.0.0.1";
                textBoxes[1].Text = "1502";
                // Controls are searched in the order they were added, so the first button is the
                // connect button.
                setIPForm.Controls.OfType<Button>().First().PerformClick();
            }
            Assert.True(GlVars.flagAllowedModBus);
            Assert.Equal("127.0.0.1", GlVars.IPAddress);
            Assert.Equal("1502", GlVars.Port);

            // A fresh dialog reads the button states from GlVars, so connect stays disabled.
            using (SetIPForm setIPForm = new SetIPForm())
            {
                setIPForm.Show();
                Button[] buttons = setIPForm.Controls.OfType<Button>().ToArray();
                Assert.False(buttons[0].Enabled);
                buttons[1].PerformClick();
            }
            Assert.False(GlVars.flagAllowedModBus);
            Assert.True(GlVars.flagPress_buttonReSet);
            Assert.Equal("ГЗК не подключена.", GlVars.Status);
            // Puts back the flags that other tests expect in their default state.
            GlVars.flagPress_buttonReSet = false;
            GlVars.flagAllowed_PauseClouseSetIPport = true;
        }
    }
}
