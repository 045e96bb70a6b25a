namespace JalnoNixService.My
{
    /// <summary>
    /// The My pieces the service uses, as 010's My/MyProject.cs gives them to 010 (that file names
    /// 010's forms, so it can't be compiled here): the computer (registry) and the application.
    /// </summary>
    internal static class MyProject
    {
        private static readonly MyComputer m_Computer = new MyComputer();
        private static readonly MyApplication m_Application = new MyApplication();

        internal static MyComputer Computer
        {
            get { return m_Computer; }
        }

        internal static MyApplication Application
        {
            get { return m_Application; }
        }
    }

    internal sealed class MyComputer : global::Microsoft.VisualBasic.Devices.ServerComputer
    {
    }

    internal sealed class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase
    {
        /// <summary>
        /// The service's own assembly: under mono-service the entry assembly is mono-service.exe,
        /// so the base's Info would name Mono's folder.
        /// </summary>
        public new global::Microsoft.VisualBasic.ApplicationServices.AssemblyInfo Info
        {
            get { return new global::Microsoft.VisualBasic.ApplicationServices.AssemblyInfo(typeof(MyApplication).Assembly); }
        }
    }
}
