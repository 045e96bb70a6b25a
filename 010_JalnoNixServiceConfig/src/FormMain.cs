/*
 * Windows Forms window that installs, starts, stops and uninstalls the JalnoNixService Windows
 * service and edits the job settings it keeps under
 * HKLM\SYSTEM\CurrentControlSet\Services\JalnoNixService. Each job is a value in the Jobs subkey
 * whose data is a job file or folder path. The job also has a settings subkey named after that
 * path's file name without extension. The ListView mirrors that list, and the schedule, arguments,
 * log level and timeout controls are loaded from the selected job's subkey and saved back to it. A
 * WinForms timer, enabled only at the end of Load's setup, calls ServiceStatusUpdate on every
 * tick; it asks the service manager for the state, sets the buttons to match, and rewrites every
 * row from values found in the registry. Pausing, restarting and saving a job write only that
 * job's registry values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using JalnoNixServiceConfig.My;
using JalnoNixServiceConfig.My.Resources;
using Simple.FileFunctions;

namespace JalnoNixServiceConfig
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class FormMain : System.Windows.Forms.Form
    {
        public FormMain()
        {
            InitializeComponent();
        }
        //Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private System.ComponentModel.IContainer components;

//NOTE: The following procedure is required by the Windows Form Designer
//It can be modified using the Windows Form Designer.  
//Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.gbConfigFile = new System.Windows.Forms.GroupBox();
            this.cmdRestartJob = new System.Windows.Forms.Button();
            this.cmdViewLog = new System.Windows.Forms.Button();
            this.cmdStopJob = new System.Windows.Forms.Button();
            this.ListViewJobFiles = new System.Windows.Forms.ListView();
            this.ColumnJobStatus = new System.Windows.Forms.ColumnHeader();
            this.ColumnJobFilePath = new System.Windows.Forms.ColumnHeader();
            this.ColumnJobName = new System.Windows.Forms.ColumnHeader();
            this.ColumnJobStep = new System.Windows.Forms.ColumnHeader();
            this.ColumnJobBatch = new System.Windows.Forms.ColumnHeader();
            this.ColumnJobLastRun = new System.Windows.Forms.ColumnHeader();
            this.ColumnJobPID = new System.Windows.Forms.ColumnHeader();
            this.cmdRemoveJobFile = new System.Windows.Forms.Button();
            this.cmdAddJobFile = new System.Windows.Forms.Button();
            this.gbServiceAccount = new System.Windows.Forms.GroupBox();
            this.cmdWebService = new System.Windows.Forms.Button();
            this.cmdSystemServices = new System.Windows.Forms.Button();
            this.cmdServiceInstall = new System.Windows.Forms.Button();
            this.cmdServiceUninstall = new System.Windows.Forms.Button();
            this.ddlServiceAccount = new System.Windows.Forms.ComboBox();
            this.gbScheduleInterval = new System.Windows.Forms.GroupBox();
            this.rbInterval = new System.Windows.Forms.RadioButton();
            this.lblDailyFrequency = new System.Windows.Forms.Label();
            this.ddlDailyUnits = new System.Windows.Forms.ComboBox();
            this.txtDailyValue = new System.Windows.Forms.TextBox();
            this.gbServiceControl = new System.Windows.Forms.GroupBox();
            this.cmdServiceStop = new System.Windows.Forms.Button();
            this.cmdServiceStart = new System.Windows.Forms.Button();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gbScheduleTime = new System.Windows.Forms.GroupBox();
            this.rbSchedule = new System.Windows.Forms.RadioButton();
            this.lblStartTime = new System.Windows.Forms.Label();
            this.dtpStartTime = new System.Windows.Forms.DateTimePicker();
            this.lblFrequency = new System.Windows.Forms.Label();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.ddlFrequency = new System.Windows.Forms.ComboBox();
            this.gbLogLevel = new System.Windows.Forms.GroupBox();
            this.ddlLogLevel = new System.Windows.Forms.ComboBox();
            this.gbCommandLine = new System.Windows.Forms.GroupBox();
            this.txtCmdArguments = new System.Windows.Forms.TextBox();
            this.gbAdmin = new System.Windows.Forms.GroupBox();
            this.cbExtendedLogs = new System.Windows.Forms.CheckBox();
            this.cmdEmail = new System.Windows.Forms.Button();
            this.cmdSaveChanges = new System.Windows.Forms.Button();
            this.txtJobTimeout = new System.Windows.Forms.TextBox();
            this.StatusStrip1 = new System.Windows.Forms.StatusStrip();
            this.StatusStripService = new System.Windows.Forms.ToolStripStatusLabel();
            this.StatusStripSchedule = new System.Windows.Forms.ToolStripStatusLabel();
            this.tmrServiceHeartbeat = new System.Windows.Forms.Timer(this.components);
            this.ImageList1 = new System.Windows.Forms.ImageList(this.components);
            this.lblJobTimeout = new System.Windows.Forms.Label();
            this.AddFolder = new System.Windows.Forms.Button();
            this.gbConfigFile.SuspendLayout();
            this.gbServiceAccount.SuspendLayout();
            this.gbScheduleInterval.SuspendLayout();
            this.gbServiceControl.SuspendLayout();
            this.gbScheduleTime.SuspendLayout();
            this.gbLogLevel.SuspendLayout();
            this.gbCommandLine.SuspendLayout();
            this.gbAdmin.SuspendLayout();
            this.StatusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbConfigFile
            // 
            this.gbConfigFile.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.gbConfigFile.Controls.Add(this.AddFolder);
            this.gbConfigFile.Controls.Add(this.cmdRestartJob);
            this.gbConfigFile.Controls.Add(this.cmdViewLog);
            this.gbConfigFile.Controls.Add(this.cmdStopJob);
            this.gbConfigFile.Controls.Add(this.ListViewJobFiles);
            this.gbConfigFile.Controls.Add(this.cmdRemoveJobFile);
            this.gbConfigFile.Controls.Add(this.cmdAddJobFile);
            this.gbConfigFile.Location = new System.Drawing.Point(7, 73);
            this.gbConfigFile.Name = "gbConfigFile";
            this.gbConfigFile.Size = new System.Drawing.Size(660, 390);
            this.gbConfigFile.TabIndex = 6;
            this.gbConfigFile.TabStop = false;
            this.gbConfigFile.Text = "Job Configuration Files";
            this.ToolTip1.SetToolTip(this.gbConfigFile, "Step 2 - Add job configuration files and configure settings");
            // 
            // cmdRestartJob
            // 
            this.cmdRestartJob.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.cmdRestartJob.Image = ((System.Drawing.Image)(resources.GetObject("cmdRestartJob.Image")));
            this.cmdRestartJob.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdRestartJob.Location = new System.Drawing.Point(444, 350);
            this.cmdRestartJob.Name = "cmdRestartJob";
            this.cmdRestartJob.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.cmdRestartJob.Size = new System.Drawing.Size(95, 30);
            this.cmdRestartJob.TabIndex = 10;
            this.cmdRestartJob.Text = "R&estart";
            this.ToolTip1.SetToolTip(this.cmdRestartJob, "Restart a paused job");
            this.cmdRestartJob.UseVisualStyleBackColor = true;
            this.cmdRestartJob.Click += new System.EventHandler(this.cmdRestartJob_Click);
            // 
            // cmdViewLog
            // 
            this.cmdViewLog.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.cmdViewLog.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdViewLog.Location = new System.Drawing.Point(552, 350);
            this.cmdViewLog.Name = "cmdViewLog";
            this.cmdViewLog.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.cmdViewLog.Size = new System.Drawing.Size(95, 30);
            this.cmdViewLog.TabIndex = 11;
            this.cmdViewLog.Text = "View &Log";
            this.ToolTip1.SetToolTip(this.cmdViewLog, "Watch this job's log while it runs");
            this.cmdViewLog.UseVisualStyleBackColor = true;
            this.cmdViewLog.Click += new System.EventHandler(this.cmdViewLog_Click);
            // 
            // cmdStopJob
            // 
            this.cmdStopJob.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.cmdStopJob.Image = ((System.Drawing.Image)(resources.GetObject("cmdStopJob.Image")));
            this.cmdStopJob.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdStopJob.Location = new System.Drawing.Point(336, 350);
            this.cmdStopJob.Name = "cmdStopJob";
            this.cmdStopJob.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.cmdStopJob.Size = new System.Drawing.Size(95, 30);
            this.cmdStopJob.TabIndex = 9;
            this.cmdStopJob.Text = "&Pause";
            this.ToolTip1.SetToolTip(this.cmdStopJob, "Select a job you wold like to stop from server processing. Job status will be upd" +
        "ated shortly");
            this.cmdStopJob.UseVisualStyleBackColor = true;
            this.cmdStopJob.Click += new System.EventHandler(this.cmdStopJob_Click);
            // 
            // ListViewJobFiles
            // 
            this.ListViewJobFiles.AllowDrop = true;
            this.ListViewJobFiles.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.ListViewJobFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnJobStatus,
            this.ColumnJobFilePath,
            this.ColumnJobName,
            this.ColumnJobStep,
            this.ColumnJobBatch,
            this.ColumnJobLastRun,
            this.ColumnJobPID});
            this.ListViewJobFiles.FullRowSelect = true;
            this.ListViewJobFiles.GridLines = true;
            this.ListViewJobFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.ListViewJobFiles.HideSelection = false;
            this.ListViewJobFiles.Location = new System.Drawing.Point(12, 20);
            this.ListViewJobFiles.MultiSelect = false;
            this.ListViewJobFiles.Name = "ListViewJobFiles";
            this.ListViewJobFiles.Size = new System.Drawing.Size(636, 324);
            this.ListViewJobFiles.TabIndex = 6;
            this.ToolTip1.SetToolTip(this.ListViewJobFiles, "Select a job from the list to configure settings and schedule");
            this.ListViewJobFiles.UseCompatibleStateImageBehavior = false;
            this.ListViewJobFiles.View = System.Windows.Forms.View.Details;
            this.ListViewJobFiles.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ListViewJobFiles_ItemDrag);
            this.ListViewJobFiles.SelectedIndexChanged += new System.EventHandler(this.ListViewJobFiles_SelectedIndexChanged);
            this.ListViewJobFiles.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListViewJobFiles_DragDrop);
            this.ListViewJobFiles.DragEnter += new System.Windows.Forms.DragEventHandler(this.ListViewJobFiles_DragEnter);
            this.ListViewJobFiles.DragOver += new System.Windows.Forms.DragEventHandler(this.ListViewJobFiles_DragOver);
            // 
            // ColumnJobStatus
            // 
            this.ColumnJobStatus.Text = "Status";
            // 
            // ColumnJobFilePath
            // 
            this.ColumnJobFilePath.Text = "Folder";
            this.ColumnJobFilePath.Width = 200;
            // 
            // ColumnJobName
            // 
            this.ColumnJobName.Text = "Job";
            this.ColumnJobName.Width = 150;
            // 
            // ColumnJobStep
            // 
            this.ColumnJobStep.Text = "Step";
            // 
            // ColumnJobBatch
            // 
            this.ColumnJobBatch.Text = "Last Batch";
            this.ColumnJobBatch.Width = 150;
            // 
            // ColumnJobLastRun
            // 
            this.ColumnJobLastRun.Text = "Last Run";
            this.ColumnJobLastRun.Width = 90;
            // 
            // ColumnJobPID
            // 
            this.ColumnJobPID.Text = "PID";
            this.ColumnJobPID.Width = 50;
            // 
            // cmdRemoveJobFile
            // 
            this.cmdRemoveJobFile.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.cmdRemoveJobFile.Image = My.Resources.Resources.delete;
            this.cmdRemoveJobFile.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdRemoveJobFile.Location = new System.Drawing.Point(228, 350);
            this.cmdRemoveJobFile.Name = "cmdRemoveJobFile";
            this.cmdRemoveJobFile.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.cmdRemoveJobFile.Size = new System.Drawing.Size(95, 30);
            this.cmdRemoveJobFile.TabIndex = 8;
            this.cmdRemoveJobFile.Text = "&Remove";
            this.ToolTip1.SetToolTip(this.cmdRemoveJobFile, "Remove the job from the list. All settings will be discarded");
            this.cmdRemoveJobFile.UseVisualStyleBackColor = true;
            this.cmdRemoveJobFile.Click += new System.EventHandler(this.cmdRemoveJobFile_Click);
            // 
            // cmdAddJobFile
            // 
            this.cmdAddJobFile.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.cmdAddJobFile.Image = ((System.Drawing.Image)(resources.GetObject("cmdAddJobFile.Image")));
            this.cmdAddJobFile.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdAddJobFile.Location = new System.Drawing.Point(12, 350);
            this.cmdAddJobFile.Name = "cmdAddJobFile";
            this.cmdAddJobFile.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.cmdAddJobFile.Size = new System.Drawing.Size(95, 30);
            this.cmdAddJobFile.TabIndex = 7;
            this.cmdAddJobFile.Tag = "";
            this.cmdAddJobFile.Text = "&Add Job";
            this.ToolTip1.SetToolTip(this.cmdAddJobFile, "Add a job file or folder to the list to schedule automatic execution");
            this.cmdAddJobFile.UseVisualStyleBackColor = true;
            this.cmdAddJobFile.Click += new System.EventHandler(this.cmdBrowse_Click);
            // 
            // gbServiceAccount
            // 
            this.gbServiceAccount.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.gbServiceAccount.Controls.Add(this.cmdWebService);
            this.gbServiceAccount.Controls.Add(this.cmdSystemServices);
            this.gbServiceAccount.Controls.Add(this.cmdServiceInstall);
            this.gbServiceAccount.Controls.Add(this.cmdServiceUninstall);
            this.gbServiceAccount.Controls.Add(this.ddlServiceAccount);
            this.gbServiceAccount.Location = new System.Drawing.Point(114, 5);
            this.gbServiceAccount.Name = "gbServiceAccount";
            this.gbServiceAccount.Size = new System.Drawing.Size(447, 65);
            this.gbServiceAccount.TabIndex = 3;
            this.gbServiceAccount.TabStop = false;
            this.gbServiceAccount.Text = "Configure Service Account && Install";
            this.ToolTip1.SetToolTip(this.gbServiceAccount, "Step 1 - Configure service account and install service");
            // 
            // cmdWebService
            // 
            this.cmdWebService.Image = My.Resources.Resources.drive_web;
            this.cmdWebService.Location = new System.Drawing.Point(309, 22);
            this.cmdWebService.Name = "cmdWebService";
            this.cmdWebService.Size = new System.Drawing.Size(30, 30);
            this.cmdWebService.TabIndex = 7;
            this.ToolTip1.SetToolTip(this.cmdWebService, "Add Web Service");
            this.cmdWebService.UseVisualStyleBackColor = true;
            this.cmdWebService.Click += new System.EventHandler(this.cmdWebService_Click);
            // 
            // cmdSystemServices
            // 
            this.cmdSystemServices.Image = My.Resources.Resources.cog;
            this.cmdSystemServices.Location = new System.Drawing.Point(273, 22);
            this.cmdSystemServices.Name = "cmdSystemServices";
            this.cmdSystemServices.Size = new System.Drawing.Size(30, 30);
            this.cmdSystemServices.TabIndex = 6;
            this.ToolTip1.SetToolTip(this.cmdSystemServices, "Opens \"Windows\" Services Manager");
            this.cmdSystemServices.UseVisualStyleBackColor = true;
            this.cmdSystemServices.Click += new System.EventHandler(this.cmdSystemServices_Click);
            // 
            // cmdServiceInstall
            // 
            this.cmdServiceInstall.Image = My.Resources.Resources.drive_add;
            this.cmdServiceInstall.Location = new System.Drawing.Point(201, 22);
            this.cmdServiceInstall.Name = "cmdServiceInstall";
            this.cmdServiceInstall.Size = new System.Drawing.Size(30, 30);
            this.cmdServiceInstall.TabIndex = 4;
            this.ToolTip1.SetToolTip(this.cmdServiceInstall, "Install Service after you have configured service user account");
            this.cmdServiceInstall.UseVisualStyleBackColor = true;
            this.cmdServiceInstall.Click += new System.EventHandler(this.cmdServiceInstall_Click);
            // 
            // cmdServiceUninstall
            // 
            this.cmdServiceUninstall.Image = My.Resources.Resources.drive_delete;
            this.cmdServiceUninstall.Location = new System.Drawing.Point(237, 22);
            this.cmdServiceUninstall.Name = "cmdServiceUninstall";
            this.cmdServiceUninstall.Size = new System.Drawing.Size(30, 30);
            this.cmdServiceUninstall.TabIndex = 5;
            this.ToolTip1.SetToolTip(this.cmdServiceUninstall, "Remove Service completely from this computer. Required to change Service Account");
            this.cmdServiceUninstall.UseVisualStyleBackColor = true;
            this.cmdServiceUninstall.Click += new System.EventHandler(this.cmdServiceUninstall_Click);
            // 
            // ddlServiceAccount
            // 
            this.ddlServiceAccount.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.ddlServiceAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlServiceAccount.FormattingEnabled = true;
            this.ddlServiceAccount.ItemHeight = 18;
            this.ddlServiceAccount.Items.AddRange(new object[] {
            "System",
            "User"});
            this.ddlServiceAccount.Location = new System.Drawing.Point(16, 25);
            this.ddlServiceAccount.Name = "ddlServiceAccount";
            this.ddlServiceAccount.Size = new System.Drawing.Size(179, 24);
            this.ddlServiceAccount.TabIndex = 3;
            this.ToolTip1.SetToolTip(this.ddlServiceAccount, "Selected account must have permission to read Input folder and write Output, Log" +
        " and Backup folders. System accounts cannot access network shares. Network paths" +
        " must use UNC format.");
            this.ddlServiceAccount.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ddlServiceAccount_DrawItem);
            // 
            // gbScheduleInterval
            // 
            this.gbScheduleInterval.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.gbScheduleInterval.Controls.Add(this.rbInterval);
            this.gbScheduleInterval.Controls.Add(this.lblDailyFrequency);
            this.gbScheduleInterval.Controls.Add(this.ddlDailyUnits);
            this.gbScheduleInterval.Controls.Add(this.txtDailyValue);
            this.gbScheduleInterval.Location = new System.Drawing.Point(673, 73);
            this.gbScheduleInterval.Name = "gbScheduleInterval";
            this.gbScheduleInterval.Size = new System.Drawing.Size(291, 70);
            this.gbScheduleInterval.TabIndex = 10;
            this.gbScheduleInterval.TabStop = false;
            this.gbScheduleInterval.Text = "Run on a Timed Interval";
            this.ToolTip1.SetToolTip(this.gbScheduleInterval, "3 - Configure job schedule");
            // 
            // rbInterval
            // 
            this.rbInterval.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.rbInterval.AutoSize = true;
            this.rbInterval.Location = new System.Drawing.Point(14, 40);
            this.rbInterval.Name = "rbInterval";
            this.rbInterval.Size = new System.Drawing.Size(14, 13);
            this.rbInterval.TabIndex = 10;
            this.rbInterval.TabStop = true;
            this.rbInterval.UseVisualStyleBackColor = true;
            this.rbInterval.CheckedChanged += new System.EventHandler(this.rbInterval_CheckedChanged);
            // 
            // lblDailyFrequency
            // 
            this.lblDailyFrequency.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lblDailyFrequency.AutoSize = true;
            this.lblDailyFrequency.Location = new System.Drawing.Point(35, 22);
            this.lblDailyFrequency.Name = "lblDailyFrequency";
            this.lblDailyFrequency.Size = new System.Drawing.Size(135, 13);
            this.lblDailyFrequency.TabIndex = 13;
            this.lblDailyFrequency.Text = "Check for New Files Every:";
            // 
            // ddlDailyUnits
            // 
            this.ddlDailyUnits.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.ddlDailyUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlDailyUnits.FormattingEnabled = true;
            this.ddlDailyUnits.Items.AddRange(new object[] {
            "Minutes",
            "Hours"});
            this.ddlDailyUnits.Location = new System.Drawing.Point(100, 37);
            this.ddlDailyUnits.Name = "ddlDailyUnits";
            this.ddlDailyUnits.Size = new System.Drawing.Size(86, 21);
            this.ddlDailyUnits.TabIndex = 12;
            this.ToolTip1.SetToolTip(this.ddlDailyUnits, "Select Minutes or Hours for timer interval");
            this.ddlDailyUnits.SelectedIndexChanged += new System.EventHandler(this.ddlDailyUnits_SelectedIndexChanged);
            // 
            // txtDailyValue
            // 
            this.txtDailyValue.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.txtDailyValue.Location = new System.Drawing.Point(38, 37);
            this.txtDailyValue.Name = "txtDailyValue";
            this.txtDailyValue.Size = new System.Drawing.Size(58, 20);
            this.txtDailyValue.TabIndex = 11;
            this.txtDailyValue.Text = "5";
            this.ToolTip1.SetToolTip(this.txtDailyValue, "Run interval (minutes or hours) for constantly running jobs");
            this.txtDailyValue.TextChanged += new System.EventHandler(this.txtDailyValue_TextChanged);
            this.txtDailyValue.Validating += new System.ComponentModel.CancelEventHandler(this.txtDailyValue_Validating);
            // 
            // gbServiceControl
            // 
            this.gbServiceControl.Controls.Add(this.cmdServiceStop);
            this.gbServiceControl.Controls.Add(this.cmdServiceStart);
            this.gbServiceControl.Location = new System.Drawing.Point(7, 5);
            this.gbServiceControl.Name = "gbServiceControl";
            this.gbServiceControl.Size = new System.Drawing.Size(101, 65);
            this.gbServiceControl.TabIndex = 1;
            this.gbServiceControl.TabStop = false;
            this.gbServiceControl.Text = "Start/Stop";
            this.ToolTip1.SetToolTip(this.gbServiceControl, "7 - When all settings are configured, start the processing server");
            // 
            // cmdServiceStop
            // 
            this.cmdServiceStop.Image = My.Resources.Resources.control_stop_blue;
            this.cmdServiceStop.Location = new System.Drawing.Point(52, 22);
            this.cmdServiceStop.Name = "cmdServiceStop";
            this.cmdServiceStop.Size = new System.Drawing.Size(30, 30);
            this.cmdServiceStop.TabIndex = 2;
            this.ToolTip1.SetToolTip(this.cmdServiceStop, "Stop the service");
            this.cmdServiceStop.UseVisualStyleBackColor = true;
            this.cmdServiceStop.Click += new System.EventHandler(this.cmdServiceStop_Click);
            // 
            // cmdServiceStart
            // 
            this.cmdServiceStart.Image = My.Resources.Resources.control_play_blue;
            this.cmdServiceStart.Location = new System.Drawing.Point(16, 22);
            this.cmdServiceStart.Name = "cmdServiceStart";
            this.cmdServiceStart.Size = new System.Drawing.Size(30, 30);
            this.cmdServiceStart.TabIndex = 1;
            this.ToolTip1.SetToolTip(this.cmdServiceStart, "Start the service and enable processing for all jobs");
            this.cmdServiceStart.UseVisualStyleBackColor = true;
            this.cmdServiceStart.Click += new System.EventHandler(this.cmdServiceStart_Click);
            // 
            // ToolTip1
            // 
            this.ToolTip1.AutoPopDelay = 5000;
            this.ToolTip1.InitialDelay = 500;
            this.ToolTip1.ReshowDelay = 500;
            this.ToolTip1.Tag = "";
            this.ToolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.ToolTip1.ToolTipTitle = "Information:";
            this.ToolTip1.UseAnimation = false;
            this.ToolTip1.UseFading = false;
            // 
            // gbScheduleTime
            // 
            this.gbScheduleTime.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.gbScheduleTime.Controls.Add(this.rbSchedule);
            this.gbScheduleTime.Controls.Add(this.lblStartTime);
            this.gbScheduleTime.Controls.Add(this.dtpStartTime);
            this.gbScheduleTime.Controls.Add(this.lblFrequency);
            this.gbScheduleTime.Controls.Add(this.lblStartDate);
            this.gbScheduleTime.Controls.Add(this.dtpStartDate);
            this.gbScheduleTime.Controls.Add(this.ddlFrequency);
            this.gbScheduleTime.Location = new System.Drawing.Point(673, 147);
            this.gbScheduleTime.Name = "gbScheduleTime";
            this.gbScheduleTime.Size = new System.Drawing.Size(291, 115);
            this.gbScheduleTime.TabIndex = 14;
            this.gbScheduleTime.TabStop = false;
            this.gbScheduleTime.Text = "Schedule a Time to Run";
            this.ToolTip1.SetToolTip(this.gbScheduleTime, "3 - Configure job schedule");
            // 
            // rbSchedule
            // 
            this.rbSchedule.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.rbSchedule.AutoSize = true;
            this.rbSchedule.Location = new System.Drawing.Point(14, 41);
            this.rbSchedule.Name = "rbSchedule";
            this.rbSchedule.Size = new System.Drawing.Size(14, 13);
            this.rbSchedule.TabIndex = 14;
            this.rbSchedule.TabStop = true;
            this.rbSchedule.UseVisualStyleBackColor = true;
            this.rbSchedule.CheckedChanged += new System.EventHandler(this.rbSchedule_CheckedChanged);
            // 
            // lblStartTime
            // 
            this.lblStartTime.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lblStartTime.AutoSize = true;
            this.lblStartTime.Location = new System.Drawing.Point(35, 22);
            this.lblStartTime.Name = "lblStartTime";
            this.lblStartTime.Size = new System.Drawing.Size(33, 13);
            this.lblStartTime.TabIndex = 15;
            this.lblStartTime.Text = "Time:";
            // 
            // dtpStartTime
            // 
            this.dtpStartTime.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpStartTime.Location = new System.Drawing.Point(38, 38);
            this.dtpStartTime.Name = "dtpStartTime";
            this.dtpStartTime.ShowUpDown = true;
            this.dtpStartTime.Size = new System.Drawing.Size(148, 20);
            this.dtpStartTime.TabIndex = 15;
            this.ToolTip1.SetToolTip(this.dtpStartTime, "Scheduled daily/weekly/monthly execution will occur at this time");
            this.dtpStartTime.ValueChanged += new System.EventHandler(this.dtpStartTime_ValueChanged);
            // 
            // lblFrequency
            // 
            this.lblFrequency.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lblFrequency.AutoSize = true;
            this.lblFrequency.Location = new System.Drawing.Point(189, 22);
            this.lblFrequency.Name = "lblFrequency";
            this.lblFrequency.Size = new System.Drawing.Size(60, 13);
            this.lblFrequency.TabIndex = 13;
            this.lblFrequency.Text = "Frequency:";
            // 
            // lblStartDate
            // 
            this.lblStartDate.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lblStartDate.AutoSize = true;
            this.lblStartDate.Location = new System.Drawing.Point(35, 66);
            this.lblStartDate.Name = "lblStartDate";
            this.lblStartDate.Size = new System.Drawing.Size(58, 13);
            this.lblStartDate.TabIndex = 12;
            this.lblStartDate.Text = "Start Date:";
            // 
            // dtpStartDate
            // 
            this.dtpStartDate.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.dtpStartDate.Location = new System.Drawing.Point(38, 82);
            this.dtpStartDate.Name = "dtpStartDate";
            this.dtpStartDate.Size = new System.Drawing.Size(240, 20);
            this.dtpStartDate.TabIndex = 17;
            this.ToolTip1.SetToolTip(this.dtpStartDate, "Date to start next processing job");
            this.dtpStartDate.ValueChanged += new System.EventHandler(this.dtpStartDate_ValueChanged);
            // 
            // ddlFrequency
            // 
            this.ddlFrequency.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.ddlFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlFrequency.FormattingEnabled = true;
            this.ddlFrequency.Items.AddRange(new object[] {
            "Hourly",
            "Daily",
            "Mon - Fri",
            "Weekly",
            "Monthly"});
            this.ddlFrequency.Location = new System.Drawing.Point(192, 38);
            this.ddlFrequency.Name = "ddlFrequency";
            this.ddlFrequency.Size = new System.Drawing.Size(86, 21);
            this.ddlFrequency.TabIndex = 16;
            this.ToolTip1.SetToolTip(this.ddlFrequency, "How often should this job execute?");
            this.ddlFrequency.SelectedIndexChanged += new System.EventHandler(this.ddlFrequency_SelectedIndexChanged);
            // 
            // gbLogLevel
            // 
            this.gbLogLevel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.gbLogLevel.Controls.Add(this.ddlLogLevel);
            this.gbLogLevel.Location = new System.Drawing.Point(673, 292);
            this.gbLogLevel.Name = "gbLogLevel";
            this.gbLogLevel.Size = new System.Drawing.Size(291, 62);
            this.gbLogLevel.TabIndex = 17;
            this.gbLogLevel.TabStop = false;
            this.gbLogLevel.Text = "Log Detail";
            this.ToolTip1.SetToolTip(this.gbLogLevel, "How much detail this job should write to its log");
            // 
            // ddlLogLevel
            // 
            this.ddlLogLevel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.ddlLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlLogLevel.FormattingEnabled = true;
            this.ddlLogLevel.Location = new System.Drawing.Point(14, 25);
            this.ddlLogLevel.Name = "ddlLogLevel";
            this.ddlLogLevel.Size = new System.Drawing.Size(264, 21);
            this.ddlLogLevel.TabIndex = 17;
            this.ToolTip1.SetToolTip(this.ddlLogLevel, "None, Errors, Warnings, Information or Verbose - the same scale every application" +
        " here uses");
            // 
            // gbCommandLine
            // 
            this.gbCommandLine.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.gbCommandLine.Controls.Add(this.txtCmdArguments);
            this.gbCommandLine.Location = new System.Drawing.Point(673, 354);
            this.gbCommandLine.Name = "gbCommandLine";
            this.gbCommandLine.Size = new System.Drawing.Size(291, 62);
            this.gbCommandLine.TabIndex = 18;
            this.gbCommandLine.TabStop = false;
            this.gbCommandLine.Text = "Command Line Arguments";
            this.ToolTip1.SetToolTip(this.gbCommandLine, "4 - Configure additional command line parameters");
            // 
            // txtCmdArguments
            // 
            this.txtCmdArguments.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.txtCmdArguments.Location = new System.Drawing.Point(14, 27);
            this.txtCmdArguments.Name = "txtCmdArguments";
            this.txtCmdArguments.Size = new System.Drawing.Size(264, 20);
            this.txtCmdArguments.TabIndex = 18;
            this.ToolTip1.SetToolTip(this.txtCmdArguments, "Additional command line arguments to pass to job file. Use to pre-set index value" +
        "s, enable logging or override job settings.");
            // 
            // gbAdmin
            // 
            this.gbAdmin.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.gbAdmin.Controls.Add(this.cbExtendedLogs);
            this.gbAdmin.Controls.Add(this.cmdEmail);
            this.gbAdmin.Location = new System.Drawing.Point(673, 5);
            this.gbAdmin.Name = "gbAdmin";
            this.gbAdmin.Size = new System.Drawing.Size(291, 65);
            this.gbAdmin.TabIndex = 9;
            this.gbAdmin.TabStop = false;
            this.gbAdmin.Text = "Administration";
            this.ToolTip1.SetToolTip(this.gbAdmin, "6 - Configure notification settings");
            // 
            // cbExtendedLogs
            // 
            this.cbExtendedLogs.Location = new System.Drawing.Point(192, 17);
            this.cbExtendedLogs.Name = "cbExtendedLogs";
            this.cbExtendedLogs.Size = new System.Drawing.Size(86, 37);
            this.cbExtendedLogs.TabIndex = 9;
            this.cbExtendedLogs.Text = "E&xtended Logging";
            this.ToolTip1.SetToolTip(this.cbExtendedLogs, "Check to include extended processing data to Application Event Log. Errors are al" +
        "ways logged.");
            this.cbExtendedLogs.UseVisualStyleBackColor = true;
            // 
            // cmdEmail
            // 
            this.cmdEmail.Image = My.Resources.Resources.email;
            this.cmdEmail.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdEmail.Location = new System.Drawing.Point(16, 22);
            this.cmdEmail.Name = "cmdEmail";
            this.cmdEmail.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.cmdEmail.Size = new System.Drawing.Size(160, 30);
            this.cmdEmail.TabIndex = 8;
            this.cmdEmail.Tag = "";
            this.cmdEmail.Text = "E&mail Notifications";
            this.ToolTip1.SetToolTip(this.cmdEmail, "Send SMTP email notifications to administrators when a process fails");
            this.cmdEmail.UseVisualStyleBackColor = true;
            this.cmdEmail.Click += new System.EventHandler(this.cmdEmail_Click);
            // 
            // cmdSaveChanges
            // 
            this.cmdSaveChanges.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.cmdSaveChanges.Image = My.Resources.Resources.accept;
            this.cmdSaveChanges.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmdSaveChanges.Location = new System.Drawing.Point(679, 423);
            this.cmdSaveChanges.Name = "cmdSaveChanges";
            this.cmdSaveChanges.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.cmdSaveChanges.Size = new System.Drawing.Size(279, 30);
            this.cmdSaveChanges.TabIndex = 22;
            this.cmdSaveChanges.Text = "&Save Changes";
            this.ToolTip1.SetToolTip(this.cmdSaveChanges, "Save changes to service settings and restart service");
            this.cmdSaveChanges.UseVisualStyleBackColor = true;
            this.cmdSaveChanges.Click += new System.EventHandler(this.cmdSaveChanges_Click);
            // 
            // txtJobTimeout
            // 
            this.txtJobTimeout.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.txtJobTimeout.Location = new System.Drawing.Point(901, 268);
            this.txtJobTimeout.MaxLength = 3;
            this.txtJobTimeout.Name = "txtJobTimeout";
            this.txtJobTimeout.Size = new System.Drawing.Size(50, 20);
            this.txtJobTimeout.TabIndex = 24;
            this.ToolTip1.SetToolTip(this.txtJobTimeout, "Job Delay in minutes");
            this.txtJobTimeout.Validating += new System.ComponentModel.CancelEventHandler(this.txtJobTimeout_Validating);
            // 
            // StatusStrip1
            // 
            this.StatusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusStripService,
            this.StatusStripSchedule});
            this.StatusStrip1.Location = new System.Drawing.Point(0, 411);
            this.StatusStrip1.Name = "StatusStrip1";
            this.StatusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.StatusStrip1.Size = new System.Drawing.Size(972, 22);
            this.StatusStrip1.TabIndex = 12;
            this.StatusStrip1.Text = "StatusStrip1";
            // 
            // StatusStripService
            // 
            this.StatusStripService.AutoSize = false;
            this.StatusStripService.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.StatusStripService.Name = "StatusStripService";
            this.StatusStripService.Size = new System.Drawing.Size(320, 17);
            this.StatusStripService.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.StatusStripService.ToolTipText = "Current Service Status";
            // 
            // StatusStripSchedule
            // 
            this.StatusStripSchedule.AutoSize = false;
            this.StatusStripSchedule.Name = "StatusStripSchedule";
            this.StatusStripSchedule.Size = new System.Drawing.Size(320, 17);
            // 
            // tmrServiceHeartbeat
            // 
            this.tmrServiceHeartbeat.Interval = 750;
            this.tmrServiceHeartbeat.Tick += new System.EventHandler(this.tmrServiceHeartbeat_Tick);
            // 
            // ImageList1
            // 
            this.ImageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ImageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.ImageList1.TransparentColor = Color.Transparent;
            // 
            // lblJobTimeout
            // 
            this.lblJobTimeout.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.lblJobTimeout.AutoSize = true;
            this.lblJobTimeout.Location = new System.Drawing.Point(827, 271);
            this.lblJobTimeout.Name = "lblJobTimeout";
            this.lblJobTimeout.Size = new System.Drawing.Size(68, 13);
            this.lblJobTimeout.TabIndex = 25;
            this.lblJobTimeout.Text = "Job Timeout:";
            // 
            // AddFolder
            // 
            this.AddFolder.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.AddFolder.Image = ((System.Drawing.Image)(resources.GetObject("AddFolder.Image")));
            this.AddFolder.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AddFolder.Location = new System.Drawing.Point(120, 350);
            this.AddFolder.Name = "AddFolder";
            this.AddFolder.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.AddFolder.Size = new System.Drawing.Size(95, 30);
            this.AddFolder.TabIndex = 11;
            this.AddFolder.Tag = "";
            this.AddFolder.Text = "&Folder";
            this.ToolTip1.SetToolTip(this.AddFolder, "Add a job file or folder to the list to schedule automatic execution");
            this.AddFolder.UseVisualStyleBackColor = true;
            this.AddFolder.Click += new System.EventHandler(this.AddFolder_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(972, 495);
            this.Controls.Add(this.lblJobTimeout);
            this.Controls.Add(this.txtJobTimeout);
            this.Controls.Add(this.cmdSaveChanges);
            this.Controls.Add(this.gbAdmin);
            this.Controls.Add(this.gbLogLevel);
            this.Controls.Add(this.gbCommandLine);
            this.Controls.Add(this.gbScheduleTime);
            this.Controls.Add(this.StatusStrip1);
            this.Controls.Add(this.gbScheduleInterval);
            this.Controls.Add(this.gbServiceAccount);
            this.Controls.Add(this.gbConfigFile);
            this.Controls.Add(this.gbServiceControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(906, 522);
            this.Name = "FormMain";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Service Control and Options";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.gbConfigFile.ResumeLayout(false);
            this.gbServiceAccount.ResumeLayout(false);
            this.gbScheduleInterval.ResumeLayout(false);
            this.gbScheduleInterval.PerformLayout();
            this.gbServiceControl.ResumeLayout(false);
            this.gbScheduleTime.ResumeLayout(false);
            this.gbScheduleTime.PerformLayout();
            this.gbLogLevel.ResumeLayout(false);
            this.gbCommandLine.ResumeLayout(false);
            this.gbCommandLine.PerformLayout();
            this.gbAdmin.ResumeLayout(false);
            this.StatusStrip1.ResumeLayout(false);
            this.StatusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// Set by the Stop button and cleared by ServiceStatusUpdate once the service reports
        /// NotRunning. While it is true and the service still reports Running, the Stop button
        /// stays disabled and the status bar shows the stopping message instead of "Running".
        /// </summary>
        public bool ServiceStopRequested;
        internal System.Windows.Forms.GroupBox gbConfigFile;
        internal System.Windows.Forms.GroupBox gbServiceAccount;
        internal System.Windows.Forms.GroupBox gbScheduleInterval;
        internal System.Windows.Forms.Button cmdAddJobFile;
        internal System.Windows.Forms.GroupBox gbServiceControl;
        internal System.Windows.Forms.Button cmdServiceStart;
        internal System.Windows.Forms.Button cmdServiceStop;
        internal System.Windows.Forms.ToolTip ToolTip1;
        internal System.Windows.Forms.Button cmdRemoveJobFile;
        internal System.Windows.Forms.ComboBox ddlDailyUnits;
        internal System.Windows.Forms.TextBox txtDailyValue;
        internal System.Windows.Forms.Timer tmrServiceHeartbeat;
        internal System.Windows.Forms.StatusStrip StatusStrip1;
        internal System.Windows.Forms.ToolStripStatusLabel StatusStripService;
        internal System.Windows.Forms.ComboBox ddlServiceAccount;
        internal System.Windows.Forms.ImageList ImageList1;
        internal System.Windows.Forms.ListView ListViewJobFiles;
        internal System.Windows.Forms.ColumnHeader ColumnJobStatus;
        internal System.Windows.Forms.ColumnHeader ColumnJobFilePath;
        internal System.Windows.Forms.GroupBox gbScheduleTime;
        internal System.Windows.Forms.Label lblStartTime;
        internal System.Windows.Forms.DateTimePicker dtpStartTime;
        internal System.Windows.Forms.Label lblFrequency;
        internal System.Windows.Forms.Label lblStartDate;
        internal System.Windows.Forms.DateTimePicker dtpStartDate;
        internal System.Windows.Forms.ComboBox ddlFrequency;
        internal System.Windows.Forms.RadioButton rbInterval;
        internal System.Windows.Forms.Label lblDailyFrequency;
        internal System.Windows.Forms.RadioButton rbSchedule;
        internal System.Windows.Forms.GroupBox gbCommandLine;
        internal System.Windows.Forms.TextBox txtCmdArguments;
        internal System.Windows.Forms.GroupBox gbAdmin;
        internal System.Windows.Forms.CheckBox cbExtendedLogs;
        internal System.Windows.Forms.Button cmdEmail;
        internal System.Windows.Forms.Button cmdServiceInstall;
        internal System.Windows.Forms.Button cmdServiceUninstall;
        internal System.Windows.Forms.ToolStripStatusLabel StatusStripSchedule;
        internal System.Windows.Forms.ColumnHeader ColumnJobLastRun;
        internal System.Windows.Forms.ColumnHeader ColumnJobPID;
        internal System.Windows.Forms.ColumnHeader ColumnJobStep;
        internal System.Windows.Forms.ColumnHeader ColumnJobBatch;
        internal System.Windows.Forms.Button cmdRestartJob;
        internal System.Windows.Forms.Button cmdViewLog;
        internal System.Windows.Forms.GroupBox gbLogLevel;
        internal System.Windows.Forms.ComboBox ddlLogLevel;
        internal System.Windows.Forms.Button cmdStopJob;
        internal System.Windows.Forms.Button cmdSystemServices;
        internal System.Windows.Forms.Button cmdWebService;
        internal System.Windows.Forms.Button cmdSaveChanges;
        internal System.Windows.Forms.Label lblJobTimeout;
        internal System.Windows.Forms.TextBox txtJobTimeout;
        private System.Windows.Forms.ColumnHeader ColumnJobName;
        internal System.Windows.Forms.Button AddFolder;

        /// <summary>
        /// Web service URL from the WebService registry value; empty means none is configured. The
        /// Start button uses empty as "no web service" both when it skips the availability check
        /// and when it warns that there is nothing to do.
        /// </summary>
        private string sWebURL = "";
        /// <summary>
        /// Polling interval shown in and taken back from the web service dialog. It starts at 5,
        /// the same number the install button writes to PollingInterval, and is replaced from the
        /// registry in Load when that value exists.
        /// </summary>
        private int iPollingInterval = 5;

        /// <summary>
        /// Pauses the selected job by writing RunState Paused for the path in the Folder column
        /// (sub-item 1). Only the registry value changes here; the row's Status text follows on a
        /// later heartbeat tick through GetJobStatus.
        /// </summary>
        private void cmdStopJob_Click(object sender, System.EventArgs e)
        {
            if (ListViewJobFiles.SelectedItems.Count > 0)
            {
                // SetRunState returns false when the path is neither an existing file nor an
                // existing folder, or when the registry write throws. Either case leaves every
                // button as it was.
                if (SetRunState(ListViewJobFiles.SelectedItems[0].SubItems[1].Text, ModuleMain.RunState.Paused) == false)
                {
                    MessageBox.Show("Error stopping job!", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // After a pause the settings controls are opened for editing and Restart and Save
                // become available, while Pause itself is greyed until a different row is
                // selected.
                cmdStopJob.Enabled = false;
                ButtonsSettingsEnable();
                cmdRestartJob.Enabled = true;
                cmdSaveChanges.Enabled = true;
            }
            else
            {
                MessageBox.Show("Please select job from the list!", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdRestartJob_Click(object sender, System.EventArgs e)
        {
            RestartJob();
        }

        /// <summary>
        /// Shared by the Restart button and by the Save Changes prompt. It writes RunState Started
        /// for the selected row's path and then clears the selection.
        /// </summary>
        private void RestartJob()
        {
            if (ListViewJobFiles.SelectedItems.Count != 0)
            {
                if (SetRunState(ListViewJobFiles.SelectedItems[0].SubItems[1].Text, ModuleMain.RunState.Started) == false)
                {
                    MessageBox.Show("Error starting job!", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                cmdRestartJob.Enabled = false;
                // Clearing the selection raises SelectedIndexChanged with no item selected, and
                // that handler's empty branch disables the settings controls and the job buttons
                // and blanks the schedule text.
                ListViewJobFiles.SelectedItems.Clear();
            }
            else
            {
                MessageBox.Show("Please select job from the list!", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the log viewer for the selected job, or brings its existing viewer forward.
        /// The viewer is a live window - it tails the job's log while the job runs.
        /// </summary>
        private void cmdViewLog_Click(object sender, System.EventArgs e)
        {
            if (ListViewJobFiles.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select job from the list!", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The path is the key for the viewer table below, so a job keeps at most one open
            // viewer however many times the button is pressed.
            var jobPath = ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim();
            var jobName = ListViewJobFiles.SelectedItems[0].SubItems[2].Text.Trim();
            // A blank Job column falls back to the file name without extension, for example
            // C:\Jobs\Invoices.sic gives the title name Invoices.
            if (string.IsNullOrEmpty(jobName)) jobName = System.IO.Path.GetFileNameWithoutExtension(jobPath);

            FormJobLog existing;
            // The IsDisposed test covers an entry whose window is already gone; in that case a new
            // viewer is created and replaces the stale entry.
            if (_logWindows.TryGetValue(jobPath, out existing) && !existing.IsDisposed)
            {
                if (existing.WindowState == FormWindowState.Minimized) existing.WindowState = FormWindowState.Normal;
                existing.Activate();
                return;
            }

            var viewer = new FormJobLog(jobPath, jobName);
            // Removing the entry when the viewer closes lets the next click open a fresh window
            // rather than activate a closed one.
            viewer.FormClosed += (s, args) => _logWindows.Remove(jobPath);
            _logWindows[jobPath] = viewer;
            viewer.Show();
        }

        /// <summary>
        /// Open log viewers keyed by job path. The OrdinalIgnoreCase comparer makes C:\Jobs\A.sic
        /// and c:\jobs\a.sic the same key, matching how file paths compare on Windows.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, FormJobLog> _logWindows
            = new System.Collections.Generic.Dictionary<string, FormJobLog>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>Applies the Log Viewer button's icon, if one is available.</summary>
        private void ApplyViewLogIcon()
        {
            var icon = LogIcon.Small();
            if (icon != null) cmdViewLog.Image = icon;
        }

        /// <summary>
        /// Stores window size, position and six column widths in the user settings so Load can
        /// restore them; the Job column's width is not among them.
        /// </summary>
        private void FormMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            MySettingsProperty.Settings.Width = Width;
            MySettingsProperty.Settings.Height = Height;
            MySettingsProperty.Settings.StatusWidth = ColumnJobStatus.Width;
            MySettingsProperty.Settings.FilePathWidth = ColumnJobFilePath.Width;
            MySettingsProperty.Settings.StepWidth = ColumnJobStep.Width;
            MySettingsProperty.Settings.BatchWidth = ColumnJobBatch.Width;
            MySettingsProperty.Settings.LastRunWidth = ColumnJobLastRun.Width;
            MySettingsProperty.Settings.PIDWidth = ColumnJobPID.Width;
            MySettingsProperty.Settings.Left = Left;
            MySettingsProperty.Settings.Top = Top;

            // IsJobListSorted is set by a drag-and-drop reorder, so the Jobs key is rewritten only
            // when the user has actually moved a row.
            if (ModuleMain.IsJobListSorted)
            {
                SaveJobsOrder();
            }
        }

        /// <summary>
        /// Rewrites the Jobs key so its values follow the ListView's current row order. GetJobs
        /// adds rows in the order GetValueNames returns the names, so this is where a dragged order
        /// is stored for the next load.
        /// </summary>
        private void SaveJobsOrder()
        {
            // Save order of jobs in the Service settings

            try
            {
                using (var key = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(
                    "SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", true))
                {
                    // The subkey is deleted and recreated so no value from the old order is left
                    // behind before the values are written again in row order.
                    key.DeleteSubKey("Jobs");
                    key.CreateSubKey("Jobs");
                }

                // Opened writable a second time because the key was just recreated inside the
                // using block above.
                var jobsKey = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey(
                    "SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs", true);
                if (jobsKey == null)
                    return;

                foreach (ListViewItem item in ListViewJobFiles.Items)
                {
                    // Each value is named by the path's file name without extension and holds the
                    // full path, the same shape JobAddNew writes. Any exception in this method is
                    // swallowed, and closing goes on.
                    jobsKey.SetValue(Path.GetFileNameWithoutExtension(item.SubItems[1].Text), item.SubItems[1].Text);

                }
            }
            catch
            {
                // ignored
            }

        }

        /// <summary>
        /// Builds the form's starting state in a set order: registry options, the log level list,
        /// button states, OEM name and licence check, the service account icons, the heartbeat
        /// timer, the job list, the saved layout and finally the command-line switches.
        /// </summary>
        private void FormMain_Load(System.Object sender, System.EventArgs e)
        {
            // Change program logo if one is provided.

            if (File.Exists(My.MyProject.Application.Info.DirectoryPath + "\\Logo.ico"))
            {
                // A Logo.ico placed in the application folder replaces the designer's icon;
                // without that file the designer icon stays.
                this.Icon = new Icon(My.MyProject.Application.Info.DirectoryPath + "\\Logo.ico");
            }

            // Retrieve web service values
            if ((My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "WebService", null)) != null)
            {
                // The first GetValue with a null default only tests whether the value exists, so
                // sWebURL keeps its empty default when the service key lacks WebService.
                sWebURL = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "WebService", RegistryValueKind.String));
            }

            if ((My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "PollingInterval", null)) != null)
            {
                // A missing PollingInterval leaves the field at 5.
                iPollingInterval = Conversions.ToInteger(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "PollingInterval", RegistryValueKind.DWord));
            }

            if ((My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "DisplayRefreshRate", null)) != null)
            {
                int refreshRate;
                // A DisplayRefreshRate that does not parse as an integer counts as 1.
                if (int.TryParse(Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "DisplayRefreshRate", null)), out refreshRate) == false)
                {
                    refreshRate = 1;
                }
                // The value is in seconds: 3 gives a 3000 ms timer interval, and text that does
                // not parse gives 1000 ms. Zero or a negative number leaves the designer's 750 ms.
                // The install button writes 5, giving 5000 ms on the next start.
                if (refreshRate > 0)
                {
                    tmrServiceHeartbeat.Interval = refreshRate * 1000;
                }
            }

            // Log level combo

            ddlLogLevel.DataSource = new System.Collections.Generic.List<LogLevelChoice>(LogLevelChoice.All);
            // The list is bound to a copy of LogLevelChoice.All and starts on the None entry until
            // a job's own level is loaded by GetJobSettings.
            ddlLogLevel.SelectedItem = LogLevelChoice.For(DiagLevel.None);

            ApplyViewLogIcon();

            // Start Application

            ListViewJobFiles.InsertionMark.Color = System.Drawing.Color.Silver;

            // The first status pass runs before CheckServerLicense, while _serverLicensed still
            // has its initial true, so this pass does not hold Start back for the licence; later
            // timer ticks do.
            ServiceStatusUpdate();
            cmdStopJob.Enabled = false;
            cmdRestartJob.Enabled = false;
            cmdViewLog.Enabled = false;
            cmdSaveChanges.Enabled = false;
            cmdRemoveJobFile.Enabled = false;
            cmdAddJobFile.Enabled = false;
            AddFolder.Enabled = false;

            // Settings controls stay disabled until a row is selected, and SelectedIndexChanged
            // enables them according to the service state and the job's run state.
            ButtonsSettingsDisable();

            // OEM Custom Settings
            if ((My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\JalnoNix\\Registration", "OEMIndexName", null)) != null)
            {
                // When the registry has no OEM name, "JalnoNix" is used in captions and in the
                // fallback service file name.
                ModuleMain.strOEM = My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\JalnoNix\\Registration", "OEMIndexName", null).ToString();
            }
            else
            {
                // The same fallback name is used in message box captions and in the install
                // button's alternative service file name.
                ModuleMain.strOEM = "JalnoNix";
            }

            // The licence message names the product, so it comes once strOEM is known.
            CheckServerLicense();

            // The two images are added in the same order as the service account items, System then
            // User, because ddlServiceAccount_DrawItem picks an image by the item's index.
            ImageList1.Images.Add(Resources.shield);
            ImageList1.Images.Add(Resources.user);

            // Turns off the framework's check that raises an exception when a control is used from
            // a thread other than the one that created it.
            Control.CheckForIllegalCrossThreadCalls = false;

            // Index 0 selects Minutes in the units list and Hourly in the frequency list, which
            // gives UpdateFrequencyDisplay a defined text before any job is loaded.
            ddlDailyUnits.SelectedIndex = 0;
            ddlFrequency.SelectedIndex = 0;

            ButtonsSettingsDisable();

            // From here on ServiceStatusUpdate runs on every tick, at the interval chosen above.
            tmrServiceHeartbeat.Enabled = true;

            // Check for service account
            ModuleMain.ServiceAccountCheck();

            // Load default jobs in the ListView

            GetJobs();

            if (MySettingsProperty.Settings.Width > 0)
            {
                Width = MySettingsProperty.Settings.Width;
                // Width and height are centred on the primary screen's working area; for example a
                // 1920-pixel working area and a 972-pixel form give Left = (1920 - 972) / 2 = 474.
                // A saved Left or Top further down replaces the centred value.
                Left = (int)Math.Round((Screen.PrimaryScreen.WorkingArea.Width - Width) / 2d);
            }

            if (MySettingsProperty.Settings.Height > 0)
            {
                Height = MySettingsProperty.Settings.Height;
                Top = (int)Math.Round((Screen.PrimaryScreen.WorkingArea.Height - Height) / 2d);
            }

            if (MySettingsProperty.Settings.BatchWidth > 0)
                ColumnJobBatch.Width = MySettingsProperty.Settings.BatchWidth;

            if (MySettingsProperty.Settings.StatusWidth > 0)
                ColumnJobStatus.Width = MySettingsProperty.Settings.StatusWidth;

            if (MySettingsProperty.Settings.FilePathWidth > 0)
                ColumnJobFilePath.Width = MySettingsProperty.Settings.FilePathWidth;

            if (MySettingsProperty.Settings.StepWidth > 0)
                ColumnJobStep.Width = MySettingsProperty.Settings.StepWidth;

            if (MySettingsProperty.Settings.LastRunWidth > 0)
                ColumnJobLastRun.Width = MySettingsProperty.Settings.LastRunWidth;

            if (MySettingsProperty.Settings.PIDWidth > 0)
                ColumnJobPID.Width = MySettingsProperty.Settings.PIDWidth;

            // Only positive saved values are applied, so a saved Left or Top of 0 or less, such as
            // a window on a monitor left of the primary one, falls back to the centred position.
            if (MySettingsProperty.Settings.Left > 0)
                Left = MySettingsProperty.Settings.Left;

            if (MySettingsProperty.Settings.Top > 0)
                Top = MySettingsProperty.Settings.Top;

            int iStep = 0;
            try
            {
                iStep = 1;
                // GetValue returns the default when the value is missing but null when the key
                // itself is missing, so the ?? covers the second case and strPathInstall is always
                // a usable path.
                ModuleMain.strPathInstall = (My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\JalnoNix\\DefaultFolders", "Install", Application.StartupPath) ?? Application.StartupPath).ToString();


                // /u or -u uninstalls the service and /s or -s stops it, each closing the form
                // afterwards. Other arguments are ignored, and several switches are each acted on
                // in the order given.
                if (My.MyProject.Application.CommandLineArgs.Count > 0)
                {
                    for (int i = 0, loopTo = My.MyProject.Application.CommandLineArgs.Count - 1; i <= loopTo; i++)
                    {
                        switch (My.MyProject.Application.CommandLineArgs[i].ToString() ?? "")
                        {
                            case "/u":
                            case "-u":
                                {
                                    ModuleMain.ServiceUninstall();
                                    this.Close();
                                    break;
                                }

                            case "/s":
                            case "-s":
                                {
                                    ModuleMain.ServiceStop();
                                    this.Close();
                                    break;
                                }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // iStep is 1 by the time anything here can throw, so a failure is reported with
                // the prefix "1 - " before the exception message.
                MessageBox.Show(iStep + " - " + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>The selected log level, as the Diagnostics enum. Reached through the combo's bound choice.</summary>
        private Simple.FileFunctions.DiagLevel SelectedLogLevel
        {
            // Returns None when no LogLevelChoice is selected, which is the value written to the
            // registry if the list has no selection.
            get
            {
                var choice = ddlLogLevel.SelectedItem as Simple.FileFunctions.LogLevelChoice;
                return choice != null ? choice.Level : Simple.FileFunctions.DiagLevel.None;
            }
            // Selects the bound choice object that LogLevelChoice.For returns for the level.
            set { ddlLogLevel.SelectedItem = Simple.FileFunctions.LogLevelChoice.For(value); }
        }

        /// <summary>
        /// Maps a stored log level - by name - back to the enum.
        /// Unknown or empty falls back to None.
        /// </summary>
        private static Simple.FileFunctions.DiagLevel ParseLogLevel(string stored)
        {
            // Blank or whitespace-only text gives None without a parse attempt.
            if (string.IsNullOrWhiteSpace(stored))
                return Simple.FileFunctions.DiagLevel.None;

            Simple.FileFunctions.DiagLevel parsed;
            // Enum.TryParse also accepts plain numbers, so IsDefined is needed to reject a number
            // with no named member; such a number, like any unknown name, comes back as None.
            // Names match without regard to case, for example "none" gives None.
            if (System.Enum.TryParse(stored.Trim(), ignoreCase: true, out parsed) &&
                System.Enum.IsDefined(typeof(Simple.FileFunctions.DiagLevel), parsed))
                return parsed;

            return Simple.FileFunctions.DiagLevel.None;
        }

        /// <summary>
        /// The account list is owner-drawn, so this handler paints each entry as an icon from
        /// ImageList1 followed by its text.
        /// </summary>
        private void ddlServiceAccount_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // The framework calls this with index -1 when there is no item to draw, which would be
            // out of range for both the image list and Items.
            if (e.Index < 0)
                return;
            // The icon is drawn 2 pixels in from the left edge, and the text starts 18 pixels in,
            // just past the 16-pixel icon.
            e.Graphics.DrawImage(ImageList1.Images[e.Index], e.Bounds.Left + 2, e.Bounds.Top);
            e.Graphics.DrawString(ddlServiceAccount.Items[e.Index].ToString(), ddlServiceAccount.Font, Brushes.Black, new RectangleF(e.Bounds.X + 18, e.Bounds.Y + 2, e.Bounds.Width, e.Bounds.Height));
        }

        private void cmdBrowse_Click(System.Object sender, System.EventArgs e)
        {
            AddJobs(false);
        }

        /// <summary>
        /// Adds one job from a file dialog. With folder true the chosen file's directory becomes
        /// the job: picking C:\Jobs\In\a.sic registers C:\Jobs\In. Either kind then goes through
        /// the duplicate check, a new ListView row, JobAddNew's registry defaults and a schedule
        /// text refresh.
        /// </summary>
        private void AddJobs(bool folder)
        {
            // Add new job file

            var dlgJobFile = new OpenFileDialog();
            // The dialog opens in the DefaultFolders Config folder; a missing value gives an empty
            // start folder.
            dlgJobFile.InitialDirectory = Conversions.ToString(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\JalnoNix\\DefaultFolders", "Config", ""));
            dlgJobFile.FilterIndex = 1;
            dlgJobFile.Filter = "Job Configuration Files (*.sic)|*.sic|All Files (*.*)|*.*";
            dlgJobFile.Title = "Job Configuration File";
            var result = dlgJobFile.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                string strJobConfigFile = dlgJobFile.FileName;
                if (folder)
                {
                    // A folder job is checked by ModuleMain.ConfirmFolderJobs and a single file by
                    // UnattendedJob.CanRun; in each case a rejection returns before anything is
                    // added.
                    strJobConfigFile = Path.GetDirectoryName(strJobConfigFile);
                    if (ModuleMain.ConfirmFolderJobs(strJobConfigFile) == false)
                        return;
                }
                else
                {
                    string reason = null;
                    // CanRun fills reason with its explanation, and that text is shown inside the
                    // rejection message.
                    if (!UnattendedJob.CanRun(strJobConfigFile, ref reason))
                    {
                        MessageBox.Show("Job File: " + System.IO.Path.GetFileName(strJobConfigFile) + "\r\n" +
                                        "This job file is not able to run unattended. " + reason + "\r\n\r\n" +
                                        "Please check the settings and try again.",
                            ModuleMain.strOEM, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return;
                    }
                }

                // Check this job file has not already been added

                if (JobAlreadyExists(strJobConfigFile) == false)
                {
                    // JobAlreadyExists returns false when a row with the same file name already
                    // exists, so false here means a duplicate and nothing is added.
                    MessageBox.Show("Job File: " + Path.GetFileName(strJobConfigFile) + " Already Installed.", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Add to ListView

                ModuleMain.JobAddToListView("Unknown", strJobConfigFile, string.Empty, string.Empty);

                // Save to registry and service

                JobAddNew(strJobConfigFile);

                // Refreshes the schedule text in the status bar; it only shows text while a row is
                // selected.
                UpdateFrequencyDisplay();
            }
        }

        private void AddFolder_Click(object sender, System.EventArgs e)
        {
            AddJobs(true);
        }

        /// <summary>
        /// Disables the service and job buttons first so none can be pressed while the uninstall
        /// runs, then rechecks the service account and empties the job list. The heartbeat later
        /// sets the buttons from the state the service manager reports.
        /// </summary>
        private void cmdServiceUninstall_Click(object sender, System.EventArgs e)
        {
            ButtonsDisableUninstall();
            ButtonsSettingsDisable();
            ModuleMain.ServiceUninstall();
            ModuleMain.ServiceAccountCheck();
            ListViewJobFiles.Items.Clear();

        }

        /// <summary>
        /// Installs the service. It requires an account choice, finds the service executable, asks
        /// for the startup mode, writes the service's starting registry values and then launches
        /// installutil without waiting for it.
        /// </summary>
        private void cmdServiceInstall_Click(object sender, System.EventArgs e)
        {
            try
            {

                if (string.IsNullOrEmpty(ddlServiceAccount.Text))
                {
                    MessageBox.Show("Please Select Service Account.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The file JalnoNixService.exe is tried first, then strOEM + "Service.exe"; with
                // the default strOEM "JalnoNix" both names are the same file.
                var strService = Path.Combine(ModuleMain.strPathInstall, "JalnoNixService.exe");
                if (File.Exists(strService) == false)
                    strService = Path.Combine(ModuleMain.strPathInstall, ModuleMain.strOEM + "Service.exe");

                if (File.Exists(strService))
                {

                    // Ask service startup mode

                    var MyStartupMode = new ServiceStartupMode();
                    bool blnManual = false;
                    // Cancelling the startup-mode dialog stops the install before any registry
                    // value is written or the install button is disabled.
                    if (MyStartupMode.ShowDialog() == DialogResult.Cancel)
                        return;
                    else if (MyStartupMode.rbManual.Checked == true)
                        blnManual = true;

                    // Install service

                    cmdServiceInstall.Enabled = false;

                    // ServiceAccount stores the combo text, "System" or "User".
                    My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "ServiceAccount", ddlServiceAccount.Text);
                    // DisplayRefreshRate 5 is read by Load as seconds, giving a 5000 ms heartbeat
                    // from the next start. PollingInterval 5 matches the form's default, and
                    // Culture records the current culture name, for example en-US.
                    My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "DisplayRefreshRate", 5, RegistryValueKind.DWord);
                    My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "WaitForExitMinutes", 60, RegistryValueKind.DWord);
                    My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "PollingInterval", 5, RegistryValueKind.DWord);
                    My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "Culture", System.Globalization.CultureInfo.CurrentCulture.Name, RegistryValueKind.String);
                    if (blnManual)
                        My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "ServiceStartMode", "Manual");
                    else
                        My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "ServiceStartMode", "Automatic");

                    // Written out before installutil adds its values to the same key. Shell is
                    // called with Wait false, so installutil is still running when the Jobs key is
                    // created and the "installed" message appears.
                    Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService");
                    Interaction.Shell(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installutil.exe") + " /LogFile= \"" + strService + "\"", AppWinStyle.Hide, false);

                    // Creates the empty Jobs subkey that GetJobs, JobAddNew and SaveJobsOrder
                    // open.
                    My.MyProject.Computer.Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs");

                    MessageBox.Show("Service installed", "Service Control", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Could Not Find File: " + strService, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }

            catch (Exception ex)
            {
                MessageBox.Show("Check The Application Event Log For Detailed Error Messages.\r\n" + ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts the service. A configured web service that GetWebServiceStatus reports as
        /// unavailable, or an empty job list with no web service, produces a warning only; the
        /// start goes ahead in both cases.
        /// </summary>
        private void cmdServiceStart_Click(object sender, System.EventArgs e)
        {

            // Must have a valid web service URL to start service
            if (!string.IsNullOrEmpty(sWebURL))
                if (!(ModuleMain.GetWebServiceStatus(sWebURL)))
                    MessageBox.Show("Web service at " + sWebURL + " is unavailable", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

            // Unselect grid row if selected

            ListViewJobFiles.SelectedItems.Clear();

            // Check if there is anything to do before we start the service.  It is easier to do it here 
            // than in code operating in a different process later.

            if ((ListViewJobFiles.Items.Count == 0) & string.IsNullOrEmpty(sWebURL))
                MessageBox.Show("Nothing to do! You must add a job to the list or configure the web service first.", "Service Not Configured");

            // Start service in the BackGround Worker

            StatusStripService.Text = "Starting services. This may take a minute.";
            // A new BackgroundWorker is created and stored on ModuleMain on every click before
            // RunWorkerAsync is called, so an earlier worker is never started a second time.
            ModuleMain.bgwServiceStart = new BackgroundWorker();
            ModuleMain.bgwServiceStart.RunWorkerAsync();

            // Start and Uninstall are greyed at once; the heartbeat sets every button again from
            // the reported service state on its following ticks.
            cmdServiceStart.Enabled = false;
            cmdServiceUninstall.Enabled = false;
        }

        /// <summary>
        /// Stops the service through a new worker on ModuleMain and refreshes the status straight
        /// away.
        /// </summary>
        private void cmdServiceStop_Click(object sender, System.EventArgs e)
        {

            // Unselect grid row if selected

            ListViewJobFiles.SelectedItems.Clear();

            // Set before the worker starts so that the immediate ServiceStatusUpdate below, and
            // every tick while the service still reports Running, show the stopping text and keep
            // Stop disabled.
            ServiceStopRequested = true;

            // Stop service in the BackGround Worker

            ModuleMain.bgwServiceStop = new System.ComponentModel.BackgroundWorker();
            ModuleMain.bgwServiceStop.RunWorkerAsync();

            // Change buttons back

            cmdServiceStop.Enabled = false;
            ServiceStatusUpdate();

        }

        /// <summary>
        /// Removes the selected job from the registry and the list. With the service running it is
        /// stopped first, the job is deleted, and the service is started again only if other jobs
        /// remain.
        /// </summary>
        private void cmdRemoveJobFile_Click(object sender, System.EventArgs e)
        {
            if (ListViewJobFiles.SelectedItems.Count != 0)
            {
                ButtonsSettingsDisable();

                // Prompt for service restart
                if (GetServiceStatus() == ModuleMain.ServiceStatus.Running)
                {
                    // Stop service

                    ModuleMain.ServiceStop();

                    // Delete Job

                    ModuleMain.JobDelete(ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim());

                    // Remove from List

                    ListViewJobFiles.Items.RemoveAt(ListViewJobFiles.SelectedItems[0].Index);

                    // The last job was just removed, so the method returns and leaves the service
                    // stopped.
                    if (ListViewJobFiles.Items.Count == 0)
                    {
                        return;
                    }

                    // Start service

                    ModuleMain.ServiceStart();
                }
                else
                {
                    // With the service not running, the job is deleted without touching the
                    // service, and the selection is checked again before the row is removed.
                    ModuleMain.JobDelete(ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim());
                    if (ListViewJobFiles.SelectedItems.Count != 0)
                        ListViewJobFiles.Items.RemoveAt(ListViewJobFiles.SelectedItems[0].Index);
                }
            }
        }

        /// <summary>
        /// Only a drag carrying a ListView selection, as started by ListViewJobFiles_ItemDrag, gets
        /// the Move effect; other data, such as files from Explorer, keeps the default effect of
        /// none and cannot be dropped.
        /// </summary>
        private void ListViewJobFiles_DragEnter(object sender, DragEventArgs e)
        {

            try
            {

                if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
                {
                    e.Effect = DragDropEffects.Move;
                }

            }
            catch
            {
                // ignored
            }

        }

        /// <summary>
        /// Moves the insertion mark to follow the pointer during a row drag. Screen coordinates
        /// from the event are first converted to the list's client coordinates.
        /// </summary>
        private void ListViewJobFiles_DragOver(object sender, DragEventArgs e)
        {

            try
            {
                if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
                {
                    // Display the insertion mark at the appropriate item.
                    ListView listView = sender as ListView;
                    if (listView == null) return;
                    Point cp = listView.PointToClient(new Point(e.X, e.Y));
                    // NearestIndex returns -1 when no item is near the point, and the mark is then
                    // left where it was.
                    int itemIndex = listView.InsertionMark.NearestIndex(cp);
                    if (itemIndex > -1)
                    {
                        // Set the insertion mark to appear after the item if mouse hover second half of item bound
                        Rectangle rc = listView.GetItemRect(itemIndex);
                        // The test is on the horizontal midpoint of the row: in a 636-pixel-wide
                        // row starting at 0, X = 400 is past 318, so the mark appears after the
                        // item.
                        if (cp.X > rc.Left + rc.Width / 2d)
                        {
                            listView.InsertionMark.AppearsAfterItem = true;
                        }
                        else
                        {
                            listView.InsertionMark.AppearsAfterItem = false;
                        }

                        //Set the insertion mark's position in the ListView.
                        listView.InsertionMark.Index = itemIndex;
                    }
                }

            }
            catch
            {
                // ignored
            }

        }

        /// <summary>
        /// Moves the dragged row to the insertion mark and flags the list as reordered so
        /// FormClosing saves the new order through SaveJobsOrder.
        /// </summary>
        private void ListViewJobFiles_DragDrop(object sender, DragEventArgs e)
        {

            try
            {
                if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection)))
                {
                    // Retrieve the dragged item.
                    ListView listView = sender as ListView;
                    if (listView == null) return;
                    // MultiSelect is off, so the first selected item is the whole drag.
                    if (listView.SelectedItems.Count == 0) return;
                    ListViewItem itemWork = listView.SelectedItems[0] as ListViewItem;
                    if (itemWork == null) return;


                    // Determine whether the workitem will be inserted before or after the insertion mark.
                    int dropIndex = listView.InsertionMark.Index;

                    // Verify that this is not the only item being dragged and dropped onto itself. 
                    if (dropIndex == -1) return;

                    // Determine if the item is dropped after another item.
                    if (listView.InsertionMark.AppearsAfterItem)
                    {
                        dropIndex += 1;
                    }

                    // Move the item itself, not a copy: the list keeps it as the item the drag
                    // clicked, and a removed one breaks the next click on the list.
                    if (dropIndex > itemWork.Index) dropIndex -= 1;
                    // Example with rows A, B, C, D: dragging A (index 0) after C (index 2) gives 2
                    // + 1 = 3, lowered to 2 because A sits before the target; after removal the
                    // list is B, C, D, and inserting at 2 gives B, C, A, D.
                    listView.Items.Remove(itemWork);
                    listView.Items.Insert(dropIndex, itemWork);

                    // Highlight the Item
                    itemWork.Selected = true;

                    // Any exception in the drop is swallowed, and the list stays as far as the
                    // move got.
                    ModuleMain.IsJobListSorted = true;

                }
            }
            catch
            {
                // ignored
            }

        }

        /// <summary>
        /// Edits the web service URL and polling interval in a dialog opened with the current
        /// values.
        /// </summary>
        private void cmdWebService_Click(object sender, System.EventArgs e)
        {
            WebServiceUrl dlgForm = new WebServiceUrl();

            dlgForm.URL = sWebURL;
            dlgForm.PollingInterval = iPollingInterval;

            // Only OK changes the fields and writes both registry values; a failed registry write
            // is reported, while the fields keep the new values for the rest of the session.
            if (dlgForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                sWebURL = Conversions.ToString(dlgForm.URL);
                iPollingInterval = Conversions.ToInteger(dlgForm.PollingInterval);

                try
                {
                    My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "WebService", sWebURL, RegistryValueKind.String);
                    My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "PollingInterval", iPollingInterval, RegistryValueKind.DWord);
                }
                catch (Exception)
                {
                    MessageBox.Show("Error setting web service values", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Uninstalls the service by running installutil /u on the same executable that the install
        /// button looks for.
        /// </summary>
        private void ServiceRemove()
        {

            // Remove service

            try
            {

                // Check if service exists and is stopped, if so delete it

                string strService = Path.Combine(ModuleMain.strPathInstall, "JalnoNixService.exe");
                if (File.Exists(strService) == false)
                    strService = Path.Combine(ModuleMain.strPathInstall, ModuleMain.strOEM + "Service.exe");

                if (File.Exists(strService))
                {
                    Interaction.Shell(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installutil.exe") + " /u /LogFile= \"" + strService + "\"", AppWinStyle.NormalFocus, false);
                    // Shell does not wait for installutil, so the fixed two-second sleep is the
                    // only pause before the "Service uninstalled" message is shown.
                    Thread.Sleep(2000);
                }
                else
                {
                    MessageBox.Show("Could Not Find File: " + strService, ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                MessageBox.Show("Service uninstalled", "Service Control", MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to Remove Service.\r\n" + ex.Message, ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdEmail_Click(object sender, EventArgs e)
        {
            My.MyProject.Forms.FormEmail.ShowDialog();
        }

        /// <summary>
        /// Saves the selected job's settings and sets its RunState to Restart, then offers to
        /// restart it. Without a selection the button does nothing.
        /// </summary>
        private void cmdSaveChanges_Click(object sender, EventArgs e)
        {

            // Save changes, prompt for service restart

            if (ListViewJobFiles.SelectedItems.Count != 0)
            {

                // Update interval and job settings in registry

                string selectedPath = ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim();
                // JobSave writes every settings control, including disabled ones, so the unused
                // schedule mode's values are stored too.
                JobSave(selectedPath);

                // Set run state to restart
                SetRunState(selectedPath, ModuleMain.RunState.Restart);

                // Yes runs RestartJob, which replaces Restart with Started and clears the
                // selection; No leaves RunState at Restart.
                if (MessageBox.Show("Restart job?", "Service Control", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    RestartJob();

            }
        }

        /// <summary>
        /// Opens every per-job settings control. Both schedule modes are enabled here;
        /// GetJobSettings or EnableSchedule then greys the mode that is not in use.
        /// </summary>
        private void ButtonsSettingsEnable()
        {

            // Frequency Button
            dtpStartDate.Enabled = true;
            dtpStartTime.Enabled = true;
            ddlDailyUnits.Enabled = true;
            ddlFrequency.Enabled = true;
            txtDailyValue.Enabled = true;
            // Command Line Button
            txtCmdArguments.Enabled = true;
            // Log level combo
            ddlLogLevel.Enabled = true;
            rbInterval.Enabled = true;
            rbSchedule.Enabled = true;
            cbExtendedLogs.Enabled = true;
            txtJobTimeout.Enabled = true;
        }

        /// <summary>
        /// The counterpart of ButtonsSettingsEnable, greying the same controls. Disabled boxes also
        /// make both Validating handlers return without checking.
        /// </summary>
        private void ButtonsSettingsDisable()
        {
            // Frequency Button
            dtpStartDate.Enabled = false;
            dtpStartTime.Enabled = false;
            ddlDailyUnits.Enabled = false;
            ddlFrequency.Enabled = false;
            txtDailyValue.Enabled = false;
            // Command Line Button
            txtCmdArguments.Enabled = false;
            // Log level combo
            ddlLogLevel.Enabled = false;
            rbInterval.Enabled = false;
            rbSchedule.Enabled = false;
            cbExtendedLogs.Enabled = false;
            txtJobTimeout.Enabled = false;
        }

        /// <summary>
        /// Fills the ListView from the Jobs key. Each value name is a job name whose settings
        /// subkey gives the JobRun and JobPID values and, through GetJobFileName, the Path shown in
        /// the Folder column.
        /// </summary>
        private ArrayList GetJobs()
        {
            // Retrieve jobs from the registry

            var jobFiles = new ArrayList();
            var jobPids = new ArrayList();

            if (My.MyProject.Computer.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs", true) != null)
            {
                try
                {
                    var jobsKey = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs", true);

                    // Value names are collected in GetValueNames order, which sets the row order
                    // on screen.
                    foreach (string s in jobsKey.GetValueNames())
                    {
                        jobFiles.Add(s);
                        jobPids.Add(jobsKey.GetValue(s));
                    }

                    if (jobFiles.Count != 0)
                    {
                        for (int i = 0, loopTo = jobFiles.Count - 1; i <= loopTo; i++)
                        {
                            // A job whose settings subkey lacks JobRun or JobPID gets the ""
                            // default for that value.
                            string strJobRun = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobFiles[i].ToString(), "JobRun", ""));
                            string strJobPID = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobFiles[i].ToString(), "JobPID", ""));

                            // Rows start with status "Unknown"; the first heartbeat tick replaces
                            // it with the computed status.
                            ModuleMain.JobAddToListView("Unknown", GetJobFileName(jobFiles[i].ToString()), strJobRun, strJobPID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex.Message.ToString(), ModuleMain.strOEM + " Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return jobFiles;
                }
            }

            return jobFiles;
        }

        /// <summary>
        /// Returns the Path value from the job's settings subkey, or "" when that value is missing.
        /// A registry error is shown in a message box and "" is returned.
        /// </summary>
        private string GetJobFileName(string JobName)
        {

            string jobFile = string.Empty;

            try
            {
                jobFile = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "Path", ""));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message.ToString(), ModuleMain.strOEM + " Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return jobFile;
            }

            return jobFile;

        }

        /// <summary>
        /// Registers a new job: a value in Jobs named by the file name without extension and
        /// holding the full path, plus a settings subkey under the same name with default values.
        /// For example C:\Jobs\Invoices.sic becomes Jobs\Invoices and the subkey Invoices.
        /// </summary>
        private bool JobAddNew(string JobFilePath)
        {

            // Write JOB FILE to registry.
            // Job file path is whole filepath

            string JobName = Path.GetFileNameWithoutExtension(JobFilePath);
            try
            {
                // Update services
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs", JobName, JobFilePath);

                // Write default job settings

                My.MyProject.Computer.Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName);

                // Path is what GetJobFileName reads back when the list is rebuilt.
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "Path", JobFilePath);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "Frequency", "");
                // The defaults describe an interval job run every 5 minutes: FrequencyDaily "True"
                // is read back into rbInterval.Checked, with FrequencyUnits "Minutes" and
                // FrequencyValue "5".
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "FrequencyDaily", "True");
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "FrequencyUnits", "Minutes");
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "FrequencyValue", "5");
                // The current time is stored as the start date and time, and GetJobSettings reads
                // both back with DateTime.Parse.
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "StartDate", System.DateTime.Now);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "StartTime", System.DateTime.Now);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "EnableAppLog", "False");
                // RetriesBeforeKill "60" is the value the Job Timeout box shows for a new job.
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "RetriesBeforeKill", "60");
                // RunState is written as the integer 1, the same integer form SetRunState uses and
                // GetRunState casts back to the enum.
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "RunState", 1);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "CmdArguments", "");
                Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs");
                Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, ModuleMain.strOEM + "Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes the integer form of a run state into the job's settings subkey, found by the
        /// path's file name without extension.
        /// </summary>
        private bool SetRunState(string JobFilePath, ModuleMain.RunState JobState)
        {
            string JobName = Path.GetFileNameWithoutExtension(JobFilePath);

            // The non-short-circuit & evaluates both tests; the write is refused only when the
            // path is neither an existing file nor an existing folder.
            if (!(File.Exists(JobFilePath)) & !(Directory.Exists(JobFilePath)))
            {
                return false;
            }

            try
            {
                // The enum is written as its integer value. GetRunState casts that integer back.
                // Written into the key as the service left it, and out at once for the service.
                int sJobState = Convert.ToInt16(JobState);
                Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "RunState", sJobState);
                Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads RunState back as the enum. If the key or value cannot be read or converted, the
        /// job counts as Paused.
        /// </summary>
        private ModuleMain.RunState GetRunState(string JobFilePath)
        {

            string JobName = Path.GetFileNameWithoutExtension(JobFilePath);
            ModuleMain.RunState JobRunState = ModuleMain.RunState.Paused;

            try
            {
                var rs = ModuleMain.GetKey(JobName).GetValue("RunState");
                JobRunState = (ModuleMain.RunState)Conversions.ToInteger(rs);
            }
            catch
            {
                // ignored
            }

            return JobRunState;
        }

        /// <summary>
        /// Copies every settings control into the job's subkey as text, then refreshes the schedule
        /// text and puts focus back on the list.
        /// </summary>
        private bool JobSave(string JobFilePath)
        {

            // Save job frequency and start date to registry

            string JobName = Path.GetFileNameWithoutExtension(JobFilePath);
            string Frequency = ddlFrequency.Text;
            // The interval radio button's state is stored as "True" or "False" under
            // FrequencyDaily, and GetJobSettings turns it back into rbInterval.Checked.
            string FrequencyInterval = rbInterval.Checked.ToString();
            string FrequencyUnits = ddlDailyUnits.Text;
            string FrequencyValue = txtDailyValue.Text.Trim();
            // Dates and times are stored as their string forms; GetJobSettings parses them back
            // with DateTime.Parse.
            string StartDate = Conversions.ToString(dtpStartDate.Value);
            string StartTime;
            StartTime = Conversions.ToString(dtpStartTime.Value);
            string CmdArguments = txtCmdArguments.Text.Trim();
            // The log level is stored by enum name, which ParseLogLevel maps back when the job is
            // loaded.
            string LogLevel = SelectedLogLevel.ToString();
            string JobTimeout = txtJobTimeout.Text.Trim();
            bool EnableAppLog = cbExtendedLogs.Checked;

            try
            {
                Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "Frequency", Frequency);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "FrequencyDaily", FrequencyInterval);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "FrequencyUnits", FrequencyUnits);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "FrequencyValue", FrequencyValue);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "StartDate", StartDate);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "StartTime", StartTime);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "CmdArguments", CmdArguments);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "LogLevel", LogLevel);
                // The Job Timeout box is stored as RetriesBeforeKill.
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "RetriesBeforeKill", JobTimeout);
                My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName, "EnableAppLog", EnableAppLog.ToString());
                Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + JobName);

                // Update Status

                UpdateFrequencyDisplay();

                ListViewJobFiles.Focus();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, ModuleMain.strOEM + "Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Loads the selected job's settings into the controls, and is called with the row's Folder
        /// column path. Any missing or unparsable value throws, returns false, and makes the caller
        /// report the error.
        /// </summary>
        private bool GetJobSettings(string JobName)
        {

            // Update controls with job settings from registry
            try
            {
                var jobKey = ModuleMain.GetKey(JobName);
                // DateTime.Parse reads the string forms written by JobAddNew and JobSave.
                dtpStartDate.Value = DateTime.Parse(Conversions.ToString(jobKey.GetValue("StartDate")));
                dtpStartTime.Value = DateTime.Parse(Conversions.ToString(jobKey.GetValue("StartTime")));
                txtDailyValue.Text = Conversions.ToString(jobKey.GetValue("FrequencyValue"));
                ddlDailyUnits.Text = Conversions.ToString(jobKey.GetValue("FrequencyUnits"));
                // Setting rbInterval raises its CheckedChanged handler; when it ends up false,
                // rbSchedule is checked explicitly so one of the two modes is always selected.
                rbInterval.Checked = Conversions.ToBoolean(jobKey.GetValue("FrequencyDaily"));
                if (rbInterval.Checked == false)
                    rbSchedule.Checked = true;
                ddlFrequency.Text = Conversions.ToString(jobKey.GetValue("Frequency"));
                txtCmdArguments.Text = Conversions.ToString(jobKey.GetValue("CmdArguments"));
                // A missing or non-string LogLevel becomes null through "as", and ParseLogLevel
                // maps it to None.
                SelectedLogLevel = ParseLogLevel(jobKey.GetValue("LogLevel") as string);
                txtJobTimeout.Text = Conversions.ToString(jobKey.GetValue("RetriesBeforeKill"));
                cbExtendedLogs.Checked = Conversions.ToBoolean(jobKey.GetValue("EnableAppLog"));
                // This runs after the caller has enabled all settings, and greys the schedule mode
                // the job does not use.
                if (rbInterval.Checked == true)
                {
                    ddlFrequency.Enabled = false;
                    dtpStartDate.Enabled = false;
                    dtpStartTime.Enabled = false;
                }
                else
                {
                    txtDailyValue.Enabled = false;
                    ddlDailyUnits.Enabled = false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Test job file to ensure it doesn't already exist in the grid.
        /// </summary>
        private bool JobAlreadyExists(string FileName)
        {
            for (int i = 0, loopTo = ListViewJobFiles.Items.Count - 1; i <= loopTo; i++)
            {
                // Only file names are compared, so C:\A\x.sic and D:\B\x.sic count as the same
                // job, which matches the registry naming the job by its file name.
                if ((Path.GetFileName(FileName) ?? "") == (Path.GetFileName(ListViewJobFiles.Items[i].SubItems[1].Text.Trim()) ?? ""))
                {
                    // False means "already listed"; the caller treats false as a duplicate.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sets which buttons and settings are usable from the service state and the selected job's
        /// run state, then loads that job's settings. With no selection everything job-related is
        /// greyed.
        /// </summary>
        private void ListViewJobFiles_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (ListViewJobFiles.SelectedItems.Count != 0)
            {
                // With the service stopped, every job can be edited, removed, restarted and saved;
                // only Pause depends on the run state.
                if (GetServiceStatus() == ModuleMain.ServiceStatus.NotRunning)
                {
                    ButtonsSettingsEnable();
                    cmdRemoveJobFile.Enabled = true;
                    cmdRestartJob.Enabled = true;
                    cmdSaveChanges.Enabled = true;

                    // A job already Paused or waiting for Restart gets no Pause button.
                    if ((GetRunState(ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim()) == ModuleMain.RunState.Paused) | (GetRunState(ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim()) == ModuleMain.RunState.Restart))
                    {
                        cmdStopJob.Enabled = false;
                    }
                    else
                    {
                        cmdStopJob.Enabled = true;
                    }
                }
                else if (GetServiceStatus() == ModuleMain.ServiceStatus.Running)
                {
                    // With the service running, the settings open only for a Paused or Restart
                    // job; a started job offers just Pause.
                    if ((GetRunState(ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim()) == ModuleMain.RunState.Paused) | (GetRunState(ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim()) == ModuleMain.RunState.Restart))
                    {
                        ButtonsSettingsEnable();
                        cmdStopJob.Enabled = false;
                        cmdRestartJob.Enabled = true;

                        cmdRestartJob.Enabled = true;
                        cmdSaveChanges.Enabled = true;
                    }
                    else
                    {
                        cmdStopJob.Enabled = true;
                    }
                }
                cmdViewLog.Enabled = true;
                // Update Job with new settings
                UpdateFrequencyDisplay();

                // Settings are loaded after the buttons are set, so a read failure shows the
                // message with the buttons already set for the row.
                if (!GetJobSettings(ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim()))
                {
                    MessageBox.Show("Error Reading Job File Settings: " + ListViewJobFiles.SelectedItems[0].SubItems[1].Text.Trim(), ModuleMain.strOEM + " Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else
            {
                // No row is selected, which RestartJob causes on purpose by clearing the
                // selection.
                StatusStripSchedule.Text = string.Empty;
                ButtonsSettingsDisable();
                cmdStopJob.Enabled = false;
                cmdRestartJob.Enabled = false;
                cmdSaveChanges.Enabled = false;
                cmdRemoveJobFile.Enabled = false;
                cmdViewLog.Enabled = false;
            }
        }

        private void ddlFrequency_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFrequencyDisplay();
        }

        private void ddlDailyUnits_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateFrequencyDisplay();
        }

        private void txtDailyValue_TextChanged(object sender, EventArgs e)
        {
            UpdateFrequencyDisplay();
        }

        /// <summary>
        /// Rejects a non-numeric interval and keeps focus in the box by cancelling the event.
        /// </summary>
        private void txtDailyValue_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A disabled box (no job selected, or a scheduled job) holds nothing to check.
            if (!txtDailyValue.Enabled)
                return;

            // Text containing a comma is rejected before the numeric test, so "1,5" is refused
            // even when IsNumeric would accept it.
            if (txtDailyValue.Text.Contains(","))
            {
                MessageBox.Show("Invalid Daily Frequency Value", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                return;
            }

            // Surrounding spaces are trimmed first, so " 10 " passes.
            if (!Information.IsNumeric(txtDailyValue.Text.Trim()))
            {
                MessageBox.Show("Invalid Daily Frequency Value", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                return;
            }

            UpdateFrequencyDisplay();
        }

        /// <summary>
        /// Writes a plain-language description of the selected job's schedule into the status bar.
        /// It is called from every schedule control's change event, and does nothing when no row is
        /// selected.
        /// </summary>
        private void UpdateFrequencyDisplay()
        {
            if (ListViewJobFiles.Items.Count == 0)
            {
                return;
            }
            if (ListViewJobFiles.SelectedItems.Count == 0)
            {
                return;
            }

            // Interval mode joins the box and the unit: "10" and Hours give "Run Every 10 Hours".
            if (rbInterval.Checked == true)
            {
                StatusStripSchedule.Text = "Run Every " + txtDailyValue.Text.Trim() + " " + ddlDailyUnits.Text;
            }
            else
            {
                switch (ddlFrequency.Text ?? "")
                {
                    case "Hourly":
                        {
                            StatusStripSchedule.Text = "Run Hourly at " + dtpStartTime.Value.TimeOfDay.ToString();
                            // The whole date and time are compared with now, so any start earlier
                            // than this moment reads "starting today."; a later start names its
                            // date, for example Daily at 08:30 gives "Run Daily at 08:30:00" plus
                            // that date.
                            if (dtpStartDate.Value < DateTime.Now)
                            {
                                StatusStripSchedule.Text += " starting today.";
                            }
                            else
                            {
                                StatusStripSchedule.Text += " starting " + dtpStartDate.Value.Date.ToShortDateString();
                            }

                            break;
                        }

                    case "Daily":
                        {
                            StatusStripSchedule.Text = "Run Daily at " + dtpStartTime.Value.TimeOfDay.ToString();
                            if (dtpStartDate.Value < DateTime.Now)
                            {
                                StatusStripSchedule.Text += " starting today.";
                            }
                            else
                            {
                                StatusStripSchedule.Text += " starting " + dtpStartDate.Value.Date.ToShortDateString();
                            }

                            break;
                        }

                    case "Mon - Fri":
                        {
                            StatusStripSchedule.Text = "Run Monday - Friday at " + dtpStartTime.Value.TimeOfDay.ToString();
                            if (dtpStartDate.Value < DateTime.Now)
                            {
                                StatusStripSchedule.Text += " starting today.";
                            }
                            else
                            {
                                StatusStripSchedule.Text += " starting " + dtpStartDate.Value.Date.ToShortDateString();
                            }

                            break;
                        }

                    case "Weekly":
                        {
                            // Weekly takes the weekday of the start date, so a start date on a
                            // Tuesday gives "Run Weekly on Tuesday at ...".
                            StatusStripSchedule.Text = "Run Weekly on " + dtpStartDate.Value.DayOfWeek.ToString() + " at " + dtpStartTime.Value.TimeOfDay.ToString();
                            break;
                        }

                    case "Monthly":
                        {
                            // Monthly takes the day of the month of the start date, for example 15
                            // for the 15th.
                            StatusStripSchedule.Text = "Run Monthly on " + dtpStartDate.Value.Day.ToString() + " at " + dtpStartTime.Value.TimeOfDay.ToString();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Every tick re-reads the service state and every job's status, so the list and buttons
        /// follow changes the service makes.
        /// </summary>
        private void tmrServiceHeartbeat_Tick(object sender, System.EventArgs e)
        {
            ServiceStatusUpdate();
        }

        /// <summary>
        /// Accepts only a whole number of minutes that is zero or more, and cancels the event
        /// otherwise.
        /// </summary>
        private void txtJobTimeout_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string strMessage;
            int iTimeout = 0;

            // A disabled box (no job selected) holds nothing to check, and closing goes on.
            if (!txtJobTimeout.Enabled)
                return;

            // The message names the OEM product and is the same for every rejection below.
            strMessage = "Timeout must be a whole number representing the number of minutes to wait before terminating a " + ModuleMain.strOEM + " process.\r\n\r\nRecommended value is 60.";

            if (!Information.IsNumeric(txtJobTimeout.Text.Trim()))
            {
                MessageBox.Show(strMessage, ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                return;
            }

            // Text such as "1.5" passes IsNumeric but fails int.TryParse; the box is then reset to
            // "0", the value TryParse leaves after a failure.
            if (int.TryParse(txtJobTimeout.Text.Trim(), out iTimeout) == false)
            {
                MessageBox.Show(strMessage, ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtJobTimeout.Text = iTimeout.ToString();
                e.Cancel = true;
                return;
            }

            // MaxLength 3 keeps the text at three characters or fewer, so it fits Int16; "-99"
            // passes the earlier tests and is rejected here.
            if (Convert.ToInt16(txtJobTimeout.Text.Trim()) < 0)
            {
                MessageBox.Show(strMessage, ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Enables the controls of the selected schedule mode and greys the other: interval mode
        /// uses the value and unit, timed mode uses the date, time and frequency.
        /// </summary>
        private void EnableSchedule()
        {
            if (rbInterval.Checked == true)
            {
                ddlDailyUnits.Enabled = true;
                txtDailyValue.Enabled = true;
                dtpStartDate.Enabled = false;
                dtpStartTime.Enabled = false;
                ddlFrequency.Enabled = false;
            }
            else
            {
                dtpStartDate.Enabled = true;
                dtpStartTime.Enabled = true;
                ddlFrequency.Enabled = true;
                ddlDailyUnits.Enabled = false;
                txtDailyValue.Enabled = false;
            }
        }

        /// <summary>
        /// The two radio buttons sit in different group boxes, so the framework does not uncheck
        /// one when the other is checked; the pair of handlers does it.
        /// </summary>
        private void rbInterval_CheckedChanged(object sender, EventArgs e)
        {
            // Trace: with rbSchedule checked, clicking rbInterval makes both true, so rbSchedule
            // is unchecked here; its own handler then sees rbSchedule false and runs
            // EnableSchedule and the schedule text update.
            if (rbSchedule.Checked == true & rbInterval.Checked == true)
            {
                rbSchedule.Checked = false;
            }
            else
            {
                EnableSchedule();
                UpdateFrequencyDisplay();
            }
        }

        /// <summary>
        /// Mirror of rbInterval_CheckedChanged with the roles swapped.
        /// </summary>
        private void rbSchedule_CheckedChanged(object sender, EventArgs e)
        {
            if (rbInterval.Checked == true & rbSchedule.Checked == true)
            {
                rbInterval.Checked = false;
            }
            else
            {
                EnableSchedule();
                UpdateFrequencyDisplay();
            }
        }

        private void dtpStartDate_ValueChanged(object sender, EventArgs e)
        {
            UpdateFrequencyDisplay();
        }

        private void dtpStartTime_ValueChanged(object sender, EventArgs e)
        {
            UpdateFrequencyDisplay();
        }

        private ModuleMain.ServiceStatus GetServiceStatus()
        {
            // A missing ImagePath value is treated as not installed. Otherwise the service counts
            // as running when the service manager reports it running. installutil writes the key.
            Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService");
            if (My.MyProject.Computer.Registry.GetValue(
                    "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService", "ImagePath",
                    null) == null)
            {
                return ModuleMain.ServiceStatus.NotInstalled; // Not installed
            }

            // Under mono-service the process is named after the runtime: the service manager
            // (its stand-in) knows whether the service runs.
            if (new ServiceController("JalnoNixService").Status == ServiceControllerStatus.Running)
            {
                return ModuleMain.ServiceStatus.Running;
            }

            return ModuleMain.ServiceStatus.NotRunning;
        }

        /// <summary>
        /// Builds the row text for one job as six "|"-separated fields: status, resume step name,
        /// LastBatch, JobRun, JobPID and LastJob, in that order. ServiceStatusUpdate splits the
        /// string and puts each field into its column.
        /// </summary>
        private string GetJobStatus(string JobPath)
        {

            string status = string.Empty;
            string jobRun = string.Empty;
            string jobPID = string.Empty;
            string step = string.Empty;
            string batch = string.Empty;
            string resumeStep = string.Empty;

            try
            {
                var jobName = Path.GetFileNameWithoutExtension(JobPath);

                // The service writes the job's run values: read as it left them.
                Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName);
                jobRun = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName, "JobRun", ""));
                jobPID = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName, "JobPID", ""));

                // Check if paused

                ModuleMain.RunState state = GetRunState(JobPath);
                // With neither JobRun nor JobPID set, the job is Paused when its RunState is
                // Paused or Restart, and Scheduled otherwise.
                if (string.IsNullOrEmpty(jobRun) & string.IsNullOrEmpty(jobPID))
                {
                    // The non-short-circuit | evaluates both comparisons; either match counts.
                    if (state == ModuleMain.RunState.Paused | state == ModuleMain.RunState.Restart)
                        status = ModuleMain.JobStatus.Paused.ToString();
                    else
                        status = ModuleMain.JobStatus.Scheduled.ToString();
                }
                else
                {
                    // JobPID tells whether a job process is still running.
                    bool processAlive = false;
                    if (!string.IsNullOrEmpty(jobPID))
                    {
                        try
                        {
                            // GetProcessById throws when no process has that id. That exception is
                            // the only test of whether the recorded PID is still alive. Disposed at
                            // once: under Mono an undisposed one keeps finding the ended process.
                            Process.GetProcessById(Conversions.ToInteger(jobPID)).Dispose();
                            processAlive = true;
                        }
                        catch
                        {
                            // No such process - the JobPID value is stale. Clear it and record completion.
                            My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName, "JobPID", "");
                            My.MyProject.Computer.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName, "JobRunCompleted", System.DateTime.Now);
                            Reg32.RegistryRefresh("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName);
                            processAlive = false;
                        }
                    }

                    // A JobRun that parses as a date is combined with the process check: alive and
                    // Paused or Restart gives Stopping, alive otherwise gives Running, and not
                    // alive gives Paused or Pending by the same run-state test.
                    if (Information.IsDate(jobRun))
                    {
                        // For example JobRun holding a date, JobPID 1234 belonging to a live
                        // process and RunState Started gives Running; if 1234 is gone, the PID is
                        // cleared and the status is Pending.
                        if (processAlive)
                        {
                            if (state == ModuleMain.RunState.Paused | state == ModuleMain.RunState.Restart)
                                status = ModuleMain.JobStatus.Stopping.ToString();
                            else
                                status = ModuleMain.JobStatus.Running.ToString();
                        }
                        else
                        {
                            if (state == ModuleMain.RunState.Paused | state == ModuleMain.RunState.Restart)
                                status = ModuleMain.JobStatus.Paused.ToString();
                            else
                                status = ModuleMain.JobStatus.Pending.ToString();
                        }
                    }
                    else if (Information.IsNumeric(jobRun))
                    {
                        // A numeric JobRun counts as Running without looking at the process.
                        status = ModuleMain.JobStatus.Running.ToString();
                    }
                    else
                    {
                        // A JobRun that is neither a date nor a number gives Unknown.
                        status = ModuleMain.JobStatus.Unknown.ToString();
                    }
                }

                // LastBatch feeds the Last Batch column and LastJob the Job column, as
                // ServiceStatusUpdate places them.
                step = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName, "LastBatch", string.Empty));
                batch = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName, "LastJob", string.Empty));
                resumeStep = Conversions.ToString(My.MyProject.Computer.Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\" + jobName, "ResumeStep", string.Empty));
                // Translate resume step to description

                if (Information.IsNumeric(resumeStep))
                {
                    // Numbers 0 to 8 become step names, for example 3 gives "Import"; any other
                    // number is shown as its digits, and non-numeric text is shown as stored.
                    switch (Conversions.ToInteger(resumeStep))
                    {
                        case 1:        // Startup
                            {
                                resumeStep = "Startup";
                                break;
                            }

                        case 2:        // Preprocessing
                            {
                                resumeStep = "PreProcess";
                                break;
                            }

                        case 3:        // Importing
                            {
                                resumeStep = "Import";
                                break;
                            }

                        case 4:
                            {
                                resumeStep = "Processing";
                                break;
                            }

                        case 5:        // Exporting
                            {
                                resumeStep = "Export";
                                break;
                            }

                        case 6:        // Moving
                            {
                                resumeStep = "Move";
                                break;
                            }

                        case 7:        // Imprinting
                            {
                                resumeStep = "Imprint";
                                break;
                            }

                        case 8:        // Postprocessing
                            {
                                resumeStep = "PostProcess";
                                break;
                            }

                        case 0:        // Complete
                            {
                                resumeStep = "Complete";
                                break;
                            }
                    }
                }

            }
            catch (Exception)
            {
                status = ModuleMain.JobStatus.Unknown.ToString();
            }

            // After an exception the status is Unknown, while fields read before the failure keep
            // their values and the rest stay empty.
            return status + "|" + resumeStep + "|" + step + "|" + jobRun + "|" + jobPID + "|" + batch;

        }

        /// <summary>
        /// Starts true and is set once by CheckServerLicense during Load; ServiceStatusUpdate reads
        /// it on every tick to keep Start disabled.
        /// </summary>
        private bool _serverLicensed = true;

        /// <summary>
        /// Checks the Server licence once, and when there is none writes the notice into the status
        /// bar and shows a warning that includes the reason ServerLicense gave, if any.
        /// </summary>
        private void CheckServerLicense()
        {
            string reason;
            // The result is kept in the field for every later status pass; this method does not
            // run again while the form is open.
            _serverLicensed = ServerLicense.IsActive(out reason);

            if (_serverLicensed)
                return;

            StatusStripService.Text = "A Server license is required to run jobs unattended.";

            var message = "This machine has no Server license, so " + ModuleMain.strOEM +
                          " cannot process jobs unattended." + System.Environment.NewLine +
                          System.Environment.NewLine +
                          "The service can be installed and its jobs configured, but it will not be started " +
                          "until a Server license is activated. Activate one in " + ModuleMain.strOEM + " under Help.";

            if (!string.IsNullOrEmpty(reason))
                message += System.Environment.NewLine + System.Environment.NewLine + reason;

            MessageBox.Show(this, message, ModuleMain.strOEM + " Service",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Runs from Load, the Stop button and every timer tick. It sets the service buttons from
        /// the reported state, applies the licence rule, then refreshes every row's columns from
        /// GetJobStatus.
        /// </summary>
        private void ServiceStatusUpdate()
        {
            string[] statusArray;
            ModuleMain.ServiceStatus status = GetServiceStatus();

            switch (status)
            {
                case ModuleMain.ServiceStatus.NotRunning:
                    {
                        cmdServiceStart.Enabled = true;
                        cmdServiceStop.Enabled = false;
                        cmdServiceUninstall.Enabled = true;
                        cmdServiceInstall.Enabled = false;
                        ddlServiceAccount.Enabled = false;
                        cmdEmail.Enabled = true;
                        cmdAddJobFile.Enabled = true;
                        AddFolder.Enabled = true;
                        // The stop has finished, so the flag is cleared and a later stop starts
                        // from a clean state.
                        ServiceStopRequested = false;
                        StatusStripService.Text = "Service Status: Not Running";
                        break;
                    }

                case ModuleMain.ServiceStatus.Running:
                    {
                        cmdServiceStart.Enabled = false;
                        // While a stop is pending the service process is still running, so keep Stop
                        // disabled and report that the service is stopping.
                        cmdServiceStop.Enabled = !ServiceStopRequested;
                        cmdServiceUninstall.Enabled = false;
                        cmdServiceInstall.Enabled = false;
                        ddlServiceAccount.Enabled = false;
                        cmdEmail.Enabled = true;
                        cmdRemoveJobFile.Enabled = false;
                        cmdAddJobFile.Enabled = false;
                        AddFolder.Enabled = true;
                        if (ServiceStopRequested)
                            StatusStripService.Text = "Service Status: Stopping - jobs finish the batch they are in first.";
                        else
                            StatusStripService.Text = "Service Status: Running";
                        break;
                    }

                // NotInstalled is reported when the service key has no ImagePath; only Install and
                // the account choice are usable then.
                case ModuleMain.ServiceStatus.NotInstalled:
                    {
                        cmdServiceInstall.Enabled = true;
                        cmdServiceUninstall.Enabled = false;
                        cmdServiceStart.Enabled = false;
                        cmdServiceStop.Enabled = false;
                        ddlServiceAccount.Enabled = true;
                        cmdAddJobFile.Enabled = false;
                        AddFolder.Enabled = false;
                        StatusStripService.Text = "Please select a service account and click Install Service.";
                        cmdEmail.Enabled = false;
                        break;
                    }
            }

            // Applied after the state switch so it overrides the Start button state set above; the
            // licence notice replaces the status text unless the service is running.
            if (!_serverLicensed)
            {
                // Nothing unattended can run without a Server license, so do not leave Start enabled.
                cmdServiceStart.Enabled = false;
                if (GetServiceStatus() != ModuleMain.ServiceStatus.Running)
                    StatusStripService.Text = "A Server license is required to run jobs unattended.";
            }

            foreach (ListViewItem item in ListViewJobFiles.Items)
            {
                // A row whose path is neither an existing file nor an existing folder is marked
                // Missing in red and GetJobStatus is not called for it.
                if (!(File.Exists(item.SubItems[1].Text.Trim()) | Directory.Exists(item.SubItems[1].Text.Trim())))
                {
                    item.SubItems[0].Text = ModuleMain.JobStatus.Missing.ToString();
                    item.ForeColor = System.Drawing.Color.Red;
                }
                else
                {
                    // The split character is the "|" that GetJobStatus puts between its six
                    // fields.
                    statusArray = GetJobStatus(item.SubItems[1].Text.Trim()).Split(Microsoft.VisualBasic.Strings.ChrW(124));

                    // The columns are filled as Status, Step (resume step name), Last Batch, Last
                    // Run (JobRun), Job (LastJob) and, when the row has a seventh cell, PID.
                    if (statusArray.GetUpperBound(0) >= 2)
                    {
                        item.SubItems[0].Text = statusArray[0];
                        item.SubItems[3].Text = statusArray[1];
                        item.SubItems[4].Text = statusArray[2];
                        item.SubItems[5].Text = statusArray[3];
                        item.SubItems[2].Text = statusArray[5];
                        if (item.SubItems.Count > 6)
                            item.SubItems[6].Text = statusArray[4];
                    }

                    item.ForeColor = System.Drawing.Color.Black;
                }
            }

        }

        /// <summary>
        /// Colours rows by whether each registered path exists as a file, pairing the i-th value in
        /// the Jobs key with the i-th row of the list. An empty Jobs key clears the list.
        /// </summary>
        public void JobCheck()
        {

            // Get jobs from the registry

            var j = new ArrayList();

            if (My.MyProject.Computer.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs", true) != null)
            {
                try
                {
                    var jobsKey = My.MyProject.Computer.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\JalnoNixService\\Jobs", true);
                    // This reads the value data, the full paths, rather than the value names used
                    // by GetJobs.
                    foreach (string s in jobsKey.GetValueNames())
                    {
                        j.Add(jobsKey.GetValue(s));
                    }

                    // Load jobs from registry

                    if (j.Count != 0)
                    {
                        for (int i = 0, loopTo = j.Count - 1; i <= loopTo; i++)
                        {
                            // Only File.Exists is tested here, so a folder job turns red, unlike
                            // ServiceStatusUpdate, which also accepts an existing folder.
                            if (!(File.Exists(j[i].ToString()) == true))
                            {
                                ListViewJobFiles.Items[i].ForeColor = System.Drawing.Color.Red;
                            }
                            else
                            {
                                ListViewJobFiles.Items[i].ForeColor = System.Drawing.Color.Black;
                            }
                        }
                    }
                    else
                    {
                        // Any exception, including an index past the last row, is swallowed and
                        // the remaining rows keep their colours.
                        ListViewJobFiles.Items.Clear();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Public entry point that just runs JobCheck.
        /// </summary>
        public void JobCheckTimer()
        {
            JobCheck();
        }

        /// <summary>
        /// Opens the Windows Services console; a launch failure is reported in a message box.
        /// </summary>
        private void cmdSystemServices_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("services.msc");
            }
            catch (Exception)
            {
                MessageBox.Show("Failed to open \"Windows\" Services Manager.", ModuleMain.strOEM, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Greys every service and job button while an uninstall runs; the next status pass enables
        /// them again from the reported state.
        /// </summary>
        private void ButtonsDisableUninstall()
        {
            cmdServiceUninstall.Enabled = false;
            cmdServiceStart.Enabled = false;
            cmdServiceStop.Enabled = false;
            cmdAddJobFile.Enabled = false;
            AddFolder.Enabled = false;
            cmdRemoveJobFile.Enabled = false;
            cmdRestartJob.Enabled = false;
            cmdEmail.Enabled = false;
            cmdSaveChanges.Enabled = false;
            cmdStopJob.Enabled = false;
        }

        /// <summary>
        /// Starts a move drag carrying the current selection collection, which the DragEnter,
        /// DragOver and DragDrop handlers recognise by its type; any exception is swallowed.
        /// </summary>
        private void ListViewJobFiles_ItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                // Store the Items in a DragDrop Data Object for later
                // Retrieval by the Drop Target

                ListViewJobFiles.DoDragDrop(ListViewJobFiles.SelectedItems, DragDropEffects.Move);

            }
            catch
            {
                // Do Nothing
            }
        }
    }
}
