/*
 * Lets the property grid edit a List<Message> in a modal frmMessageEditor dialog. GetEditStyle
 * tells the grid to open a dialog, and EditValue hands the list to it and returns the same list
 * object on every path, so only changes made to that object survive.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Windows;

namespace Buildistic
{
    class MessageListEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            frmMessageEditor dlg = null;
            IWindowsFormsEditorService wfes = null;
            try
            {
                // Get editor service.
                wfes = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                // Without the service no dialog can be shown; the throw lands in the catch below,
                // which reports it and returns value unchanged.
                if (wfes == null)
                    throw new Exception("MessageList: Editor Service not available");

                // Show the group edit dialog
                dlg = new frmMessageEditor();
                // A null value returns before the dialog opens; the finally block still disposes
                // the dialog created above.
                if (value == null)
                    return value;

                // Set the initial value within the dialog.
                dlg.messages = (List<Message>)value;

                // If our form is cancelled return default values
                DialogResult rez = wfes.ShowDialog(dlg);
                // OK and Yes count as accepted, yet a cancel also returns value, since the same
                // list reference comes back either way.
                if (rez == DialogResult.Yes || rez == DialogResult.OK)
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error");
            }
            finally
            {
                // Dispose runs on every path, including the early returns and after an exception.
                if (dlg != null)
                    dlg.Dispose();
                dlg = null;
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Inform PropertyGrid that the editor opens a modal dialog.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
