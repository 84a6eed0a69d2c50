/*
 * Declares the command-line option names, registers a subset of them with descriptions, and parses
 * arguments against that set. GetOptions fills a new iQC through the AddOption overloads. The two
 * shorter overloads forward to the seven-argument form, filling in false, false and null. Parse
 * builds that set afresh on every call and hands it, with the raw arguments, to an iQG. Every
 * description passes through ResourceMessages.Format, so the text shown depends on the entries in
 * that class's message table.
 */
using System.ServiceProcess;
using System.Windows.Forms;
using System.Management;
using System.Security;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using EvdeFen.SQLBroker; // ServerConst

namespace syleto
{
    /// <summary>
    /// Define the options.
    /// </summary>
    internal class CommandOptions
    {
        /// <summary>
        /// Each field prefixed short_ holds a one-letter form and sits just before the long name it
        /// pairs with. The fields are static but not readonly, so any code can reassign them before
        /// GetOptions reads them.
        /// </summary>
        public static string short_c = "c";
        public static string connection = "connection";
        public static string short_d = "d";
        public static string database = "database";
        public static string short_f = "f";
        public static string config_file = "config-file";
        public static string short_g = "g";
        public static string logfile = "logfile";
        public static string logformat = "logformat";
        public static string short_upper_f = "F";
        public static string logrotationscheme = "logrotationscheme";
        public static string daemon_host = "daemon-host";
        public static string driver = "driver";
        public static string short_h = "h";
        public static string help = "help";
        public static string short_upper_p = "P";
        public static string port = "port";
        public static string short_p = "p";
        public static string password = "password";
        public static string session_timeout = "session-timeout";
        public static string client_timeout = "client-timeout";
        public static string short_u = "u";
        public static string user = "user";
        public static string short_m = "m";
        public static string max_connections = "max-connections";
        public static string ssh_host = "ssh-host";
        public static string ssh_port = "ssh-port";
        public static string ssh_user = "ssh-user";
        public static string ssh_password = "ssh-password";
        public static string ssh_tunnelport = "ssh-tunnelport";
        public static string short_v = "v";
        public static string verbosity = "verbosity";
        public static string ssl_cert = "ssl-cert";
        public static string ssl_subject = "ssl-subject";
        public static string ssl_password = "ssl-password";
        public static string register_service = "register-service";
        public static string unregister_service = "unregister-service";
        public static string service_starttype = "service-starttype";
        public static string is_start_service = "start-service";
        public static string import_setting = "import-setting";
        public static string product_name = "product-name";
        public static string file_name = "file-name";

        /// <summary>
        /// Build the options.
        /// </summary>
        /// <returns></returns>
        public static iQC GetOptions()
        {
            // Only eight options are registered here, and only help gets a short form; the other
            // seven pass null for shortForm.
            iQC result = new iQC();
            AddOption(result, help, short_h,
                ResourceMessages.Format("Display this help and exit."));
            // start-service, service-starttype, product-name and file-name take an argument and
            // reach the second branch of AddOption, which puts their own name in the argument
            // slot.
            AddOption(result, is_start_service, null,
                ResourceMessages.Format("Start windows service."), true);
            // Passing false for hasArgument sends register-service down the same first branch as
            // help, even though it uses the five-argument overload.
            AddOption(result, register_service, null,
                ResourceMessages.Format("Install the windows service."), false);
            // unregister-service and import-setting are flags whose flagValue is their own name,
            // so the third branch of AddOption builds them.
            AddOption(result, unregister_service, null,
                ResourceMessages.Format("Uninstall the windows service."), true, true, unregister_service);
            AddOption(result, service_starttype, null,
                ResourceMessages.Format("The start type of windows service to install."), true);
            AddOption(result, import_setting, null,
                ResourceMessages.Format("Import remoting setting from ini file."), true, true, import_setting);
            AddOption(result, product_name, null,
                ResourceMessages.Format("The name of product"), true);
            AddOption(result, file_name, null,
                ResourceMessages.Format("The name of remoting .ini file."), true);

            return result;
        }

        internal static void AddOption(iQC collection, string name, string shortForm,
                                  string description)
        {
            // Equivalent to hasArgument false, so the first branch of the full overload is taken.
            AddOption(collection, name, shortForm, description, false, false, null);
        }

        internal static void AddOption(iQC collection, string name, string shortForm,
                                  string description, bool hasArgument)
        {
            // isFlag is false and flagValue is null here, so a true hasArgument leads to the
            // second branch.
            AddOption(collection, name, shortForm, description, hasArgument, false, null);
        }

        internal static void AddOption(iQC collection, string name, string shortForm,
                                  string description, bool hasArgument, bool isFlag,
                                  string flagValue)
        {
            // The shape is chosen by hasArgument first and isFlag second; isFlag is ignored
            // whenever hasArgument is false.
            if (!hasArgument)
            {
                collection.u(new iQS().d(name).N(description).y(shortForm));
            }
            else if (!isFlag)
            {
                collection.u(new iQS().d(name).C().i(name).N(description).y(shortForm));
            }
            else
            {
                // This branch never calls y, so any shortForm passed with a flag is dropped, and
                // flagValue replaces name in the i call.
                collection.u(new iQS().d(name).C().i(flagValue).d().N(description).f());
            }
        }

        /// <summary>
        /// Parse the command arguments.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static iQW Parse(string[] args)
        {
            iQG parser = new iQG();
            // GetOptions runs on each call, so every parse repeats all the description lookups.
            iQW result = parser.Parse(GetOptions(), args);
            return result;
        }
    }
}
