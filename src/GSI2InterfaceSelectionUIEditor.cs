/*
 * Lets the property grid edit the ECU address and port of a GSI2 platform through a modal dialog
 * that hosts the interface selection control. EditValue finds the platform through the
 * GSI2EthernetSettings object being edited. It fills the control with the available hardware and
 * the current selection, then shows the dialog through the grid's editor service when there is
 * one. On OK with a checked port, the selection is written to the platform and the property is
 * read back. Otherwise the old value is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.PlatformObjects.GSI2.Interfaces;
using torneTec.PlatformObjects.Properties;

namespace torneTec.PlatformObjects.GSI2
{
    /// <summary>
    /// The editor of the ECU address and port: opens the GSI2 interface selection as a dialog and
    /// applies the checked port on OK.
    /// </summary>
    public class GSI2InterfaceSelectionUIEditor : UITypeEditor
    {
        /// <summary>
        /// Modal makes the property grid show an ellipsis button, and clicking it calls EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A null context, a multi-selection or any other owner type leaves the value as it is,
            // so the editor only acts on GSI2EthernetSettings properties.
            GSI2EthernetSettings settings = context?.Instance as GSI2EthernetSettings;
            if (settings == null)
            {
                return value;
            }
            GSI2Platform platform = settings.GetPlatform();

            using (Form dialog = new Form())
            {
                GSI2InterfaceSelectionControl selectionControl = new GSI2InterfaceSelectionControl();
                Button okButton = new Button { Text = Resources.IDS_GSI2InterfaceSelection_OKButtonText, DialogResult = DialogResult.OK, Dock = DockStyle.Right };
                Button cancelButton = new Button { Text = Resources.IDS_GSI2InterfaceSelection_CancelButtonText, DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                Panel buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(4) };
                buttonPanel.Controls.Add(okButton);
                buttonPanel.Controls.Add(cancelButton);
                selectionControl.Dock = DockStyle.Fill;
                dialog.Text = Resources.IDS_GSI2InterfaceSelection_Caption;
                dialog.Size = new System.Drawing.Size(560, 320);
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.AcceptButton = okButton;
                dialog.CancelButton = cancelButton;
                dialog.Controls.Add(selectionControl);
                dialog.Controls.Add(buttonPanel);
                // The control starts with the platform's current protocol, address and port, so
                // the port in use can be shown as checked.
                selectionControl.InitData(platform.HardwareInfoProvider, GSI2InterfaceSelectionWizardPage.CreateCurrentSelection(platform));

                IWindowsFormsEditorService editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
                // Without an editor service, for example outside a property grid, the dialog is
                // shown with no owner window.
                DialogResult result = editorService != null ? editorService.ShowDialog(dialog) : dialog.ShowDialog();
                // The selection is read on Cancel too, but it is only applied on OK; if no port is
                // checked, the value stays as it was.
                IGSI2HardwareInterfaceInfo selection = selectionControl.GetSelectedInterface();
                if (result == DialogResult.OK && selection != null)
                {
                    platform.SetGSI2InterfaceSelection(selection);
                    // One selection may change both address and port, so the edited property is
                    // read back from the settings to return what the platform now holds.
                    return context.PropertyDescriptor != null ? context.PropertyDescriptor.GetValue(settings) : value;
                }
            }
            return value;
        }
    }
}
