/*
 * Holds one server's ServerModel for a tab, with change notification inherited from ViewModelBase.
 */
namespace ZooKeeperAssistant.ViewModels
{
    public class ServerTabViewModel : ViewModelBase
    {
        public ServerTabViewModel(ServerModel serverModel)
        {
            ServerModel = serverModel;
        }

        public ServerModel ServerModel { get; }
    }
}
