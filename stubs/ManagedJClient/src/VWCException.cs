// Stands in for ManagedJClient.VWCException: an error the Contentverse client reports.
using System;

namespace ManagedJClient
{
    public class VWCException : Exception
    {
        public VWCException(string description) : base(description)
        {
        }

        public string GetErrorDescription() => Message;
    }
}
