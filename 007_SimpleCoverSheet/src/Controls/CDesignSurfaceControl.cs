/*
 * Hosts a caller-supplied design panel inside a scrollable host panel framed by two rulers, with a
 * split-off flow panel that shows one label for each non-control component of an attached designer
 * host. SetDesignersHost subscribes to the host's component change and selection services. Added,
 * removed and renamed components keep m_dicComponents and the label panel in step, and selection
 * flows both ways between labels and the selection service. The shared m_bHandleEvents flag keeps
 * those two directions from triggering each other. The label panel is expanded only when
 * ShowComponentsPanel is set while at least one label exists.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using SimpleCoversheet.Controls;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows;
using Drawing = System.Drawing;
using SimpleCoversheet.Controls.Localization;
using SimpleCoverSheet.Designer.Services;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// Represents a design surface control.
	/// </summary>
	public class CDesignSurfaceControl : UserControl
	{
		#region "Constants"

		//some panel's defaults
		private const string STR_DEFAULT_HOSTPANEL_BACKCOLOR = "144,153,174";
		/// <summary>
		/// Resolved by GetValue through reflection as the static SystemColors property of this
		/// name, while the host panel color string goes through the Color type converter instead.
		/// </summary>
		private const string STR_DEFAULT_THIS_BACKCOLOR = "Control";

		//rulers' defaults
		private const int INT_DEFAULT_VISIBLERULERS = 0;
		/// <summary>
		/// SetDefaults casts this back to GraphicsUnit and applies it after InitializeComponent, so
		/// the rulers end up in pixels rather than the millimeters set in the designer code.
		/// </summary>
		private const int INT_DEFAULT_MEASUREUNITS = (int)GraphicsUnit.Pixel;

		//components panel's defaults
		private const bool BOOL_DEFAULT_COMPONENTPANEL_VISIBILITY = false;

		#endregion

		#region "Members"

		//rulers' fields
		private EVisibleRulers m_evrVisibleRulers;
		/// <summary>
		/// Reference to the panel placed into the host panel through DesignPanel; null means no
		/// design panel, and the rulers are then hidden.
		/// </summary>
		private Panel m_pnlDesignPanel;

		/// <summary>
		/// Both service references are kept only so DetachDesignersHost can unsubscribe the
		/// handlers later; they are non-null only while a host is attached.
		/// </summary>
		private ISelectionService m_svcSelectionService = null;
		private IComponentChangeService m_svcComponentChangeService = null;
		private bool m_bShowComponentsPanel;

		private IContainer components;
		private CRulerControl rlrHorizontalRuler;
		private CRulerControl rlrVerticalRuler;
		private CScrollablePanel pnlDocumentHostPanel;
		private FlowLayoutPanel fpnlComponents;
		private SplitContainer splitMain;
		#endregion

		#region "Constructors"
		/// <summary>
		/// Default constructor.
		/// </summary>
		public CDesignSurfaceControl()
		{
			// Initialize components
			InitializeComponent();

			// set default values of this management panel
			SetDefaults();
		}
		#endregion

		#region "Control flow commander"

		/// <summary>
		/// Detaching first means switching hosts never leaves handlers on the old services. A
		/// non-null host must supply IComponentChangeService and ISelectionService, because both
		/// are used without a null check; the overlay service is optional.
		/// </summary>
		public void SetDesignersHost( System.ComponentModel.Design.IDesignerHost host )
		{
			DetachDesignersHost();

			if( host != null )
			{
				fpnlComponents.Controls.Clear();
				m_dicComponents.Clear();

				IComponentChangeService svcComponentChangeService = host.GetService( typeof( IComponentChangeService ) ) as IComponentChangeService;
				m_svcComponentChangeService = svcComponentChangeService;
				svcComponentChangeService.ComponentAdded += new ComponentEventHandler( svcComponentChangeService_ComponentAdded );
				svcComponentChangeService.ComponentRemoved += new ComponentEventHandler( svcComponentChangeService_ComponentRemoved );
				svcComponentChangeService.ComponentRename += new ComponentRenameEventHandler( svcComponentChangeService_ComponentRename );

				m_svcSelectionService = host.GetService( typeof( ISelectionService ) ) as ISelectionService;
				m_svcSelectionService.SelectionChanged += new EventHandler( svcSelectionService_SelectionChanged );

				// Setting this before any label exists keeps the panel collapsed, because
				// OnShowComponentsPanelChanged also requires a label; each AddComponent call sets
				// it again and expands the panel once the first label arrives.
				this.ShowComponentsPanel = true;

				// add components from container
				foreach( System.ComponentModel.Component component in host.Container.Components )
					this.AddComponent( component );

				// When the host offers this service, the two rulers are registered as its
				// listeners; without it the rulers get nothing from the host.
				ISelectionUIOverlayService uiOverlayService = host.GetService( typeof( ISelectionUIOverlayService ) ) as ISelectionUIOverlayService;
				if( uiOverlayService != null )
					uiOverlayService.Listeners = new Control[] { rlrHorizontalRuler, rlrVerticalRuler };
			}
			else
			{
				// DetachDesignersHost has already cleared both service fields, so this branch only
				// hides and empties the label panel.
				this.ShowComponentsPanel = false;
				m_svcSelectionService = null;

				fpnlComponents.Controls.Clear();
				m_dicComponents.Clear();
			}
		}

		/// <summary>
		/// Calling this again does nothing, since each service field is set to null right after its
		/// handlers are removed.
		/// </summary>
		private void DetachDesignersHost()
		{
			if( m_svcComponentChangeService != null )
			{
				m_svcComponentChangeService.ComponentAdded -= svcComponentChangeService_ComponentAdded;
				m_svcComponentChangeService.ComponentRemoved -= svcComponentChangeService_ComponentRemoved;
				m_svcComponentChangeService.ComponentRename -= svcComponentChangeService_ComponentRename;
				m_svcComponentChangeService = null;
			}

			if( m_svcSelectionService != null )
			{
				m_svcSelectionService.SelectionChanged -= svcSelectionService_SelectionChanged;
				m_svcSelectionService = null;
			}
		}

		/// <summary>
		/// Example: ShowComponentsPanel is true but all labels have been removed, so the count is 0
		/// and the panel collapses anyway.
		/// </summary>
		protected virtual void OnShowComponentsPanelChanged()
		{
			if( m_bShowComponentsPanel && fpnlComponents.Controls.Count > 0 )
				splitMain.Panel2Collapsed = false;
			else
				splitMain.Panel2Collapsed = true;
		}


		#endregion


		#region "CDesignSurface interface flow control"

		#region "Defaults"

		/// <summary>
		/// Mirrors the selection service onto the labels. While the flag is false, any
		/// LabelSelected raised by the label updates is ignored by ComponentLabelSelected, so the
		/// change is not pushed back to the service.
		/// </summary>
		private void svcSelectionService_SelectionChanged( object sender, EventArgs e )
		{
			if( !m_bHandleEvents )
				return;

			if( m_svcSelectionService == null )
				return;

			try
			{
				m_bHandleEvents = false;
				// Deselecting every label first makes components that dropped out of the selection
				// lose their highlight.
				this.ClearSelection();

				CCustomLabel rediscoveredLabel = null;
				foreach( object omponent in m_svcSelectionService.GetSelectedComponents() )
				{
					IComponent component = omponent as IComponent;
					// Controls are skipped because AddComponent never creates labels for them.
					if( component is Control )
						continue;

					if( m_dicComponents.TryGetValue( component, out rediscoveredLabel ) )
						rediscoveredLabel.Selected = true;
				}
			}
			finally
			{
				// Restored in finally, so an exception during the update cannot leave the control
				// ignoring all later events.
				m_bHandleEvents = true;
			}
		}

		private void ClearSelection()
		{
			foreach( CCustomLabel label in m_dicComponents.Values )
				label.Selected = false;
		}

		private void svcComponentChangeService_ComponentAdded( object sender, ComponentEventArgs e )
		{
			this.AddComponent( e.Component );
		}

		private void svcComponentChangeService_ComponentRemoved( object sender, ComponentEventArgs e )
		{
			this.RemoveComponent( e.Component );
		}

		/// <summary>
		/// Only the label text changes; the dictionary key stays the same component object, so the
		/// lookup still succeeds after a rename.
		/// </summary>
		private void svcComponentChangeService_ComponentRename( object sender, ComponentRenameEventArgs e )
		{
			IComponent component = e.Component as IComponent;
			if( component == null )
				throw new ArgumentException( "Unexpected error." );

			//groups of components from controls do not interests us, so it is skipped processing
			if( component is Control )
				return;

			
			CCustomLabel rediscoveredLabel = null;
			if( m_dicComponents.TryGetValue( component, out rediscoveredLabel ) )
				rediscoveredLabel.Text = e.NewName;
		}

		#endregion
		#endregion


		#region "Component management"

		/// <summary>
		/// Builds a label with a toolbox icon for a non-control component and registers it in both
		/// m_dicComponents and the label panel.
		/// </summary>
		private void AddComponent( IComponent component )
		{
			if( component == null )
				throw new ArgumentNullException( "Input argument 'component' could not be null." );

			//groups of components owned by control do not interests us, so there is no neccessity to create label for such components components
			if( component is Control )
				return;

			CCustomLabel label = new CCustomLabel( component );
			label.LabelSelected += ComponentLabelSelected;
			//form icons
			ToolboxBitmapAttribute attr = new ToolboxBitmapAttribute(component.GetType( ));
			ToolboxBitmapAttribute[] attrs = (ToolboxBitmapAttribute[])component.GetType( ).GetCustomAttributes(
				typeof(ToolboxBitmapAttribute), false);
			Image img = null;

			if( attrs.Length == 1 )
			{
				img = attrs[0].GetImage( component, false );
			}
			else
			{
				img = attr.GetImage( component, false );
			}

			label.Image = img;

			// Dictionary.Add throws on a duplicate key, so adding the same component twice fails
			// here, before the second label reaches the panel.
			m_dicComponents.Add( component, label );
			fpnlComponents.Controls.Add( label );

			// Re-evaluates the collapsed state now that at least one label exists.
			this.ShowComponentsPanel = true;
		}

		/// <summary>
		/// Components without a label, such as controls or ones never added, are ignored; the label
		/// is removed from the panel before its dictionary entry is dropped.
		/// </summary>
		private void RemoveComponent( IComponent component )
		{
			if( component == null )
				throw new ArgumentNullException( String.Format( ControlsLocalizer.Error_InputParameterCouldNotBeNull, "component" ) );

			// Control-based components excluded from removing, because we so not create them at all
			if( component is Control )
				return;

			CCustomLabel labelToRemove = null;
			if( m_dicComponents.TryGetValue( component, out labelToRemove ) )
			{
				this.RemoveComponentLabel( labelToRemove );
				m_dicComponents.Remove( component );
			}
		}

		private void RemoveComponentLabel( CCustomLabel labelToRemove )
		{
			if( labelToRemove == null )
				throw new ArgumentNullException( String.Format( ControlsLocalizer.Error_InputParameterCouldNotBeNull, "labelToRemove" ) );

			fpnlComponents.Controls.Remove( labelToRemove );
			labelToRemove.Dispose( ); // implicitly removes from controls

			// disable components panel component if there is no components at all
			if( fpnlComponents.Controls.Count == 0 )
				this.ShowComponentsPanel = false;
		}


		#endregion

		#region "Private helpers"

		/// <summary>
		/// An unsupported value throws before m_evrVisibleRulers is assigned, so the stored setting
		/// keeps its previous value.
		/// </summary>
		private void SetRulersVisibility( EVisibleRulers visibleRulers )
		{
			switch( visibleRulers )
			{
				case EVisibleRulers.scsVisibleBoth:
					rlrHorizontalRuler.Visible = true;
					rlrVerticalRuler.Visible = true;
					break;

				case EVisibleRulers.scsVisibleHorizontal:
					rlrHorizontalRuler.Visible = true;
					rlrVerticalRuler.Visible = false;
					break;

				case EVisibleRulers.scsVisibleVertical:
					rlrHorizontalRuler.Visible = false;
					rlrVerticalRuler.Visible = true;
					break;

				case EVisibleRulers.scsVisibleNone:
					rlrHorizontalRuler.Visible = false;
					rlrVerticalRuler.Visible = false;
					break;

				default:
					throw new NotSupportedException( "Unsupported type of rulers visibility" );
			}

			m_evrVisibleRulers = visibleRulers;

			// With both rulers shown, the horizontal ruler is padded by the vertical ruler's
			// width, which is 18 as laid out in InitializeComponent.
			if( m_evrVisibleRulers == EVisibleRulers.scsVisibleBoth )
				rlrHorizontalRuler.StartPadding = rlrVerticalRuler.Width;
		}

		/// <summary>
		/// Must run after InitializeComponent, because it overrides the colors, ruler scale and
		/// ruler targets set there.
		/// </summary>
		private void SetDefaults()
		{
			//panels hosting design surface defaults
			pnlDocumentHostPanel.BackColor = (Color) this.GetValue( typeof( Color ), STR_DEFAULT_HOSTPANEL_BACKCOLOR );
			this.BackColor = (Color) this.GetValue( typeof( SystemColors ), STR_DEFAULT_THIS_BACKCOLOR );

            // Going through SetRulersVisibility keeps m_evrVisibleRulers in step with the rulers'
            // actual visibility.
            SetRulersVisibility(EVisibleRulers.scsVisibleNone);
            rlrVerticalRuler.ScaleMode = rlrHorizontalRuler.ScaleMode = (GraphicsUnit)INT_DEFAULT_MEASUREUNITS;

			//aligns scrollable design area for ruler's maths
			rlrVerticalRuler.TargetPanel = rlrHorizontalRuler.TargetPanel = pnlDocumentHostPanel;

			//sets init state of components panel
			splitMain.Panel2Collapsed = true;
		}

		/// <summary>
		/// Tries the type's converter on the string first. For example, Color with the
		/// comma-separated host color is parsed by the color converter, while SystemColors with
		/// "Control" falls back to reading the static property of that name. Any failure is
		/// swallowed and yields null.
		/// </summary>
		private object GetValue( Type type, string propertyName )
		{
			object value = null;

			try
			{
				TypeConverter conventer = TypeDescriptor.GetConverter( type );
				if( conventer.CanConvertFrom( typeof( string ) ) )
				{
					value = conventer.ConvertFromInvariantString( propertyName );
				}
				else
				{
					value = type.GetProperty( propertyName ).GetValue( type, null );
				}
			}
			catch( Exception )
			{ }

			return value;
		}
		#endregion

		#region "CCustomLabel handling methods"
		/// <summary>
		/// Finds the label's component by a linear scan over the dictionary and makes it the sole
		/// selection in the selection service.
		/// </summary>
		private void ComponentLabelSelected( object sender, EventArgs e )
		{
			CCustomLabel selected = sender as CCustomLabel;
			if( selected == null )
				return;

			//just to prevent on UserControl's events handlers (bcs SelectionChanged in other event sink will be fired )
			if( !m_bHandleEvents )
				return;

			IComponent rediscoveredComponent = null;
			foreach( KeyValuePair<IComponent, CCustomLabel> pair in m_dicComponents )
			{
				if( pair.Value == selected )
				{
					rediscoveredComponent = pair.Key;
					break;
				}
			}

			try
			{
				m_svcSelectionService.SetSelectedComponents( new object[] { rediscoveredComponent } );
			}
			catch( InvalidCastException )
			{
				// Mono's designer hears SelectionChanged first and frames controls only: it throws for
				// a component before the other listeners (the property grid's) hear of the new
				// selection, so they are told here.
				Delegate changed = (Delegate)m_svcSelectionService.GetType( ).GetField( "SelectionChanged", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( m_svcSelectionService );
				// Handlers declared in the assembly that contains DesignSurface are skipped; every
				// other handler is invoked, including this control's own
				// svcSelectionService_SelectionChanged, which then marks the label.
				foreach( EventHandler listener in changed.GetInvocationList( ) )
					if( listener.Method.DeclaringType.Assembly != typeof( DesignSurface ).Assembly )
						listener( m_svcSelectionService, EventArgs.Empty );
			}
		}
		#endregion

		#region "Public properties"

		#region "Rulers appearance properties"
		/// <summary>
		/// Indicates the colors used in the background color of the UserControl.
		/// </summary>
		[DefaultValue( typeof( Color ), "Control" )]
		public override Color BackColor
		{
			[DebuggerStepThrough]
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		/// <summary>
		/// Indicates visibility settings of the rulers.
		/// </summary>
		[Browsable( true ), DefaultValue( INT_DEFAULT_VISIBLERULERS )]
		public EVisibleRulers VisibleRulers
		{
			get	{ return m_evrVisibleRulers;	}
			set
			{
				// Assigning the current value does nothing, so the ruler padding is not
				// recomputed.
				if( m_evrVisibleRulers != value )
					SetRulersVisibility( value );
			}
		}

		/// <summary>
		/// Indicates the colors used in the background color of the document panel hosting design surface.
		/// </summary>
		[DefaultValue( typeof( SystemColors ), STR_DEFAULT_HOSTPANEL_BACKCOLOR )]
		public Color DocumentHostPanelBackColor
		{
			get	{ return pnlDocumentHostPanel.BackColor; }
			set { pnlDocumentHostPanel.BackColor = value; }
		}

		/// <summary>
		/// Guard shared by the two selection paths; it is true except while
		/// svcSelectionService_SelectionChanged is updating labels.
		/// </summary>
		private bool m_bHandleEvents = true;

		/// <summary>
		/// Indicates scale factor of the rulers.
		/// </summary>
		[DefaultValue( INT_DEFAULT_MEASUREUNITS )]
		public GraphicsUnit MeasureUnits
		{
			get { return rlrHorizontalRuler.ScaleMode; }
			// The getter reads only the horizontal ruler, which is why the setter assigns both
			// rulers the same value.
			set	{ rlrHorizontalRuler.ScaleMode = rlrVerticalRuler.ScaleMode = value; }
		}

		#endregion
		#region "Design panel's properties"
		/// <summary>
		/// Provides REAL design control having functional user interface.
		/// </summary>
		[Browsable( false )]
		public Panel DesignPanel
		{
			get { return m_pnlDesignPanel; }
			// The rulers' target moves from the host panel set in SetDefaults to the new design
			// panel. Assigning null leaves the previous panel inside the host panel, clears the
			// reference and the rulers' target, and hides the rulers.
			set
			{
				if( m_pnlDesignPanel != value )
				{
					if( value != null )
					{
						pnlDocumentHostPanel.Controls.Remove( m_pnlDesignPanel );
						pnlDocumentHostPanel.Controls.Add( value );
					}

					m_pnlDesignPanel = value;
					rlrHorizontalRuler.TargetPanel = rlrVerticalRuler.TargetPanel = m_pnlDesignPanel;

					//you can nullify design panel, which hides the rulers
					if( m_pnlDesignPanel == null )
						SetRulersVisibility( EVisibleRulers.scsVisibleNone );
				}
			}
		}

		/// <summary>
		/// Provides document host panel.
		/// </summary>
		[Browsable( false )]
		public Panel DocumentHostPanel
		{
			get { return pnlDocumentHostPanel; }
		}

		/// <summary>
		/// Indicates current traking state of mouse.
		/// </summary>
		public bool MouseTrackingOn
		{
			// The getter reads only the horizontal ruler; the setter keeps both rulers equal.
			get { return rlrHorizontalRuler.MouseTrackingOn; }
			set { rlrHorizontalRuler.MouseTrackingOn = rlrVerticalRuler.MouseTrackingOn = value; }
		}

		/// <summary>
		/// Returns systen components.
		/// </summary>
		public IComponent[] SelectedComponents
		{
			// Returns a fresh copy of every component that has a label, not the selection
			// service's current selection.
			get
			{
				IComponent[] arrCmpnt = new IComponent[m_dicComponents.Count];
				m_dicComponents.Keys.CopyTo( arrCmpnt, 0 );
				return arrCmpnt;
			}
		}

		#endregion
		#region "Components panel's properties"

		/// <summary>
		/// Maps each non-control component to its label; it stays in step with the labels in
		/// fpnlComponents as long as labels are added and removed only through AddComponent and
		/// RemoveComponentLabel.
		/// </summary>
		private Dictionary<IComponent, CCustomLabel> m_dicComponents = new Dictionary<IComponent, CCustomLabel>( );

		/// <summary>
		/// Indicates component panel element. This panel hosting components those cannot be hosted by your IDesignerHost,
		/// e.g.: Menu, Timer, DataAdapter, etc.
		/// </summary>
		public Panel ComponentsPanel
		{
			get { return fpnlComponents; }
		}

		/// <summary>
		/// Indicates current visibility of the components panel.
		/// </summary>
		public bool ShowComponentsPanel
		{
			get { return m_bShowComponentsPanel; }
			// OnShowComponentsPanelChanged runs even when the value is unchanged, so setting true
			// again re-checks the label count.
			set { m_bShowComponentsPanel = value; OnShowComponentsPanelChanged( ); }
		}
		#endregion


		#endregion

		#region "Required by system methods"
		/// <summary>
		/// Disposes resources.
		/// </summary>
		/// <param name="disposing">true if disposing.</param>
		protected override void Dispose( bool disposing )
		{
			// Unsubscribes from the host's services first, so they no longer hold delegates to
			// this disposed control.
			if( disposing )
				DetachDesignersHost( );

			if( disposing && ( components != null ) )
				components.Dispose( );

			base.Dispose( disposing );
		}

		/// <summary>
		/// Inits components. Do not change this part of code.
		/// </summary>
		private void InitializeComponent()
        {
			this.pnlDocumentHostPanel = new CScrollablePanel();
			this.fpnlComponents = new System.Windows.Forms.FlowLayoutPanel();
			this.splitMain = new System.Windows.Forms.SplitContainer();
			this.rlrVerticalRuler = new SimpleCoversheet.Controls.CRulerControl();
			this.rlrHorizontalRuler = new SimpleCoversheet.Controls.CRulerControl();
			this.splitMain.Panel1.SuspendLayout();
			this.splitMain.Panel2.SuspendLayout();
			this.splitMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlDocumentHostPanel
			// 
			this.pnlDocumentHostPanel.AutoSize = true;
			this.pnlDocumentHostPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(144)))), ((int)(((byte)(153)))), ((int)(((byte)(174)))));
			this.pnlDocumentHostPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlDocumentHostPanel.Location = new System.Drawing.Point(18, 17);
			this.pnlDocumentHostPanel.Name = "pnlDocumentHostPanel";
			this.pnlDocumentHostPanel.Size = new System.Drawing.Size(465, 368);
			this.pnlDocumentHostPanel.TabIndex = 3;
			// 
			// fpnlComponents
			// 
			this.fpnlComponents.AutoScroll = true;
			this.fpnlComponents.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fpnlComponents.Location = new System.Drawing.Point(0, 0);
			this.fpnlComponents.Name = "fpnlComponents";
			this.fpnlComponents.Size = new System.Drawing.Size(483, 50);
			this.fpnlComponents.TabIndex = 0;
			// 
			// splitMain
			// 
			this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitMain.Location = new System.Drawing.Point(0, 0);
			this.splitMain.Name = "splitMain";
			this.splitMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitMain.Panel1
			// 
			this.splitMain.Panel1.Controls.Add(this.pnlDocumentHostPanel);
			this.splitMain.Panel1.Controls.Add(this.rlrVerticalRuler);
			this.splitMain.Panel1.Controls.Add(this.rlrHorizontalRuler);
			// 
			// splitMain.Panel2
			// 
			this.splitMain.Panel2.Controls.Add(this.fpnlComponents);
			this.splitMain.Size = new System.Drawing.Size(483, 438);
			this.splitMain.SplitterWidth = 3;
			this.splitMain.TabIndex = 4;
			// 
			// rlrVerticalRuler
			// 
			this.rlrVerticalRuler.ActualSize = true;
			this.rlrVerticalRuler.BackColor = System.Drawing.SystemColors.Control;
			this.rlrVerticalRuler.DivisionMarkFactor = 5;
			this.rlrVerticalRuler.Divisions = 5;
			this.rlrVerticalRuler.Dock = System.Windows.Forms.DockStyle.Left;
			this.rlrVerticalRuler.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.rlrVerticalRuler.ForeColor = System.Drawing.SystemColors.WindowText;
			this.rlrVerticalRuler.Location = new System.Drawing.Point(0, 17);
			this.rlrVerticalRuler.MajorInterval = 100;
			this.rlrVerticalRuler.MiddleMarkFactor = 3;
			this.rlrVerticalRuler.MouseTrackingOn = false;
			this.rlrVerticalRuler.Name = "rlrVerticalRuler";
			this.rlrVerticalRuler.Orientation = SimpleCoversheet.Controls.enumOrientation.orVertical;
			this.rlrVerticalRuler.RulerAlignment = SimpleCoversheet.Controls.enumRulerAlignment.raTopOrLeft;
			this.rlrVerticalRuler.RulerBackColor = System.Drawing.SystemColors.Window;
			this.rlrVerticalRuler.ScaleMode = System.Drawing.GraphicsUnit.Millimeter;
			this.rlrVerticalRuler.Size = new System.Drawing.Size(18, 368);
			this.rlrVerticalRuler.StartPadding = 0;
			this.rlrVerticalRuler.StartValue = 0D;
			this.rlrVerticalRuler.TabIndex = 1;
			this.rlrVerticalRuler.TargetPanel = null;
			this.rlrVerticalRuler.Text = "cRulerControl2";
			this.rlrVerticalRuler.VerticalNumbers = true;
			this.rlrVerticalRuler.ZoomFactor = 1F;
			// 
			// rlrHorizontalRuler
			// 
			this.rlrHorizontalRuler.ActualSize = true;
			this.rlrHorizontalRuler.BackColor = System.Drawing.SystemColors.Control;
			this.rlrHorizontalRuler.DivisionMarkFactor = 5;
			this.rlrHorizontalRuler.Divisions = 5;
			this.rlrHorizontalRuler.Dock = System.Windows.Forms.DockStyle.Top;
			this.rlrHorizontalRuler.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.rlrHorizontalRuler.ForeColor = System.Drawing.SystemColors.WindowText;
			this.rlrHorizontalRuler.Location = new System.Drawing.Point(0, 0);
			this.rlrHorizontalRuler.MajorInterval = 100;
			this.rlrHorizontalRuler.MiddleMarkFactor = 3;
			this.rlrHorizontalRuler.MouseTrackingOn = false;
			this.rlrHorizontalRuler.Name = "rlrHorizontalRuler";
			this.rlrHorizontalRuler.Orientation = SimpleCoversheet.Controls.enumOrientation.orHorizontal;
			this.rlrHorizontalRuler.RulerAlignment = SimpleCoversheet.Controls.enumRulerAlignment.raBottomOrRight;
			this.rlrHorizontalRuler.RulerBackColor = System.Drawing.SystemColors.Window;
			this.rlrHorizontalRuler.ScaleMode = System.Drawing.GraphicsUnit.Millimeter;
			this.rlrHorizontalRuler.Size = new System.Drawing.Size(483, 17);
			this.rlrHorizontalRuler.StartPadding = 0;
			this.rlrHorizontalRuler.StartValue = 0D;
			this.rlrHorizontalRuler.TabIndex = 0;
			this.rlrHorizontalRuler.TargetPanel = null;
			this.rlrHorizontalRuler.Text = "cRulerControl1";
			this.rlrHorizontalRuler.VerticalNumbers = false;
			this.rlrHorizontalRuler.ZoomFactor = 1F;
			// 
			// CDesignSurfaceControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.splitMain);
			this.Name = "CDesignSurfaceControl";
			this.Size = new System.Drawing.Size(483, 438);
			this.splitMain.Panel1.ResumeLayout(false);
			this.splitMain.Panel1.PerformLayout();
			this.splitMain.Panel2.ResumeLayout(false);
			this.splitMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
