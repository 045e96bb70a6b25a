// Plain stand-in for the product's SharePoint client (a remote service that can't be had here):
// it connects to nothing and uploads nothing.
namespace Simple.SharePoint
{
    public class SimpleSharePoint
    {
        public static bool CredentialsExpired { get; set; }

        public bool DebugMode { get; set; }
        public string DebugLog { get; set; }
        public bool ServerMode { get; set; }
        public string ClientId { get; set; }
        public string TenantId { get; set; }
        public string ClientSecret { get; set; }
        public int AppendMode { get; set; }
        public bool Connected { get; private set; }

        public void Connect(string url)
        {
            Connected = false;
        }

        public string UploadAndSetData(string srcFile, string destUrl, string fieldVals)
        {
            return "SharePoint is not available on this system";
        }
    }
}
