/*
 * Modal dialog where the user enters the controller's IP address and port and starts or stops
 * polling. It never talks to the controller itself. Connecting checks the inputs, then writes the
 * address, the port, the polling flag, the button states and the status into GlVars, and may close
 * itself after a pause. Disconnecting clears the polling flag and raises
 * GlVars.flagPress_buttonReSet, which MainForm's timer turns into an actual disconnect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GasDispenserStationTelemetric
{
    /// <summary>
    /// Connection dialog. Its state stands in GlVars, so a reopened dialog shows the same buttons.
    /// </summary>
    class SetIPForm : Form
    {
        private readonly TextBox textBoxIPAddress = new TextBox();
        private readonly TextBox textBoxPort = new TextBox();
        private readonly Button buttonSet = new Button();
        private readonly Button buttonReSet = new Button();
        /// <summary>
        /// Closes the dialog once the pause after a successful connect has passed.
        /// </summary>
        private readonly Timer timerClose = new Timer();

        public SetIPForm()
        {
            Text = "Подключение к ГЗК";
            ClientSize = new Size(300, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;

            Controls.Add(new Label { Text = "IP адрес:", Location = new Point(10, 13), AutoSize = true });
            Controls.Add(new Label { Text = "Порт:", Location = new Point(10, 43), AutoSize = true });
            textBoxIPAddress.SetBounds(90, 10, 200, 20);
            textBoxIPAddress.Text = GlVars.IPAddress;
            textBoxPort.SetBounds(90, 40, 200, 20);
            textBoxPort.Text = GlVars.Port;
            buttonSet.SetBounds(10, 75, 135, 25);
            buttonSet.Text = "Подключить";
            buttonSet.Click += buttonSet_Click;
            buttonReSet.SetBounds(155, 75, 135, 25);
            buttonReSet.Text = "Отключить";
            buttonReSet.Click += buttonReSet_Click;
            Controls.AddRange(new Control[] { textBoxIPAddress, textBoxPort, buttonSet, buttonReSet });
            showButtons();

            timerClose.Tick += (sender, e) => Close();
            // The timer is not owned by any container, so it is disposed here when the form
            // closes.
            FormClosed += (sender, e) => timerClose.Dispose();
        }

        private void buttonSet_Click(object sender, EventArgs e)
        {
            int port;
            // An address of only spaces is rejected; an accepted address is stored trimmed.
            if (textBoxIPAddress.Text.Trim() == "")
            {
                MessageBox.Show("Введите IP адрес ГЗК.", Text);
                return;
            }
            // Any text int.TryParse accepts passes. For example, " 1502 " parses to 1502 and is
            // stored as "1502".
            if (!int.TryParse(textBoxPort.Text, out port))
            {
                MessageBox.Show("Порт должен быть числом.", Text);
                return;
            }
            GlVars.IPAddress = textBoxIPAddress.Text.Trim();
            GlVars.Port = port.ToString();
            // MainForm's next tick starts reading with this address and port.
            GlVars.flagAllowedModBus = true;
            GlVars.buttonSetEnabled = false;
            GlVars.buttonReSetEnabled = true;
            GlVars.Status = "Подключение к ГЗК...";
            GlVars.StatusColor = "Blue";
            showButtons();
            if (GlVars.flagAllowed_PauseClouseSetIPport)
            {
                // The pause is given in seconds. For example, 3 becomes an interval of 3000 ms.
                timerClose.Interval = GlVars.PauseClouseSetIPport * 1000;
                timerClose.Start();
            }
        }

        private void buttonReSet_Click(object sender, EventArgs e)
        {
            // Cancels an auto-close that a preceding connect may have started.
            timerClose.Stop();
            GlVars.flagAllowedModBus = false;
            // MainForm's next tick consumes this flag, calls Disconnect once and clears it.
            GlVars.flagPress_buttonReSet = true;
            GlVars.buttonSetEnabled = true;
            GlVars.buttonReSetEnabled = false;
            GlVars.Status = "ГЗК не подключена.";
            GlVars.StatusColor = "Black";
            showButtons();
        }

        private void showButtons()
        {
            buttonSet.Enabled = GlVars.buttonSetEnabled;
            buttonReSet.Enabled = GlVars.buttonReSetEnabled;
        }
    }
}
