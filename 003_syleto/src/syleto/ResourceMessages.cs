/*
 * Supplies the display text for message keys used across the program through a single static
 * Instance. The constructor fills a dNk table that maps each key to its text. P looks a key up
 * only when the requested culture equals ik.t, and otherwise falls back to the key itself. Format
 * and CreateError pass Instance, the key and the arguments to ik, so callers never build their own
 * instance. A key must match the registered text character for character, including punctuation
 * and placeholders, for the stored wording to be used.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Windows.Forms;

namespace syleto
{
    /// <summary>
    /// Defines the resource messages of the remoting server.
    /// </summary>
    internal class ResourceMessages : di
    {
        /// <summary>
        /// messages maps the key a caller passes to the text that is shown, and the two can differ
        /// in wording, as in the timeout entry.
        /// </summary>
        private dNk<string, string> messages = null;

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        protected internal ResourceMessages()
        {
            // The table is filled once per instance. Instance is the only instance created here,
            // so this runs when that static field is initialized.
            messages = new dNk<string, string>();

            messages.d("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            messages.d("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            // Key and value differ here: a caller passing "The request operation timed out." gets
            // "The request operation is timeout." back from P.
            messages.d("The request operation timed out.", "The request operation is timeout.");
            messages.d("This operation is not supported.", "The operation is not supported.");
            messages.d("The {0} protocol is not supported in this version of {1}.", "The {0} protocol is not supported in this version of {1}.");
            messages.d("The remoting server can't write to the log file at '{0}'. Error: {1}.", "The remoting server can't write to the log file at '{0}'. Error: {1}.");

            messages.d("The connection string cannot be empty.", "The connection string cannot be empty.");
            // StartService, StopService and StartGateway use this key. The stored text has a comma
            // where the key has a period, so after filling, 'A' and 'B' read as "The service 'A'
            // can't be started, Error: 'B'."
            messages.d("The service '{0}' can't be started. Error: '{1}'.", "The service '{0}' can't be started, Error: '{1}'.");
            // StartService passes this key, and P turns it into "The service '{0}' is started
            // successful.".
            messages.d("The service '{0}' started successfully.", "The service '{0}' is started successful.");
            messages.d("The service '{0}' is stopped.", "The service '{0}' is stopped.");
            messages.d("The database [{0}] connection string is {1}.", "The database [{0}] connection string is {1}.");
            messages.d("Connection test successful.", "Test connection successful.");

            // The stored text has no {1} placeholder, so the port given with this key has nowhere
            // to appear.
            messages.d("{0} running on port {1}.", "{0} remoting server starts.");
            messages.d("The SQL Broker server is starting.", "SQL Broker server is starting.");
            messages.d("Local port: {0}.", "Local port: {0}.");
            messages.d("Error: {0}", "Error: {0}");
            messages.d("The SQL Broker daemon cannot be started.", "The SQL Broker daemon could not be started.");

            // This group holds help and option descriptions for the command line. Of this first
            // run, only the help line is registered by CommandOptions.GetOptions.
            messages.d("Display this help and exit.", "Display this help and exit.");
            messages.d("The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.", "The database that clients will use to connect. If multiple databases are specified in the config file, connections are allowed to only the database specified on the command line.");
            messages.d("The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.", "The user allowed to connect. Use a configuration file to configure multiple users. If a user is specified on the command line, then only that user is given access.");
            messages.d("The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.", "The password for the user specified with the user option. If both user and password are set on the command line, the users section in the config file is ignored.");
            messages.d("The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.", "The connection string used to connect to the data source being surfaced.  If no connection string is specified on the command line, the connection string is read from the config file.");
            // Defaults named in these texts, such as port 3306 and 25 connections, are only
            // wording; nothing here sets them.
            messages.d("The port number to use to listen for TCP/IP connections. The default is 3306.", "The port number to use to listen for TCP/IP connections. The default is 3306.");
            messages.d("The maximum number of allowed TCP/IP connections. The default value is 25 connections.", "The maximum number of allowed TCP/IP connections. The default value is 25 connections.");
            messages.d("The session timeout time in seconds. The default is 20.", "The session timeout time in seconds. The default is 20.");
            messages.d("The path of the configuration file for the daemon.", "The path of configuration file for the daemon.");
            messages.d("The protocol used for remoting. The options are MYSQL or TDS. The default value is MYSQL.", "The protocol used for remoting. The options are: MYSQL or TDS. The default value is MYSQL.");
            messages.d("The path of the logfile.", "The path of the logfile.");
            messages.d("The verbosity of the log. The options are 1 (errors only) or 2 (informational). The default is 1.", "The verbosity of the log. The options are 1 (errors only), 2 (informational). The default is 1.");
            messages.d("The database to test the connection with. If this property is not specified, the default database is used.", "The database to test the connection with. If this property is not specified, the default database is used.");
            messages.d("Displays the NodeId of this machine.", "Displays the NodeId of this machine.");
            messages.d("Displays the version of the driver.", "Displays the version of the driver.");
            messages.d("Installs the license on this machine. This option will prompt you for the type of license and other details.", "Installs the license on this machine. This option will prompt you for the type of license and other details.");
            messages.d("Installs the remoting service.", "Install remoting service.");
            messages.d("Uninstalls the remoting service.", "Uninstall remoting service.");

            // Connection and query event texts. Placeholders are numbered from {0} in the order
            // the caller passes its arguments.
            messages.d("Incoming connection request from {0}:{1}.", "Incoming connection request from: {0}:{1}.");
            messages.d("User {0} connected from {1}:{2}.", "User {0} connected from {1}:{2}.");
            // The stored text rewords the key, so the output reads "The query fails, the reason
            // is" rather than the key's phrasing.
            messages.d("The query failed: '{0}'.", "The query fails, the reason is '{0}'.");
            messages.d("The {0} successful: {1} results ({2} ms).", "The {0} successful: {1} results ({2} ms).");

            messages.d("The DSN '{0}' does not exist.", "The DSN '{0}' does not exist.");
            messages.d("The database '{0}' doesn't exist.", "The database '{0}' doesn't exist.");
            messages.d("The DbProviderFactory can't be instantiated with {0}, {1}.", "The DbProviderFactory can't be instanced with {0}, {1}.");
            // RemotingServer uses this key for unknown names in StartService and StopService.
            messages.d("The {0} service doesn't exist.", "The {0} service doesn't exist.");

            // These are the gateway start and stop failures from RemotingServer, where {0}
            // receives the text ib.jW produces from the exception.
            messages.d("Error starting the gateway. {0}.", "Error starting the gateway. {0}.");
            messages.d("Error stopping the gateway. {0}.", "Error stopping the gateway. {0}.");

            // Prompt and validation texts that refer to buttons and menus. Embedded \r\n line
            // breaks are part of the key, so a caller must pass them exactly.
            messages.d("The settings will be saved before the start action. Do you want to continue?", "The settings will be saved before the start action. Do you want to continue?");
            messages.d("The settings will be saved before the restart action. Do you want to continue?", "The settings will be saved before the restart action. Do you want to continue?");
            messages.d("Saving settings failed.", "Saving settings failed.");
            messages.d("The {0} service {1}.", "The {0} service {1}.");
            messages.d("The server fingerprint is empty. Please click \"Test SSH Connection\" button to update the server fingerprint first.", "The server fingerprint is empty. Please click \"Test SSH Connection\" button to update the server fingerprint first.");
            messages.d("The certificate is empty. Please select a certificate first in \"Other\" > \"Additional Settings\" first.", "The certificate is empty. Please select a certificate first in \"Other\" > \"Additional Settings\" first.");
            messages.d("Unable to save the settings.", "Unable to save the settings.");
            messages.d("The settings will be saved before the stop action. Do you want to continue?", "The settings will be saved before the stop action. Do you want to continue?");
            messages.d("Successfully established an outgoing SSH connection.", "Successfully established an outgoing SSH connection.");
            messages.d("Test failed. {0}.", "Test failed. {0}.");
            messages.d("Failed to stop thread. {0}.", "Failed to stop thread. {0}.");
            messages.d("Failed to start thread. {0}.", "Failed to start thread. {0}.");
            messages.d("Failed to stop process. {0}.", "Failed to stop process. {0}.");
            messages.d("Failed to start process. {0}.", "Failed to start process. {0}.");
            messages.d("Are you sure you want to exit?", "Are you sure you want to exit?");

            messages.d("Delete the service '{0}'.\r\nAre you sure?", "Delete the service '{0}'.\r\nAre you sure?");
            messages.d("Delete the user '{0}'.\r\nAre you sure?", "Delete the user '{0}'.\r\nAre you sure?");
            messages.d("User can't be empty.", "User can't be empty.");
            messages.d("The user {0} exists already.", "The user {0} exists already.");
            messages.d("The service name can't be empty.", "The service name can't be empty.");
            messages.d("The service name {0} exists already.", "The service name {0} exists already.");
            messages.d("Please select a datasource.", "Please select a datasource.");

            // This key holds literal line breaks plus both the host and fingerprint placeholders,
            // so a change to it must be matched in every caller.
            messages.d("The authenticity of host '{0}' cannot be established.\r\nThe server's fingerprint is:\r\n\r\n{1}\r\n\r\nDo you want to continue connecting?", "The authenticity of host '{0}' cannot be established.\r\nThe server's fingerprint is:\r\n\r\n{1}\r\n\r\nDo you want to continue connecting?");

            // Texts for installing, uninstalling, starting and checking the Windows service, each
            // taking the service name and, where present, an error text.
            messages.d("The service name is not specified.", "The service name is not specified.");
            messages.d("Service {0} status: {1}.", "Service {0} status: {1}.");
            messages.d("The service {0} is installing ...", "The service {0} is installing ...");
            messages.d("The service {0} was installed successfully.", "The service {0} was installed successfully.");
            messages.d("The service {0} is uninstalling ...", "The service {0} is uninstalling ...");
            messages.d("The service {0} was uninstalled successfully.", "The service {0} was uninstalled successfully.");
            messages.d("Uninstalling legacy service '{0}' failed. {1}.", "Uninstalling legacy service '{0}' failed. {1}.");
            messages.d("Getting the Windows service {0} start mode failed. {1}.", "Getting the Windows service {0} start mode failed. {1}.");
            messages.d("Setting the Windows service {0} start mode failed. {1}.", "Setting the Windows service {0} start mode failed. {1}.");
            messages.d("Starting the SQL Broker:{0} Win32 Service...", "Starting the SQL Broker:{0} Win32 Service...");
            messages.d("Failed to start the SQL Broker Win32 Service. {0}.", "Failed to start the SQL Broker Win32 Service. {0}.");
            messages.d("Win32 status did not change within the expected time interval", "Win32 status did not change within the expected time interval");
            messages.d("The expected status was {0}, but the actual status is {1}.", "The expected status was {0}, but the actual status is {1}.");
            messages.d("{0} Win32 Service started.", "{0} Win32 Service started.");
            messages.d("{0} Win32 Service stopped.", "{0} Win32 Service stopped.");

            // The descriptions from GetOptions draw on the entries from "Install the windows
            // service." through "The name of remoting .ini file.", along with "Display this help
            // and exit." and "Start windows service.".
            messages.d("The product name must be specified.", "The product name must be specified.");
            messages.d("The file '{0}' does not exist.", "The file '{0}' does not exist.");
            messages.d("Install the windows service.", "Install the windows service.");
            messages.d("Uninstall the windows service.", "Uninstall the windows service.");
            messages.d("The start type of windows service to install.", "The start type of windows service to install.");
            messages.d("Import remoting setting from ini file.", "Import remoting setting from ini file.");
            messages.d("The name of product", "The name of product");
            messages.d("The name of remoting .ini file.", "The name of remoting .ini file.");
            messages.d("Display this help and exit.", "Display this help and exit.");
            messages.d("An error occurred while attempting to access the help:{0}", "An error occurred while attempting to access the help:{0}");
            messages.d("Start windows service.", "Start windows service.");
            messages.d("Failed to install Windows service {0} failed. {1}.", "Failed to install Windows service {0} failed. {1}.");
            messages.d("Failed to set Windows service {0} description. {1}.", "Failed to set Windows service {0} description. {1}.");

        }

        /// <summary>
        /// Gets the resource string for the specified value.
        /// </summary>
        /// <param name="culture"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string P(string culture, string key)
        {
            // The key is the fallback: any culture other than ik.t, or a lookup that yields null,
            // returns the key unchanged.
            string defaultVal = key;
            string tVal;

            // culture is dereferenced by Equals, so a null culture is not accepted here.
            if (culture.Equals(ik.t))
            {
                tVal = messages.W(key);

                if (tVal != null)
                {
                    defaultVal = tVal;
                }
            }

            return defaultVal;
        }

        public static string Format(string key, params object[] args)
        {
            // Format and CreateError both go through ik with Instance, so any lookup they cause
            // sees this table.
            string val = ik.k(Instance, key, args);
            return val;
        }

        public static LC CreateError(string code, string key, params object[] args)
        {
            LC error = ik.b(Instance, code, key, args);
            return error;
        }

        /// <summary>
        /// Instance is created when the type is first used. It is a public, non-readonly field, so
        /// assigning it replaces the table that every Format and CreateError call uses.
        /// </summary>
        public static ResourceMessages Instance = new ResourceMessages();
    }
}
