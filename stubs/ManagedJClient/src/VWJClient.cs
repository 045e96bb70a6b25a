// Stands in for ManagedJClient.VWJClient, the client of a Contentverse server. The server's data is
// read at each login from <sys>/Contentverse.xml (sys: the client's System folder), e.g.
//   <servers><server name="127.0.0.1"><room name="Sales">
//     <user name="anna" password="..." />
//     <doctype id="1" name="Invoice"><index name="Invoice No" /></doctype>
//   </room></server></servers>
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ManagedJClient
{
    public class VWJClient
    {
        private readonly string dataFile;
        private readonly Dictionary<int, XElement> sessions = new Dictionary<int, XElement>();
        private int lastSession;

        public VWJClient(string cacheFolder, string logFile, string libPath, string jrePath, string sysPath)
        {
            dataFile = Path.Combine(sysPath, "Contentverse.xml");
        }

        /// <summary>Logs in to a room of a server; returns the session id (never 0).</summary>
        public int login(string server, string room, string user, string password)
        {
            if (!File.Exists(dataFile))
            {
                throw new VWCException("Server " + server + " can't be reached: no " + dataFile);
            }

            XElement serverData = XDocument.Load(dataFile).Root.Elements("server")
                .FirstOrDefault(s => (string)s.Attribute("name") == server);
            if (serverData == null)
            {
                throw new VWCException("Server " + server + " not found");
            }

            XElement roomData = serverData.Elements("room").FirstOrDefault(r => (string)r.Attribute("name") == room);
            if (roomData == null)
            {
                throw new VWCException("Room " + room + " not found on " + server);
            }

            if (!roomData.Elements("user").Any(u => (string)u.Attribute("name") == user
                                                    && (string)u.Attribute("password") == password))
            {
                throw new VWCException("Invalid user name or password");
            }

            sessions.Add(++lastSession, roomData);
            return lastSession;
        }

        public void logout(int sessionId)
        {
            sessions.Remove(sessionId);
        }

        public JVWDocTypeArray getDocTypes(int sessionId)
        {
            var types = new JVWDocTypeArray();
            foreach (XElement type in Room(sessionId).Elements("doctype"))
            {
                types.Add(new JVWDocType((int)type.Attribute("id"), (string)type.Attribute("name")));
            }

            return types;
        }

        public void FreeDocTypes(JVWDocTypeArray docTypes)
        {
            docTypes.Clear();
        }

        /// <summary>Reads the indices of the type with type's id into type; 0 on success.</summary>
        public int getDocTypeIndices(int sessionId, JVWDocType type)
        {
            XElement data = Room(sessionId).Elements("doctype").FirstOrDefault(t => (int)t.Attribute("id") == type.getId());
            if (data == null)
            {
                return -1;
            }

            foreach (XElement index in data.Elements("index"))
            {
                type.getIndices().Add(new JVWIndex((string)index.Attribute("name")));
            }

            return 0;
        }

        private XElement Room(int sessionId)
        {
            if (!sessions.TryGetValue(sessionId, out XElement room))
            {
                throw new VWCException("Invalid session " + sessionId);
            }

            return room;
        }
    }
}
