using System.CodeDom.Compiler;
using System.Windows.Controls;
using ZooKeeperAssistant.Common;
using ZooKeeperAssistant.Controls;
using ZooKeeperAssistant.Models.TreeModels;

namespace ZooKeeperAssistant
{
    /// <summary>
    /// Holds no state yet; the constructor does nothing.
    /// </summary>
    public class AppStore
    {
        public AppStore()
        {
        }
    }
}
