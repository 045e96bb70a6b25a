using System.Configuration.Install;
using System.ServiceProcess;


namespace SimpleSendService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            // Only one service runs in this process.
            ServicesToRun = new ServiceBase[] 
			{ 
				new SimpleSendService()
			};

            ServiceBase.Run(ServicesToRun);
        }
    }
}
