/*
 * A design-time property editor that lets an Alignment value be picked from a drop-down
 * CAlignmentEditorControl in a property grid.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using Neodynamic.WinControls.BarcodeProfessional;

namespace BarcodeConfigurator
{
    public class CAlignmentTypeEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider serviceProvider, object value)
        {
            // Return the value if the context is null.
            if (context == null)
                return value;

            IWindowsFormsEditorService svc = (IWindowsFormsEditorService)serviceProvider.GetService(typeof(IWindowsFormsEditorService));

            // Return the value if the editing service is unavailable.
            if (svc == null)
                return value;

            CAlignmentEditorControl ctrlAlignmentEditor = new CAlignmentEditorControl(svc);

            //set the Alignment property of the alignment editor control
            ctrlAlignmentEditor.Alignment = (Alignment)value;


            if (serviceProvider != null)
            {
                // DropDownControl blocks until the drop-down closes; the control's Alignment,
                // changed or not, then becomes the result.
                svc.DropDownControl(ctrlAlignmentEditor);

                return ctrlAlignmentEditor.Alignment;
            }
            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The drop-down style is offered only when a context exists, which matches EditValue
            // refusing to edit without one.
            if (context != null)
                return UITypeEditorEditStyle.DropDown;

            return base.GetEditStyle(context);

        }
    }
}
