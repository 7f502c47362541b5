/*
 * An empty class with only a parameterless constructor and no state.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;

namespace ZooKeeperAssistant
{
    public class AppStore
    {
        public AppStore()
        {
        }
    }
}
