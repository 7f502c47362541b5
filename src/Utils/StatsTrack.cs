using System.Text;

namespace ZooKeeperAssistant.Utils
{
    /// <summary>
    /// The count and bytes of a quota node, read from text such as "count=2,bytes=6" or ZooKeeper
    /// 3.8's limits "count=5,bytes=-1=;byteHardLimit=-1;countHardLimit=-1".
    /// </summary>
    public class StatsTrack
    {
        private readonly long _count;
        private readonly long _bytes;

        public StatsTrack(byte[] data)
        {
            foreach (string pair in Encoding.UTF8.GetString(data).Split(',', ';'))
            {
                string[] keyValue = pair.Split('=');
                if (keyValue[0] == "count")
                {
                    _count = long.Parse(keyValue[1]);
                }
                else if (keyValue[0] == "bytes")
                {
                    _bytes = long.Parse(keyValue[1]);
                }
            }
        }

        public override string ToString()
        {
            return "count=" + _count + ",bytes=" + _bytes;
        }
    }
}
