/*
 * Design-time designer for the CDataSourceConnection component, offering an edit verb and a delete
 * verb. When the component is first created it runs the connection wizard in adding mode and
 * destroys the component if that returns false. Deleting a connection also deletes the binding
 * sources that the IDataSourceProviderService reports as using it. The user confirms once for the
 * connection and then once for each binding source that has connected user controls. Every binding
 * source is checked before any component is destroyed.
 */
using System;
using System.ComponentModel.Design;
using System.Security.Permissions;

namespace SimpleCoversheet.ControlsDesigners
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class CDatasourceConnectionDesigner : System.ComponentModel.Design.ComponentDesigner
    {
        private DesignerVerbCollection m_Verbs;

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
        /// The default constructor.
        /// </summary>
        public CDatasourceConnectionDesigner()
        {
            m_Verbs = new DesignerVerbCollection();
            m_Verbs.Add(new System.ComponentModel.Design.DesignerVerb(Controls.Localization.ControlsLocalizer.CDatasourceConnectionDesigner_CDatasourceConnectionDesignWizard, new EventHandler(DesignDatasourceConnection)));
            // The delete verb's caption comes from a CBindingSourceDesigner entry in the
            // localizer.
            m_Verbs.Add(new System.ComponentModel.Design.DesignerVerb(Controls.Localization.ControlsLocalizer.CBindingSourceDesigner_DeleteDatasourceConnection, new EventHandler(RemoveDatasourceConnection)));
        }

        public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
        {
            // A false result from the wizard, whether cancelled, failed or without a service,
            // removes the freshly added connection when a host is available.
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
        /// Removes the data source connection and the binding sources using it
        /// </summary>
        public void RemoveDatasourceConnection(object sender, EventArgs e)
        {
            Controls.CDataSourceConnection ds = this.Component as Controls.CDataSourceConnection;
            // The host is fetched before the null check; if no host is found, the connection is
            // not destroyed at the end.
            IDesignerHost host = this.GetService(typeof(IDesignerHost)) as
                IDesignerHost;
            if (ds == null)
            {
                return;
            }

            // canDelete stays true when the service is missing or reports no binding sources, in
            // which case the connection is destroyed without any question.
            bool canDelete = true;
            int i = 0;

            SimpleCoverSheet.Designer.Services.IDataSourceProviderService service = GetService(typeof(SimpleCoverSheet.Designer.Services.IDataSourceProviderService)) as SimpleCoverSheet.Designer.Services.IDataSourceProviderService;
            if (service != null)
            {
                SimpleCoversheet.Controls.CBindingSource[] dataSources = service.GetDataSourcesList(ds);
                // The user is asked only when some binding source depends on the connection;
                // answering No cancels the whole removal.
                if (dataSources.Length > 0)
                {
                    if (System.Windows.Forms.MessageBox.Show(string.Format(SimpleCoversheet.Controls.Localization.ControlsLocalizer.SomeBindingSourceElementsUseDataConnection,
                        ds.Name, Environment.NewLine), SimpleCoversheet.Controls.Localization.ControlsLocalizer.ApplicationCaption,
                        System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // First pass only checks. Each binding source with connected user controls
                        // asks its own question, and the first refusal ends the loop before
                        // anything is destroyed. A null host makes the check throw
                        // ArgumentNullException.
                        for (i = 0; i < dataSources.Length; i++)
                        {
                            canDelete = CheckCanDeleteDataSource(host, dataSources[i]);
                            if (!canDelete)
                            {
                                break;
                            }
                        }

                        if (canDelete)
                        {
                            // The second pass runs only after every binding source has been
                            // accepted, so a refusal midway leaves all components intact; binding
                            // sources are destroyed before their connection.
                            for (i = 0; i < dataSources.Length; i++)
                            {
                                host.DestroyComponent(dataSources[i]);
                            }
                        }
                    }
                    else
                    {
                        canDelete = false;
                    }
                }
            }
            // The connection itself goes last, and only when nothing was refused.
            if (canDelete && host != null)
            {
                host.DestroyComponent(base.Component);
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
                    System.Windows.Forms.Control control = ParentComponent as System.Windows.Forms.Control;
                    // Same flow as the binding source designer, except that the service call
                    // configures the connection instead of a data source.
                    ret = service.InvokeConfigureDataConnection(control.FindForm(), System.Windows.Forms.FormStartPosition.CenterParent, Component as SimpleCoversheet.Controls.CDataSourceConnection, mode);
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
        /// Check ability of deleting DataSource (if nessesary asks user dialog question)
        /// </summary>
        private bool CheckCanDeleteDataSource(System.ComponentModel.Design.IDesignerHost designerHost, SimpleCoversheet.Controls.CBindingSource bindingSource)
        {
            // Null arguments throw, and the user is asked only when some CCustomizedUserControl in
            // the container uses this binding source as its DataSource.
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
            bool canDelete = true;

            bool fAnyComponentsConnected = false;
            // Compares by reference, and the first match ends the search.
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
