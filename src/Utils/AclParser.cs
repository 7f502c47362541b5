using System.Collections.Generic;
using org.apache.zookeeper;
using org.apache.zookeeper.data;

namespace ZooKeeperAssistant.Utils
{
    public static class AclParser
    {
        /// <summary>
        /// Parses comma-separated "scheme:id:perms" entries. The id runs from the first ':' to the
        /// last, so a digest id may hold ':' itself; perms are letters of "cdrwa".
        /// </summary>
        public static List<ACL> Parse(string aclString)
        {
            List<ACL> acl = new List<ACL>();
            foreach (string entry in aclString.Split(','))
            {
                int first = entry.IndexOf(':');
                int last = entry.LastIndexOf(':');
                int perms = 0;
                foreach (char c in entry.Substring(last + 1))
                {
                    perms |= c switch
                    {
                        'r' => ZooDefs.Perms.READ,
                        'w' => ZooDefs.Perms.WRITE,
                        'c' => ZooDefs.Perms.CREATE,
                        'd' => ZooDefs.Perms.DELETE,
                        'a' => ZooDefs.Perms.ADMIN,
                        _ => 0,
                    };
                }

                acl.Add(new ACL(perms, new Id(entry.Substring(0, first), entry.Substring(first + 1, last - first - 1))));
            }

            return acl;
        }
    }
}
