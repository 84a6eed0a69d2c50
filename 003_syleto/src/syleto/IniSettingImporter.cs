using System.ServiceProcess;
using System.Configuration.Install;
using System.Windows.Forms;
using EvdeFen.SQLBroker; // ServerConst

namespace syleto
{
    /// <summary>
    /// Defines an action applied to the remoting server.
    /// </summary>
    internal abstract class ServerAction
    {
        internal abstract void Apply(RemotingServer server);
    }

    /// <summary>
    /// Import ini file.
    /// </summary>
    internal class IniSettingImporter : ServerAction
    {
        private string user = null;
        private string password = null;
        private SshSettings pluginConfig;
        private ServerEntry serverConfig = null;

        /// <summary>
        /// Import configuration data from old ini file.
        /// </summary>
        /// <param name="server"></param>
        internal override void Apply(RemotingServer server)
        {
            // The import builds a configuration holding exactly one account and one server, along
            // with the plugin settings. Configure then replaces every account and server currently
            // held by the server.
            BrokerConfiguration config = new BrokerConfiguration();
            config.General = new GeneralSettings();
            config.Servers = new diu<ServerEntry>();
            config.Users = new diu<UserEntry>();

            UserEntry account = new UserEntry();
            account.Name = user;
            account.Password = password;
            config.Users.Add(account);

            config.Ssh = pluginConfig;
            config.Servers.Add(serverConfig);

            // A null listener means no trace listener is attached to the loggers that Configure
            // creates.
            server.Configure(config, null);
        }
    }
}
