namespace LanleTor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Represents system apllication object.
    /// </summary>
    public abstract class CApplication
    {
        /// <summary>
        /// Static so the mutex handle stays referenced for the life of the process until it is
        /// released.
        /// </summary>
        private static Mutex ms_AppMutex;
        
        /// <summary>
        /// Retrieves application current version.
        /// </summary>
        public static string Version
        {
            get
            {
                return Application.ProductVersion;
            }
        }

        /// <summary>
        /// Retrieves application path.
        /// </summary>
        public static string Path
        {
            get
            {
                return Application.StartupPath;
            }
        }

        /// <summary>
        /// Retrieves product name.
        /// </summary>
        public static string ProductName
        {
            get
            {
                return Application.ProductName;
            }
        }

        /// <summary>
        /// Retrieves path to the application separated by backslashes (incling application file name)
        /// i.e. C:\Program Files\Vendor\Product\Product.exe
        /// </summary>
        public static string FileName
        {
            get
            {
                // Full path of the running executable, including the file name.
                return (Process.GetCurrentProcess().MainModule.FileName);
            }
        }

        /// <summary>
        /// Controlls the mode of the service: service or service tray 
        /// Note: do not use UserInteractive parameter because it sometimes 
        /// being now turned to False in the service environment.
        /// </summary>
        public static bool IsServiceMode
        {
            get
            {
                return (Console.In == StreamReader.Null);
            }
        }

        /// <summary>
        /// Indicates if user interaction is possible for the current process.
        /// </summary>
        public static bool IsUserInteractive
        {
            get
            {
                // Mono always reports false; there a process with an X display can show boxes.
                return System.Environment.UserInteractive || (Type.GetType("Mono.Runtime") != null && !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")));
            }
        }

        /// <summary>
        /// Determines if any other sessions of the application are running (using processes to control application.
        /// </summary>
        public static bool IsApplicationRunning
        {
            get
            {
                // The count includes this process, hence greater than 1. Any process with the same
                // name matches, whatever its path or session.
                return (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1);
            }
        }

        /// <summary>
        /// Releases application mutex, so can the next programm session be started.
        /// </summary>
        /// <returns>Returns True if mutex was released successfuly</returns>
        public static bool ReleaseApplicationMutex()
        {
            try
            {
                if (ms_AppMutex != null)
                {
                    // Closing the last handle to the named mutex frees the name for the next
                    // session.
                    ms_AppMutex.Close();
                    ms_AppMutex = null;
                }

                // Also true when no mutex was held.
                return true;
            }
            catch (Exception ex)
            {
                CGlobalObjects.Log.WriteError(ex);
            }

            return false;
        }

        /// <summary>
        /// Creates application mutex with default name.
        /// </summary>
        public static void CreateApplicationMutex()
        {
            // The default name is the product name, so IsMutexCreated() without arguments tests
            // the same mutex.
            CreateApplicationMutex(ProductName);
        }

        /// <summary>
        /// Creates application mutex with specified name.
        /// </summary>
        /// <param name="sApplicationName">Application name to be set.</param>
        public static void CreateApplicationMutex(string sApplicationName)
        {
            // Whether the name already existed is not reported here; IsMutexCreated gives that
            // answer.
            ms_AppMutex = new Mutex(true, sApplicationName);
        }

        /// <summary>
        /// Determines if application mutex is created.
        /// </summary>
        /// <returns>True if mutex exists, otherwise false.</returns>
        public static bool IsMutexCreated()
        {
            return (IsMutexCreated(ProductName));
        }

        /// <summary>
        /// Determines if application mutex is created.
        /// </summary>
        /// <param name="sApplicationName">Applications name (as it was specified).</param>
        /// <returns>True if mutex exists, otherwise false.</returns>
        public static bool IsMutexCreated(string sApplicationName)
        {
            bool bCreatedNew = false;
            Mutex AppMutex = new Mutex(true, sApplicationName, out bCreatedNew);
            AppMutex.Close();

            // True when a mutex of that name existed before this call, for example one made by
            // CreateApplicationMutex in another process.
            return (!bCreatedNew);
        }
    }
}
