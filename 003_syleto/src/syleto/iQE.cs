/*
 * Stores the broker configuration in the Windows registry under one root key: general values sit
 * on the root itself, with Services, Users and Gateway subkeys below it. Each Read method starts
 * from the base class result and overrides only the fields whose registry values exist and
 * convert, so missing values keep their base defaults. The section Write methods call the base
 * first and then write registry values. The root key is opened read-only at construction and
 * reopened writable before the first write. Passwords pass through DataProtector with the class's
 * key constant, and the value helpers pass failures to AddError instead of throwing.
 */
namespace syleto
{
    using EvdeFen.SQLBroker;
    using Microsoft.Win32;
    using System;

    internal class iQE : ConfigurationStoreBase
    {
        /// <summary>
        /// Passed to every Protect and Unprotect call, so reading and writing use the same key.
        /// </summary>
        private const string PasswordEncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// Parent under which subKeyName is opened or created. This class never closes it.
        /// </summary>
        private RegistryKey baseKey;
        /// <summary>
        /// Handle to the configuration key. It is null whenever opening failed; in that case reads
        /// return the base results and writes stop early.
        /// </summary>
        private RegistryKey rootKey;
        /// <summary>
        /// True until the first write swaps the read-only handle from the constructor for a
        /// writable one.
        /// </summary>
        private bool reopenPending;
        private string subKeyName;

        public iQE(RegistryKey baseKey, string subKeyName)
        {
            this.baseKey = baseKey;
            this.subKeyName = subKeyName;
            // Opened read-only so that reading never creates the key. A missing key gives null and
            // an AddError entry.
            this.rootKey = this.OpenRootKey(false);
            this.reopenPending = true;
        }

        public override void Write(BrokerConfiguration settings)
        {
            // Needed first because the handle from the constructor cannot be written to.
            this.EnsureRootKey();
            if (this.rootKey == null)
            {
                // With no root key nothing is written, not even through base.Write.
                return;
            }
            // Every subkey tree under the root is removed before base.Write runs, so the tree
            // holds only keys written after this point. Values stored directly on the root are not
            // touched here.
            this.DeleteSubKeys(this.rootKey);
            base.Write(settings);
            // When General.Enabled, stored as RunAsService, is true, each configured server that
            // has no installed Windows service gets one, with its start type taken from Mode.
            // Servers that are already installed are left as they are.
            if (settings.General.Enabled)
            {
                using (dmv<ServerEntry> serviceEnumerator = settings.Servers.x())
                {
                    while (serviceEnumerator.MoveNext())
                    {
                        ServerEntry service = serviceEnumerator.Current;
                        if (!ServiceOperations.IsInstalled(ServiceOperations.GetWindowsServiceName(service.Name)))
                        {
                            ServiceOperations.InstallService(service.Name, ServiceOperations.GetStartTypeName(service.Mode));
                        }
                    }
                }
            }
        }

        public override GeneralSettings ReadGeneral()
        {
            GeneralSettings settings = base.ReadGeneral();
            if (this.rootKey == null)
            {
                return settings;
            }
            // Each field below is set only when the helper returns a value. A null means the value
            // was missing or unreadable, and the field keeps the base default.
            bool? flag = this.ReadBool("Advanced", this.rootKey, "RunAsService");
            if (flag.HasValue)
            {
                settings.Enabled = flag.Value;
            }
            int? number = this.ReadInt("Advanced", this.rootKey, "IdleConnectionTimeout");
            if (number.HasValue)
            {
                settings.MaxConnections = number.Value;
            }
            number = this.ReadInt("Advanced", this.rootKey, "MaxConnections");
            if (number.HasValue)
            {
                settings.Timeout = number.Value;
            }
            flag = this.ReadBool("Advanced", this.rootKey, "AllowAllDrivers");
            if (flag.HasValue)
            {
                settings.Verbose = flag.Value;
            }
            // With the SSL prefix, the certificate values are read from SSLCertificateSubject,
            // SSLCertificateStore, SSLCertificatePassword and SSLCertificateStoreType on the root
            // key.
            LNS certificate = this.ReadCertificate("Advanced", this.rootKey, "SSL");
            if (certificate != null)
            {
                settings.Certificate = certificate;
            }
            // Log values come from the root key as well, and are written into the Proxy object the
            // settings already hold.
            this.ReadLogSettings("Advanced", this.rootKey, settings.Proxy);
            return settings;
        }

        public override diu<ServerEntry> ReadServers()
        {
            // Servers found in the registry are appended to whatever list the base returns.
            diu<ServerEntry> services = base.ReadServers();
            if (this.rootKey == null)
            {
                return services;
            }
            using (RegistryKey servicesKey = this.rootKey.OpenSubKey("Services"))
            {
                // With no Services subkey, the base list comes back unchanged.
                if (servicesKey == null)
                {
                    return services;
                }
                // Each subkey of Services becomes one ServerEntry.
                foreach (string serviceKeyName in servicesKey.GetSubKeyNames())
                {
                    using (RegistryKey serviceKey = servicesKey.OpenSubKey(serviceKeyName))
                    {
                        ServerEntry service = this.CreateServer();
                        // A Name value inside the key wins, and the subkey's own name is used only
                        // when that value is absent.
                        string text = this.ReadString("Service", serviceKey, "Name");
                        if (text != null)
                        {
                            service.Name = text;
                        }
                        else
                        {
                            service.Name = serviceKeyName;
                        }
                        int? number = this.ReadInt("Service", serviceKey, "StartupType");
                        if (number.HasValue)
                        {
                            service.Mode = number.Value;
                        }
                        text = this.ReadString("Service", serviceKey, "ServiceType");
                        if (text != null)
                        {
                            service.Protocol = text;
                        }
                        text = this.ReadString("Service", serviceKey, "LocalHost");
                        if (text != null)
                        {
                            service.Host = text;
                        }
                        number = this.ReadInt("Service", serviceKey, "LocalPort");
                        if (number.HasValue)
                        {
                            service.Port = number.Value;
                        }
                        // A missing RemoteListeningPort falls back to the port read just above, so
                        // Port must be read first. Example: LocalPort 1433 with no
                        // RemoteListeningPort gives ListenPort 1433.
                        number = this.ReadInt("Service", serviceKey, "RemoteListeningPort");
                        if (number.HasValue)
                        {
                            service.ListenPort = number.Value;
                        }
                        else
                        {
                            service.ListenPort = service.Port;
                        }
                        bool? flag = this.ReadBool("Service", serviceKey, "EnableSSL");
                        if (flag.HasValue)
                        {
                            service.FirstFlag = flag.Value;
                        }
                        flag = this.ReadBool("Service", serviceKey, "ExposeOnGateway");
                        if (flag.HasValue)
                        {
                            service.SecondFlag = flag.Value;
                        }
                        // The Databases and Privileges subkeys are optional. When one is absent,
                        // nothing is added to Mappings or Rules.
                        using (RegistryKey databasesKey = serviceKey.OpenSubKey("Databases"))
                        {
                            if (databasesKey != null)
                            {
                                foreach (string databaseKeyName in databasesKey.GetSubKeyNames())
                                {
                                    MappingEntry database = this.CreateMapping();
                                    using (RegistryKey databaseKey = databasesKey.OpenSubKey(databaseKeyName))
                                    {
                                        // The key name is set first, so a Name value inside the
                                        // key, read by ReadDatabase, can replace it.
                                        database.Name = databaseKeyName;
                                        this.ReadDatabase(databaseKey, database);
                                    }
                                    service.Mappings.Add(database);
                                }
                            }
                        }
                        using (RegistryKey privilegesKey = serviceKey.OpenSubKey("Privileges"))
                        {
                            if (privilegesKey != null)
                            {
                                // Privileges are stored as values, not subkeys: each value name is
                                // the pattern and its data is the access level, parsed by
                                // ParseAccess.
                                foreach (string privilegeName in privilegesKey.GetValueNames())
                                {
                                    RuleEntry privilege = this.CreateRule();
                                    string value = Convert.ToString(privilegesKey.GetValue(privilegeName));
                                    privilege.Limit = ConfigurationStoreBase.ParseAccess(value);
                                    privilege.Pattern = privilegeName;
                                    // Filter ties the rule to the server's resolved name, so it
                                    // relies on Name having been decided above.
                                    privilege.Filter = service.Name;
                                    service.Rules.Add(privilege);
                                }
                            }
                        }
                        // Each server's log settings are read from its own key into that server's
                        // Proxy object.
                        this.ReadLogSettings("Service", serviceKey, service.Proxy);
                        services.Add(service);
                    }
                }
            }
            return services;
        }

        public override diu<UserEntry> ReadUsers()
        {
            // Users found in the registry are appended to the base list.
            diu<UserEntry> users = base.ReadUsers();
            if (this.rootKey == null)
            {
                return users;
            }
            using (RegistryKey usersKey = this.rootKey.OpenSubKey("Users"))
            {
                if (usersKey != null)
                {
                    foreach (string userKeyName in usersKey.GetSubKeyNames())
                    {
                        using (RegistryKey userKey = usersKey.OpenSubKey(userKeyName))
                        {
                            UserEntry user = this.CreateUser();
                            // As with databases, the key name is only a fallback, and ReadUser
                            // replaces it when the key holds a Name value.
                            user.Name = userKeyName;
                            this.ReadUser(userKey, user);
                            users.Add(user);
                        }
                    }
                }
            }
            return users;
        }

        public override SshSettings ReadSsh()
        {
            SshSettings gateway = base.ReadSsh();
            if (this.rootKey == null)
            {
                return gateway;
            }
            using (RegistryKey gatewayKey = this.rootKey.OpenSubKey("Gateway"))
            {
                // Without a Gateway key, the base gateway settings come back unchanged.
                if (gatewayKey != null)
                {
                    string text = this.ReadString("Gateway", gatewayKey, "Host");
                    if (text != null)
                    {
                        gateway.Host = text;
                    }
                    int? number = this.ReadInt("Gateway", gatewayKey, "Port");
                    if (number.HasValue)
                    {
                        gateway.Port = number.Value;
                    }
                    text = this.ReadString("Gateway", gatewayKey, "AuthMode");
                    if (text != null)
                    {
                        // AuthMode is stored as text and turned back into a number by
                        // ParseAuthMode. WriteSsh uses FormatAuthMode for the reverse step.
                        gateway.AuthMode = ConfigurationStoreBase.ParseAuthMode(text);
                    }
                    number = this.ReadInt("Gateway", gatewayKey, "Timeout");
                    if (number.HasValue)
                    {
                        gateway.Timeout = number.Value;
                    }
                    text = this.ReadString("Gateway", gatewayKey, "Username");
                    if (text != null)
                    {
                        gateway.User = text;
                    }
                    // The password is decrypted by ReadEncrypted. An empty stored string stays
                    // empty.
                    text = this.ReadEncrypted("Gateway", gatewayKey, "Password");
                    if (text != null)
                    {
                        gateway.Password = text;
                    }
                    // An empty prefix means the gateway certificate values are named
                    // CertificateSubject, CertificateStore and so on, directly on the Gateway key.
                    LNS certificate = this.ReadCertificate("Gateway", gatewayKey, "");
                    if (certificate != null)
                    {
                        gateway.Certificate = certificate;
                    }
                    text = this.ReadString("Gateway", gatewayKey, "ServerFingerprint");
                    if (text != null)
                    {
                        // When AuthMode is 3 and no certificate was read, the fingerprint is not
                        // applied and an error is recorded instead. In every other case the stored
                        // fingerprint goes into CertificateSubject. This depends on AuthMode and
                        // the certificate both being read above.
                        if (gateway.AuthMode == 3 && certificate == null)
                        {
                            this.AddError("Gateway", "ServerFingerprint", new Exception("The serverFingerprint is set to empty, because the certification is empty when authenticating with certification."));
                        }
                        else
                        {
                            gateway.CertificateSubject = text;
                        }
                    }
                    bool? flag = this.ReadBool("Gateway", gatewayKey, "AutoReconnect");
                    if (flag.HasValue)
                    {
                        gateway.Enabled = flag.Value;
                    }
                    number = this.ReadInt("Gateway", gatewayKey, "ReconnectInterval");
                    if (number.HasValue)
                    {
                        gateway.KeepAlive = number.Value;
                    }
                    number = this.ReadInt("Gateway", gatewayKey, "ReconnectCount");
                    if (number.HasValue)
                    {
                        gateway.MaxRetries = number.Value;
                    }
                }
            }
            return gateway;
        }

        public override void WriteGeneral(GeneralSettings authSettings)
        {
            // The base call comes before EnsureRootKey, so it still runs when the registry cannot
            // be opened.
            base.WriteGeneral(authSettings);
            this.EnsureRootKey();
            if (this.rootKey == null)
            {
                return;
            }
            // Every value on the root is cleared before rewriting, so a setting whose string is
            // now null does not keep its old value. Subkeys are not touched by this call.
            this.DeleteValues("Advanced", this.rootKey);
            this.WriteBool("Advanced", this.rootKey, "RunAsService", authSettings.Enabled);
            this.WriteInt("Advanced", this.rootKey, "IdleConnectionTimeout", authSettings.MaxConnections);
            this.WriteInt("Advanced", this.rootKey, "MaxConnections", authSettings.Timeout);
            this.WriteBool("Advanced", this.rootKey, "AllowAllDrivers", authSettings.Verbose);
            this.WriteCertificate("Advanced", this.rootKey, "SSL", authSettings.Certificate);
            this.WriteLogSettings("Advanced", this.rootKey, authSettings.Proxy);
        }

        public override void WriteServers(diu<ServerEntry> services)
        {
            base.WriteServers(services);
            this.EnsureRootKey();
            if (this.rootKey == null)
            {
                return;
            }
            // The key is opened or created without clearing it. Clearing stale servers depends on
            // the subkey deletion done in Write.
            using (RegistryKey servicesKey = this.OpenOrCreateSubKey(this.rootKey, "Services"))
            {
                if (servicesKey == null)
                {
                    return;
                }
                using (dmv<ServerEntry> serviceEnumerator = services.x())
                {
                    while (serviceEnumerator.MoveNext())
                    {
                        ServerEntry service = serviceEnumerator.Current;
                        // One subkey per server, named by its Name. Two servers with the same Name
                        // write into the same key, and the later one's values win.
                        using (RegistryKey serviceKey = this.OpenOrCreateSubKey(servicesKey, service.Name))
                        {
                            if (serviceKey == null)
                            {
                                // A server whose key cannot be created is skipped, and the others
                                // are still written.
                                continue;
                            }
                            this.WriteString("Services", serviceKey, "Name", service.Name);
                            this.WriteInt("Services", serviceKey, "StartupType", service.Mode);
                            this.WriteString("Services", serviceKey, "ServiceType", service.Protocol);
                            this.WriteString("Services", serviceKey, "LocalHost", service.Host);
                            this.WriteInt("Services", serviceKey, "LocalPort", service.Port);
                            // The value is omitted when it equals Port, which matches ReadServers
                            // falling back to Port when it is missing. Example: Port 1433 with
                            // ListenPort 1433 stores only LocalPort.
                            if (service.ListenPort != service.Port)
                            {
                                this.WriteInt("Services", serviceKey, "RemoteListeningPort", service.ListenPort);
                            }
                            this.WriteBool("Services", serviceKey, "EnableSSL", service.FirstFlag);
                            this.WriteBool("Services", serviceKey, "ExposeOnGateway", service.SecondFlag);
                            using (RegistryKey databasesKey = this.OpenOrCreateSubKey(serviceKey, "Databases"))
                            {
                                if (databasesKey != null)
                                {
                                    using (dmv<MappingEntry> databaseEnumerator = service.Mappings.x())
                                    {
                                        while (databaseEnumerator.MoveNext())
                                        {
                                            MappingEntry database = databaseEnumerator.Current;
                                            // Each mapping gets its own subkey named after it, so
                                            // mappings with equal names share one key.
                                            using (RegistryKey databaseKey = this.OpenOrCreateSubKey(databasesKey, database.Name))
                                            {
                                                if (databaseKey != null)
                                                {
                                                    this.WriteString("Databases", databaseKey, "Name", database.Name);
                                                    this.WriteString("Databases", databaseKey, "Driver", database.Source);
                                                    this.WriteString("Databases", databaseKey, "ConnectionString", database.Target);
                                                    if (!ib.TO(database.Alias))
                                                    {
                                                        this.WriteString("Databases", databaseKey, "Alias", database.Alias);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            using (RegistryKey privilegesKey = this.OpenOrCreateSubKey(serviceKey, "Privileges"))
                            {
                                if (privilegesKey != null)
                                {
                                    using (dmv<RuleEntry> privilegeEnumerator = service.Rules.x())
                                    {
                                        while (privilegeEnumerator.MoveNext())
                                        {
                                            RuleEntry privilege = privilegeEnumerator.Current;
                                            // Each rule becomes a value named by its pattern.
                                            // Rules that share a pattern overwrite each other, so
                                            // only the last one is kept.
                                            this.WriteString("Priveleges", privilegesKey, privilege.Pattern, ConfigurationStoreBase.FormatAccess(privilege.Limit));
                                        }
                                    }
                                }
                            }
                            // Log values are written onto the server key itself, where ReadServers
                            // looks for them.
                            this.WriteLogSettings("Services", serviceKey, service.Proxy);
                        }
                    }
                }
            }
        }

        public override void WriteUsers(diu<UserEntry> users)
        {
            base.WriteUsers(users);
            this.EnsureRootKey();
            if (this.rootKey == null)
            {
                return;
            }
            using (RegistryKey usersKey = this.OpenOrCreateSubKey(this.rootKey, "Users"))
            {
                using (dmv<UserEntry> userEnumerator = users.x())
                {
                    while (userEnumerator.MoveNext())
                    {
                        UserEntry user = userEnumerator.Current;
                        // One subkey per user, named by the user's Name.
                        using (RegistryKey userKey = this.OpenOrCreateSubKey(usersKey, user.Name))
                        {
                            if (userKey != null)
                            {
                                this.WriteString("Users", userKey, "Name", user.Name);
                                // A null password writes nothing, an empty one is stored as an
                                // empty string, and anything else is stored encrypted.
                                this.WriteEncrypted("Users", userKey, "Password", user.Password);
                                // Enabled is stored as IsAdministrator, and ReadUser reads it back
                                // into the same field.
                                this.WriteBool("Users", userKey, "IsAdministrator", user.Enabled);
                            }
                        }
                    }
                }
            }
        }

        public override void WriteSsh(SshSettings settings)
        {
            base.WriteSsh(settings);
            this.EnsureRootKey();
            if (this.rootKey == null)
            {
                return;
            }
            using (RegistryKey gatewayKey = this.OpenOrCreateSubKey(this.rootKey, "Gateway"))
            {
                this.WriteString("Gateway", gatewayKey, "Host", settings.Host);
                this.WriteInt("Gateway", gatewayKey, "Port", settings.Port);
                // Stored as text so that ReadSsh can parse it back with ParseAuthMode.
                this.WriteString("Gateway", gatewayKey, "AuthMode", ConfigurationStoreBase.FormatAuthMode(settings.AuthMode));
                this.WriteInt("Gateway", gatewayKey, "Timeout", settings.Timeout);
                this.WriteString("Gateway", gatewayKey, "Username", settings.User);
                this.WriteEncrypted("Gateway", gatewayKey, "Password", settings.Password);
                // Uses the same empty prefix as ReadSsh, so the names match on the way back.
                this.WriteCertificate("Gateway", gatewayKey, "", settings.Certificate);
                this.WriteString("Gateway", gatewayKey, "ServerFingerprint", settings.CertificateSubject);
                this.WriteBool("Gateway", gatewayKey, "AutoReconnect", settings.Enabled);
                this.WriteInt("Gateway", gatewayKey, "ReconnectInterval", settings.KeepAlive);
                this.WriteInt("Gateway", gatewayKey, "ReconnectCount", settings.MaxRetries);
            }
        }

        /// <summary>
        /// Sets only the fields whose values exist, leaving anything the caller set beforehand,
        /// such as Name taken from the key name.
        /// </summary>
        private void ReadDatabase(RegistryKey rk, MappingEntry db)
        {
            string text = this.ReadString("Database", rk, "Name");
            if (text != null)
            {
                db.Name = text;
            }
            text = this.ReadString("Database", rk, "Driver");
            if (text != null)
            {
                db.Source = text;
            }
            text = this.ReadString("Database", rk, "ConnectionString");
            if (text != null)
            {
                db.Target = text;
            }
            text = this.ReadString("Database", rk, "Alias");
            if (text != null)
            {
                db.Alias = text;
            }
        }

        /// <summary>
        /// Works like ReadDatabase for users; the password goes through ReadEncrypted, so it comes
        /// back decrypted.
        /// </summary>
        private void ReadUser(RegistryKey rk, UserEntry user)
        {
            string text = this.ReadString("User", rk, "Name");
            if (text != null)
            {
                user.Name = text;
            }
            text = this.ReadEncrypted("User", rk, "Password");
            if (text != null)
            {
                user.Password = text;
            }
            bool? flag = this.ReadBool("Database", rk, "IsAdministrator");
            if (flag.HasValue)
            {
                user.Enabled = flag.Value;
            }
        }

        /// <summary>
        /// Reads the four log values from the given key into the caller's ProxySettings object. It
        /// serves both the general settings and each server, and errorSection names the source in
        /// any error.
        /// </summary>
        private void ReadLogSettings(string errorSection, RegistryKey rk, ProxySettings logger)
        {
            bool? flag = this.ReadBool(errorSection, rk, "EnableLogs");
            if (flag.HasValue)
            {
                logger.Enabled = flag.Value;
            }
            string text = this.ReadString(errorSection, rk, "LogFile");
            if (text != null)
            {
                logger.Address = text;
            }
            text = this.ReadString(errorSection, rk, "LogMode");
            if (text != null)
            {
                // LogMode and LogRotation are stored as text and converted by the base parsers,
                // which mirror the Format calls in WriteLogSettings.
                logger.Port = ConfigurationStoreBase.ParseLogLevel(text);
            }
            text = this.ReadString(errorSection, rk, "LogRotation");
            if (text != null)
            {
                logger.Mode = ConfigurationStoreBase.ParseRotation(text);
            }
        }

        /// <summary>
        /// Uses the same value names as ReadLogSettings. LogFile is skipped when Address is null,
        /// because WriteString ignores nulls.
        /// </summary>
        private void WriteLogSettings(string errorSection, RegistryKey rk, ProxySettings logger)
        {
            this.WriteBool(errorSection, rk, "EnableLogs", logger.Enabled);
            this.WriteString(errorSection, rk, "LogFile", logger.Address);
            this.WriteString(errorSection, rk, "LogMode", ConfigurationStoreBase.FormatLogLevel(logger.Port));
            this.WriteString(errorSection, rk, "LogRotation", ConfigurationStoreBase.FormatRotation(logger.Mode));
        }

        /// <summary>
        /// All four values are read, and any read errors recorded, before the store check. The
        /// store type defaults to 1 when no value exists. A missing or empty store means there is
        /// no certificate, and null is returned.
        /// </summary>
        private LNS ReadCertificate(string sectionName, RegistryKey rk, string certType)
        {
            string subject = this.ReadString(sectionName, rk, certType + "CertificateSubject");
            string store = this.ReadString(sectionName, rk, certType + "CertificateStore");
            string password = this.ReadEncrypted(sectionName, rk, certType + "CertificatePassword");
            int storeType = 1;
            string text = this.ReadString(sectionName, rk, certType + "CertificateStoreType");
            if (text != null)
            {
                storeType = ConfigurationStoreBase.ParseStoreType(text);
            }
            if (string.IsNullOrEmpty(store))
            {
                return null;
            }
            try
            {
                return new LNS(storeType, store, password, subject);
            }
            catch (Exception exception)
            {
                this.AddError("", "", exception);
                return null;
            }
        }

        /// <summary>
        /// A null certificate writes empty strings for all four values. ReadCertificate later reads
        /// those back as no certificate, because the store is empty.
        /// </summary>
        private void WriteCertificate(string sectionName, RegistryKey rk, string certType, LNS certSetting)
        {
            string subject = "";
            string store = "";
            string password = "";
            string storeType = "";
            if (certSetting != null)
            {
                subject = certSetting.Ax();
                store = dHG.z(certSetting.y());
                password = certSetting.T();
                storeType = ConfigurationStoreBase.FormatStoreType(certSetting.b());
            }
            this.WriteString(sectionName, rk, certType + "CertificateSubject", subject);
            this.WriteString(sectionName, rk, certType + "CertificateStore", store);
            this.WriteEncrypted(sectionName, rk, certType + "CertificatePassword", password);
            this.WriteString(sectionName, rk, certType + "CertificateStoreType", storeType);
        }

        /// <summary>
        /// A missing value or any failure, including one from Unprotect, gives null. An empty
        /// string is returned as it is, without calling Unprotect.
        /// </summary>
        private string ReadEncrypted(string errorSection, RegistryKey rk, string settingName)
        {
            try
            {
                object value = rk.GetValue(settingName, null);
                if (value != null)
                {
                    string text = Convert.ToString(value);
                    if (!string.IsNullOrEmpty(text))
                    {
                        text = ODataClient.DataProtector.Unprotect(text, PasswordEncryptionKey, true);
                    }
                    return text;
                }
            }
            catch (Exception exception)
            {
                this.AddError(errorSection, settingName, exception);
            }
            return null;
        }

        /// <summary>
        /// Convert.ToBoolean turns the DWORD 1 written by WriteBool into true and 0 into false. A
        /// string value must read True or False; otherwise the FormatException is recorded and null
        /// is returned.
        /// </summary>
        private bool? ReadBool(string errorSection, RegistryKey rk, string settingName)
        {
            try
            {
                object value = rk.GetValue(settingName, null);
                if (value != null)
                {
                    return Convert.ToBoolean(value);
                }
            }
            catch (Exception exception)
            {
                this.AddError(errorSection, settingName, exception);
            }
            return null;
        }

        /// <summary>
        /// Convert.ToInt32 accepts the DWORD written by WriteInt and also numeric strings. Text
        /// that is not numeric, or a number out of range, is recorded as an error and gives null.
        /// </summary>
        private int? ReadInt(string errorSection, RegistryKey rk, string settingName)
        {
            try
            {
                object value = rk.GetValue(settingName, null);
                if (value != null)
                {
                    return Convert.ToInt32(value);
                }
            }
            catch (Exception exception)
            {
                this.AddError(errorSection, settingName, exception);
            }
            return null;
        }

        /// <summary>
        /// Any stored kind is converted to text. A missing value gives null, so callers keep their
        /// defaults.
        /// </summary>
        private string ReadString(string errorSection, RegistryKey rk, string settingName)
        {
            try
            {
                object value = rk.GetValue(settingName, null);
                if (value != null)
                {
                    return Convert.ToString(value);
                }
            }
            catch (Exception exception)
            {
                this.AddError(errorSection, settingName, exception);
            }
            return null;
        }

        /// <summary>
        /// A null value writes nothing and leaves any earlier value in place. An empty string is
        /// stored unencrypted, which matches ReadEncrypted skipping Unprotect for empty text.
        /// </summary>
        private void WriteEncrypted(string errorSection, RegistryKey rk, string settingName, string value)
        {
            try
            {
                if (value != null)
                {
                    string stored;
                    if (string.IsNullOrEmpty(value))
                    {
                        stored = value;
                    }
                    else
                    {
                        stored = ODataClient.DataProtector.Protect(value, PasswordEncryptionKey, true);
                    }
                    rk.SetValue(settingName, stored, RegistryValueKind.String);
                }
            }
            catch (Exception exception)
            {
                this.AddError(errorSection, settingName, exception);
            }
        }

        private void WriteBool(string errorSection, RegistryKey rk, string settingName, bool value)
        {
            try
            {
                // Stored as a DWORD 1 or 0, which ReadBool converts back.
                rk.SetValue(settingName, value ? 1 : 0, RegistryValueKind.DWord);
            }
            catch (Exception exception)
            {
                this.AddError(errorSection, settingName, exception);
            }
        }

        private void WriteInt(string errorSection, RegistryKey rk, string settingName, int value)
        {
            try
            {
                rk.SetValue(settingName, value, RegistryValueKind.DWord);
            }
            catch (Exception exception)
            {
                this.AddError(errorSection, settingName, exception);
            }
        }

        /// <summary>
        /// A null value is skipped, so any earlier value under that name stays in the key.
        /// </summary>
        private void WriteString(string errorSection, RegistryKey rk, string settingName, string value)
        {
            try
            {
                if (value != null)
                {
                    rk.SetValue(settingName, value, RegistryValueKind.String);
                }
            }
            catch (Exception exception)
            {
                this.AddError(errorSection, settingName, exception);
            }
        }

        /// <summary>
        /// With write access, a missing key is created; read-only opening never creates one. In
        /// both cases an exception or a null result is passed to AddError.
        /// </summary>
        private RegistryKey OpenRootKey(bool writeAccess)
        {
            RegistryKey key;
            try
            {
                key = this.baseKey.OpenSubKey(this.subKeyName, writeAccess);
                if (key == null && writeAccess)
                {
                    key = this.baseKey.CreateSubKey(this.subKeyName);
                }
            }
            catch (Exception exception)
            {
                this.AddError("", "", exception);
                return null;
            }
            if (key == null)
            {
                this.AddError("", "", new Exception(string.Format("Unable to open the registry. {0}/{1}", this.baseKey.Name, this.subKeyName)));
            }
            return key;
        }

        /// <summary>
        /// The first call closes the read-only handle and reopens the key writable. Later calls
        /// reopen only when the handle is null, so a failed open is retried on every write.
        /// </summary>
        private void EnsureRootKey()
        {
            if (this.reopenPending)
            {
                if (this.rootKey != null)
                {
                    this.rootKey.Close();
                }
                this.rootKey = this.OpenRootKey(true);
                this.reopenPending = false;
            }
            else if (this.rootKey == null)
            {
                this.rootKey = this.OpenRootKey(true);
            }
        }

        /// <summary>
        /// CreateSubKey opens the key when it exists and creates it otherwise, with write access to
        /// its subtree. A failure is recorded and gives null.
        /// </summary>
        private RegistryKey OpenOrCreateSubKey(RegistryKey parentKey, string subKeyName)
        {
            RegistryKey key;
            try
            {
                key = parentKey.CreateSubKey(subKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            catch (Exception exception)
            {
                this.AddError("", "", exception);
                return null;
            }
            if (key == null)
            {
                this.AddError("", "", new Exception(string.Format("Unable to create the subkey '{0}' on registry.", subKeyName)));
            }
            return key;
        }

        /// <summary>
        /// Removes every value of the key but none of its subkeys, and missing values are ignored.
        /// The first exception ends the loop, leaving the remaining values in place.
        /// </summary>
        private void DeleteValues(string sectionName, RegistryKey rk)
        {
            try
            {
                foreach (string valueName in rk.GetValueNames())
                {
                    rk.DeleteValue(valueName, false);
                }
            }
            catch (Exception exception)
            {
                this.AddError(sectionName, "", exception);
            }
        }

        /// <summary>
        /// Removes each child subtree. An exception ends the loop and is recorded, so children not
        /// yet reached remain.
        /// </summary>
        private void DeleteSubKeys(RegistryKey rk)
        {
            try
            {
                foreach (string keyName in rk.GetSubKeyNames())
                {
                    rk.DeleteSubKeyTree(keyName);
                }
            }
            catch (Exception exception)
            {
                this.AddError("", "", exception);
            }
        }
    }
}
