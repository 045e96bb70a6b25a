using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using SimpleCoversheet.Controls;

namespace SimpleCoverSheet.Designer.Services
{
    #region Service interfaces
    /// <summary>
    /// Service interface for retrieving DCSelectors and DSSelectors added to form at run-time via code or via
    /// using Windows Forms Designer
    /// </summary>
    public interface IDataSourceProviderService
    {
        /// <summary>
        /// Is addition of new data source supported by the designer.
        /// DSS will use this flag to determine if they need a new data source
        /// </summary>
        bool SupportsAddNewDataSource { get;}
        /// <summary>
        /// Is DSS configuation supported. DSS should use this flag to 
        /// determine if they should show a configure button.
        /// If it returns false, for example, Web Applications
        /// cannot and should not just perform the extended properties 
        /// configuration and a configure button is NOT shown in DSEEditor.
        /// </summary>
        bool SupportsConfigureDataSource { get; }
        /// <summary>
        /// Used to instantiate a brand new DSS object instance from a Designer Services.
        /// Implemented by client ExtendedProperties controls. Designer Services
        /// must be able to get a GUI host from its own object space, so the 
        /// newly instantiated DSS must be hosted in an accessible container.
        /// The designer is responsible to generate unique name for the newly instantiated Data Source Selector.
        /// A DSS <b>MUST</b> exist after this method is invoked, otherwise 
        /// <b>ArgumentNullException</b> will be thrown. The container should
        /// be an invisible component that sits on a form.
        /// </summary>
        /// <param name="dataSourceType">The type of the data source to create.</param>
        /// <exception cref="ArgumentException">If dataSourceType is null or not a sub-type of CBindingSource.</exception>
        SimpleCoversheet.Controls.CBindingSource AddDataSourceInstance(Type dataSourceType);
        /// <summary>
        /// Adds the new data connection instance.
        /// </summary>
        /// <param name="dataConnectionType">Type of the data connection.</param>
        /// <returns></returns>
        SimpleCoversheet.Controls.CDataSourceConnection AddDataConnectionInstance(Type dataConnectionType);
        /// <summary>
        /// Returns the current names of all data sources in the container (i.e. form)
        /// Returns an empty List if there are none, and never null.
        /// </summary>
        /// <param name="parentDataConnection">The data connection instance for which the data sources should be returned</param>
        /// <returns>The array of current data sources names.</returns>
        string[] GetDataSourcesNames(CDataSourceConnection parentDataConnection);
        /// <summary>
        /// Returns the current names of all data sources in the container (i.e. form)
        /// Returns an empty List if there are none, and never null.
        /// </summary>
        /// <param name="dataConnectionName">Current name of the data connection for which the data connections should be returned.</param>
        /// <returns>The array of current data sources names</returns>
        string[] GetDataSourcesNames(string dataConnectionName);
        /// <summary>
        /// Returns the current names of all data connections in the container (i.e. form)
        /// Returns an empty List if there are none, and never null.
        /// </summary>
        string[] GetDataConnectionsNames();
        /// <summary>
        /// Gets the data connections list.
        /// </summary>
        /// <returns></returns>
        CDataSourceConnection[] GetConnectionsList();
        /// <summary>
        /// Gets the data sources list.
        /// </summary>
        /// <returns></returns>
        CBindingSource[] GetDataSourcesList();
        /// <summary>
        /// Gets the data sources that have a particular data connection set as the Parent data connection.
        /// </summary>
        /// <param name="filterDataConnection">The data connection by which to filter list of data sources.</param>
        /// <returns></returns>
        CBindingSource[] GetDataSourcesList(CDataSourceConnection filterDataConnection);
        /// <summary>
        /// Invokes AddNewDataSource in Designer Services.
        /// </summary>
        /// <param name="parentWindow">The parent window that designer can to use as the owner of any 
        /// modal dialogs or forms that it shows</param>
        /// <param name="startPosition">The initial desired visual position of the add-new wizard, 
        /// (i.e. window) with respect to parent window.</param>
        /// <returns>Instance of the new CBindingSource, or null if failed to instantiate</returns>
        CBindingSource InvokeAddNewDataSource(IWin32Window parentWindow, FormStartPosition startPosition);
        /// <summary>
        /// Invokes the addition of a new data connection.
        /// </summary>
        /// <param name="parentWindow">The parent window that designer can to use as the owner of any 
        /// modal dialogs or forms that it shows</param>
        /// <param name="startPosition">The initial desired visual position of the add-new wizard, 
        /// (i.e. window) with respect to parent window.</param>
        /// <returns></returns>
        CDataSourceConnection InvokeAddNewDataConnection(IWin32Window parentWindow, FormStartPosition startPosition);
        /// <summary>
        /// This method is a host service that will show the appropriate Configuration User Interface 
        /// for a bindingSource instance. 
        /// </summary>
        /// <param name="parentWindow">The parent window that designer can to use as the owner of any 
        /// modal dialogs or forms that it shows</param>
        /// <param name="startPosition">The initial desired visual position of the add-new wizard, 
        /// (i.e. window) with respect to parent window</param>
        /// <param name="bindingSource">The bindingSource to configure. Must not be null</param>
        /// <param name="mode">The current designer edit mode.</param>
        /// <returns>true if the configuration succeeded, false otherwise.</returns>
		bool InvokeConfigureDataSource(IWin32Window parentWindow, FormStartPosition startPosition, CBindingSource bindingSource, ESCSWizardMode mode);
        /// <summary>
        /// This method is a host service that will show the appropriate Configuration User Interface 
        /// for a dataConnection instance.
        /// </summary>
        /// <param name="parentWindow">The parent window that designer can to use as the owner of any 
        /// modal dialogs or forms that it shows</param>
        /// <param name="startPosition">The initial desired visual position of the add-new wizard, 
        /// (i.e. window) with respect to parent window.</param>
        /// <param name="dataSourceConnection">The data source connection</param>
        /// <param name="mode">Designer edit mode.</param>
        /// <returns>true if the configuration succeeded, false otherwise.</returns>
        bool InvokeConfigureDataConnection(IWin32Window parentWindow, FormStartPosition startPosition, CDataSourceConnection dataSourceConnection, ESCSWizardMode mode);
        /// <summary>
        /// Notify that the user has added a new component to the form/page
        /// </summary>
        /// <remarks>
        /// This forces a refresh of the property browser so that any drop-down
        /// selectors will be refreshed and display the new component
        /// </remarks>
        /// <param name="dsc"></param>
        void NotifyDataComponentAdded(object dsc);
    }

    /// <summary>
    /// Provides selection overlay service to render selection handles and shortcut keys to the selected objects.
    /// </summary>
    public interface ISelectionUIOverlayService
    {
        /// <summary>
        /// Occurs when one of the Listeners begins a drag selection. 
        /// </summary>
        event EventHandler<CSelectionStartedEvenArgs> SelectionStarted;
        /// <summary>
        /// Occurs when one of the Listeners has a context menu request. Host must stop the event from bubbling up.
        /// </summary>
        event EventHandler<CContextMenuRequestedEventArgs> ContextMenuRequested;
        /// <summary>
        /// Occurs when one of the Listeners lost focus.
        /// </summary>
        event EventHandler LostFocus;
        /// <summary>
        /// Occurs when one of the Listeners gained focus.
        /// </summary>
        event EventHandler GotFocus;
        /// <summary>
        /// Occurs when one of the Listeners has one of its key pressed. Host must stop the event from bubbling up.
        /// </summary>
        event KeyEventHandler KeyDownPressed;
        /// <summary>
        /// Gets whether the overlay services has the focus.
        /// </summary>
        bool Focused { get; }
        /// <summary>
        /// Gets or sets the service host listeners.
        /// </summary>
        Control[] Listeners { get; set; }
        /// <summary>
        /// Set the cursor to one of the listeners by the Overlay service.
        /// </summary>
        /// <param name="cursorToSet">The cursor.</param>
        void SetCursor(Cursor cursorToSet);
        /// <summary>
        /// Shows this Overlay Service.
        /// </summary>
        void Show();
        /// <summary>
        /// Brings this Overlay Service to front.
        /// </summary>
        void BringToFront();
        /// <summary>
        /// Invalidates all listeners.
        /// </summary>
        void InvalidateEx();
    }
    #endregion
}
