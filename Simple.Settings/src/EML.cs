// The e-mail authentication kinds of the product's control library (Simple.ControlLibrary.EML), kept
// here because the job file stores the kind a job's mail account uses.
namespace Simple.ControlLibrary
{
    public static class EML
    {
        public enum EmailAuthenticationType { Password = 0, OAuth = 1 }
    }
}
