namespace JalnoNixServiceConfig.My.Resources
{
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::Microsoft.VisualBasic.HideModuleName]
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("JalnoNixServiceConfig.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap accept
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("accept", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap @add
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("add", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap cog
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("cog", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap connect__2_
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("connect (2)", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap control_play_blue
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("control_play_blue", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap control_stop_blue
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("control_stop_blue", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap cross
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("cross", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap delete
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("delete", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap drive_add
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("drive_add", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap drive_delete
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("drive_delete", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap drive_web
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("drive_web", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap email
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("email", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap email_add
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("email_add", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap email_delete
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("email_delete", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap email_go
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("email_go", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap hammer_screwdriver
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("hammer_screwdriver", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap shield
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("shield", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap user
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("user", resourceCulture); }
        }
    }
}
