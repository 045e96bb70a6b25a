/*
 * Carries one job's settings as plain read/write properties and answers, through HasFiles, whether
 * the job's input folder currently holds anything to process.
 */
using System.IO;

namespace JalnoNixService;

public class JobDetails
{
    private string _JobName;
    private bool _PreIndex;
    private bool _CanRunUnattended;
    private bool _Subfolders;
    private string _JobPath;
    private string _InputPath;
    private string _OutputPath;

    public string JobName
    {
        get { return _JobName; }
        set { _JobName = value; }
    }

    public bool PreIndex
    {
        get { return _PreIndex; }
        set { _PreIndex = value; }
    }

    public bool CanRunUnattended
    {
        get { return _CanRunUnattended; }
        set { _CanRunUnattended = value; }
    }

    public bool Subfolders
    {
        get { return _Subfolders; }
        set { _Subfolders = value; }
    }

    public string JobPath
    {
        get { return _JobPath; }
        set { _JobPath = value; }
    }

    public string InputPath
    {
        get { return _InputPath; }
        set { _InputPath = value; }
    }

    public string OutputPath
    {
        get { return _OutputPath; }
        set { _OutputPath = value; }
    }

    /// <summary>
    /// Any failure while probing the folder, such as a denied directory listing, is caught and
    /// reported as false, so callers never get an exception from this getter.
    /// </summary>
    public bool HasFiles
    {
        get
        {
            try
            {
                if (string.IsNullOrEmpty(_InputPath))
                    return false;
                else if (Directory.Exists(_InputPath))
                {
                    //look for files
                    if (Directory.GetFiles(_InputPath).Length > 0)
                        return true;
                    //subfolders?
                    else if (Subfolders)
                    {
                        // With Subfolders set, a folder that holds no files but at least one
                        // subdirectory counts as having files, even when those subdirectories are
                        // empty; without it only top-level files count.
                        if (Directory.GetDirectories(_InputPath).Length > 0)
                            return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
