// The example host: does the host program's part for a GSI2 platform and no more. It creates the
// platform, shows it in a PropertyGrid and offers the host's commands.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.InterfaceDefinitions.PlatformManagement.Util;
using torneTec.PlatformManagement.Automation;
using torneTec.PlatformObjects;

namespace GSI2ExampleHost
{
    public static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment for its COM-based parts, so the UI thread is
        /// marked STA.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Visual styles must be turned on before the first control is created, so this comes
            // before the form is built.
            Application.EnableVisualStyles();
            Application.Run(new HostForm());
        }
    }

    public class HostForm : Form
    {
        /// <summary>
        /// This is the single platform instance for the form's lifetime: the grid, every command
        /// and the status line all work on it.
        /// </summary>
        private readonly GSI2Platform platform = new GSI2Platform();
        private readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
        private readonly ToolStripStatusLabel status = new ToolStripStatusLabel();

        public HostForm()
        {
            Text = "GSI2 example host";
            Size = new Size(700, 760);
            ToolStrip commands = new ToolStrip();
            AddCommand(commands, "Configure", ShowConfigureWizard);
            AddCommand(commands, "Memory segments", ShowMemorySegments);
            // Connect, Disconnect and the measurement commands are called through the
            // IPmGSI2Platform automation interface rather than on the class.
            AddCommand(commands, "Connect", () => ((IPmGSI2Platform)platform).Connect());
            AddCommand(commands, "Disconnect", () => ((IPmGSI2Platform)platform).Disconnect());
            AddCommand(commands, "Start measurement", () => ((IPmGSI2Platform)platform).StartMeasurement());
            AddCommand(commands, "Stop measurement", () => ((IPmGSI2Platform)platform).StopMeasurement());
            StatusStrip statusStrip = new StatusStrip();
            statusStrip.Items.Add(status);
            // Docking is laid out from the last-added control to the first. The status strip docks
            // to the bottom and the tool strip to the top before the grid fills what is left, so
            // the grid must be added first.
            Controls.Add(grid);
            Controls.Add(commands);
            Controls.Add(statusStrip);
            grid.SelectedObject = platform;
            ShowState();
        }

        private void AddCommand(ToolStrip commands, string text, Action command)
        {
            commands.Items.Add(new ToolStripButton(text, null, (sender, e) =>
            {
                try
                {
                    // The command runs on the UI thread, so a slow platform call blocks the window
                    // until it returns.
                    command();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // The grid is refreshed and the status updated whether the command succeeded or
                // threw, because a failed command may still have changed part of the platform's
                // state.
                grid.Refresh();
                ShowState();
            }));
        }

        private void ShowState()
        {
            // Both states are turned into text by their enum names and joined into one line, for
            // example the connection state followed by ", measurement" and the measurement state.
            status.Text = platform.ConnectionState + ", measurement " + platform.MeasurementState;
        }

        private void ShowConfigureWizard()
        {
            ShowPages("Configure", platform.ProvideWizardPages(WizardPurpose.Configure, 0));
        }

        private void ShowMemorySegments()
        {
            // The memory segment pages are requested with the Calibrate purpose and a fixed
            // number, not a purpose of their own.
            ShowPages("Memory segments", platform.ProvideWizardPages(WizardPurpose.Calibrate, 41051));
        }

        /// <summary>Shows the pages one above the other in a dialog whose OK validates them.</summary>
        private void ShowPages(string title, object[] pages)
        {
            // Disposing the dialog also disposes the page controls added to it, so every call
            // needs freshly provided pages, which both callers fetch each time.
            using (Form dialog = new Form { Text = title, Size = new Size(600, 420), StartPosition = FormStartPosition.CenterParent })
            {
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                TableLayoutPanel pagePanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1 };
                // Null pages count as none, and entries that are not controls are skipped without
                // notice.
                foreach (Control page in (pages ?? new object[0]).OfType<Control>())
                {
                    page.Dock = DockStyle.Fill;
                    pagePanel.Controls.Add(page);
                }
                dialog.Controls.Add(pagePanel);
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                // Closing the dialog with its close box returns Cancel, so nothing is validated or
                // applied.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // ValidationConstraints.None validates every child, hidden or disabled ones
                    // included. This raises each page's Validated event, which is where a page
                    // such as GSI2InterfaceSelectionWizardPage applies its selection to the
                    // platform.
                    dialog.ValidateChildren(ValidationConstraints.None);
                }
            }
        }
    }
}
