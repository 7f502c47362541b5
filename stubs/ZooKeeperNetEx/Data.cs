// Replacement for the ZooKeeperNetEx package (not served here): the records of
// org.apache.zookeeper.data that the project reads. Stat has the layout of the C client's
// struct Stat, which ZooKeeper.cs hands on to libzookeeper_mt.so.2 to fill.
using System.Runtime.InteropServices;

namespace org.apache.zookeeper.data
{
    [StructLayout(LayoutKind.Sequential)]
    public class Stat
    {
        private long _czxid;
        private long _mzxid;
        private long _ctime;
        private long _mtime;
        private int _version;
        private int _cversion;
        private int _aversion;
        private long _ephemeralOwner;
        private int _dataLength;
        private int _numChildren;
        private long _pzxid;

        public long getCzxid() => _czxid;
        public long getMzxid() => _mzxid;
        public long getCtime() => _ctime;
        public long getMtime() => _mtime;
        public int getVersion() => _version;
        public int getCversion() => _cversion;
        public int getAversion() => _aversion;
        public long getEphemeralOwner() => _ephemeralOwner;
        public int getDataLength() => _dataLength;
        public int getNumChildren() => _numChildren;
        public long getPzxid() => _pzxid;
    }

    public class Id
    {
        private readonly string _scheme;
        private readonly string _id;

        public Id(string scheme, string id)
        {
            _scheme = scheme;
            _id = id;
        }

        public string getScheme() => _scheme;
        public string getId() => _id;
    }

    public class ACL
    {
        private readonly int _perms;
        private readonly Id _id;

        public ACL(int perms, Id id)
        {
            _perms = perms;
            _id = id;
        }

        public int getPerms() => _perms;
        public Id getId() => _id;
    }
}
