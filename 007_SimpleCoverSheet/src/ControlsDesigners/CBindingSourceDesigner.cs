/*
 * Design-time designer for the CBindingSource component. It offers two verbs, one reopening the
 * data source wizard in edit mode and one deleting the component. When the component is first
 * created it runs the same wizard in adding mode and destroys the component again if the wizard
 * does not return true. The wizard comes from an IDataSourceProviderService obtained through
 * GetService, with the parent control's form as owner. Before deleting, it looks for a
 * CCustomizedUserControl in the container whose DataSource is this binding source, and if one is
 * found it asks the user to confirm.
 */
using System;
using System.ComponentModel.Design;
using System.Security.Permissions;

namespace SimpleCoversheet.ControlsDesigners
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class CBindingSourceDesigner : System.ComponentModel.Design.ComponentDesigner
    {
        /// <summary>
        /// Built once in the constructor and returned unchanged by Verbs.
        /// </summary>
        private System.ComponentModel.Design.DesignerVerbCollection m_Verbs;

        /// <summary>
        /// Gets the set of designer verbs.
        /// </summary>
        public override System.ComponentModel.Design.DesignerVerbCollection Verbs
        {
            get
            {
                return m_Verbs;
            }
        }
        /// <summary>
        /// When the binding source has a connection set, that connection is reported as its
        /// associated component, so the designer handles both together, for example when copying;
        /// otherwise the base result is used.
        /// </summary>
        public override System.Collections.ICollection AssociatedComponents
        {
            get
            {
                // The result of the as cast is dereferenced directly, so the designed component is
                // expected to be a CBindingSource.
                SimpleCoversheet.Controls.CBindingSource bindingSource = this.Component as SimpleCoversheet.Controls.CBindingSource;
                if (bindingSource.Connection != null)
                {
                    return new SimpleCoversheet.Controls.CDataSourceConnection[] { bindingSource.Connection };
                }
                return base.AssociatedComponents;
            }
        }
        /// <summary>
        /// The default constructor
        /// </summary>
        public CBindingSourceDesigner()
        {
            m_Verbs = new DesignerVerbCollection();
            // Verb order sets menu order: the wizard first, then delete.
            m_Verbs.Add(new System.ComponentModel.Design.DesignerVerb(Controls.Localization.ControlsLocalizer.CBindingSourceDesigner_CBindingSourceDesignerWizard, new EventHandler(DesignDatasourceConnection)));
            m_Verbs.Add(new System.ComponentModel.Design.DesignerVerb(Controls.Localization.ControlsLocalizer.CBindingSourceDesigner_DeleteBindingSource, new EventHandler(RemoveBindingSource)));
        }

        public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
        {
            // A false result, whether from cancelling, a missing service or an error, destroys the
            // new component whenever a designer host is available.
            if (!ShowDatasourceConnectionWizard(SimpleCoverSheet.ESCSWizardMode.scsAddingNew))
            {
                IDesignerHost host = this.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if (host != null)
                {
                    host.DestroyComponent(base.Component);
                }
            }
        }

        /// <summary>
        /// Removes the binding source from the designer host
        /// </summary>
        public void RemoveBindingSource(object sender, EventArgs e)
        {
            // Without a component or a designer host nothing happens; the component is destroyed
            // only after CheckCanDeleteDataSource agrees.
            if (base.Component != null)
            {
                IDesignerHost host = this.GetService(typeof(IDesignerHost)) as
                    IDesignerHost;
                if (host != null)
                {
                    if (this.CheckCanDeleteDataSource(host, this.Component as SimpleCoversheet.Controls.CBindingSource))
                    {
                        host.DestroyComponent(base.Component);
                    }
                }
            }
        }

        /// <summary>
        /// Design Datasourse connection event handler
        /// </summary>
        private void DesignDatasourceConnection(object sender, EventArgs e)
        {
            ShowDatasourceConnectionWizard(SimpleCoverSheet.ESCSWizardMode.scsEditExisting);
        }

        private bool ShowDatasourceConnectionWizard(SimpleCoverSheet.ESCSWizardMode mode)
        {
            bool ret = false;
            try
            {
                SimpleCoverSheet.Designer.Services.IDataSourceProviderService service = GetService(typeof(SimpleCoverSheet.Designer.Services.IDataSourceProviderService)) as SimpleCoverSheet.Designer.Services.IDataSourceProviderService;
                if (service != null)
                {
                    // The owner form is found through the parent component as a Control. Any
                    // exception here, including one from a missing parent, is reported through
                    // ExceptionProcessor and the result stays false.
                    System.Windows.Forms.Control control = ParentComponent as System.Windows.Forms.Control;
                    ret = service.InvokeConfigureDataSource(control.FindForm(), System.Windows.Forms.FormStartPosition.CenterParent, Component as SimpleCoversheet.Controls.CBindingSource, mode);
                }
            }
            catch (Exception ex)
            {
                SimpleCoversheet.Controls.Utils.ExceptionProcessor.Process(
                    new ApplicationException(SimpleCoversheet.Controls.Localization.ControlsLocalizer.Error_UnexpectedErrorOccured, ex));
            }
            return ret;
        }

        /// <summary>
        /// Check ability of deleting BindingSource 
        /// </summary>
        private bool CheckCanDeleteDataSource(System.ComponentModel.Design.IDesignerHost designerHost, SimpleCoversheet.Controls.CBindingSource bindingSource)
        {
            if (bindingSource == null)
            {
                throw new ArgumentNullException(string.Format(SimpleCoversheet.Controls.Localization.ControlsLocalizer.Error_InputParameterCouldNotBeNull,
                    "bindingSource"));
            }
            if (designerHost == null)
            {
                throw new ArgumentNullException(string.Format(SimpleCoversheet.Controls.Localization.ControlsLocalizer.Error_InputParameterCouldNotBeNull,
                    "designerHost"));
            }
            // Deletion is allowed by default and refused only when a connected control exists and
            // the user does not answer Yes.
            bool canDelete = true;

            bool fAnyComponentsConnected = false;
            // Compares DataSource to this exact instance by reference and stops at the first
            // match.
            foreach (System.ComponentModel.Component component in designerHost.Container.Components)
            {
                SimpleCoversheet.Controls.CCustomizedUserControl ucCustomized = component as SimpleCoversheet.Controls.CCustomizedUserControl;

                if (ucCustomized != null && ucCustomized.DataSource == (object)bindingSource)
                {
                    fAnyComponentsConnected = true;
                    break;
                }
            }

            //If any items in the user control are connected to BindingSource, do show message
            if (fAnyComponentsConnected &&
                System.Windows.Forms.MessageBox.Show(string.Format(SimpleCoversheet.Controls.Localization.ControlsLocalizer.SomeCoversheetElementsAreConnectedToThis,
                bindingSource.Name, Environment.NewLine), SimpleCoversheet.Controls.Localization.ControlsLocalizer.ApplicationCaption,
                System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
            {
                canDelete = false;
            }

            return canDelete;
        }
    }
}
