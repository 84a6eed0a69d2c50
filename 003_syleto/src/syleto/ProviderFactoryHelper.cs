/*
 * Static helpers behind DbProviderConnection's choice of provider. They resolve ADO.NET factories
 * by invariant name, return the ODBC factory, and load a provider factory type from an assembly
 * beside an ODBC driver. ReadDsn reads a DSN's settings into a DbConnectionStringBuilder: it lists
 * the DSN's keys and reads each value. It expands a _persist_ entry into several settings and
 * passes secret keys through Lvm.f, all while Lvu is switched by Lvu.R for the duration of the
 * read.
 */
namespace syleto
{
    using System;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.IO;
    using System.Reflection;

    internal sealed class ProviderFactoryHelper
    {
        public static DbProviderFactory GetFactory(String invariantName)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory(invariantName);
            return factory;
        }

        public static DbProviderFactory GetOdbcFactory()
        {
            DbProviderFactory factory = OdbcFactory.Instance;
            return factory;
        }

        public static String NormalizeDriverPath(String path)
        {
            String directory, result;
            if (path == null)
            {
                result = path;
            }
            else
            {
                directory = Path.GetDirectoryName(path);
                // A driver inside a folder whose name ends in 4.0 is mapped to the same file one
                // folder up; for example, C:\drv\4.0\x.dll becomes C:\drv\x.dll. A bare file name
                // has an empty directory and is returned unchanged.
                if (directory.EndsWith("4.0"))
                {
                    result = Path.Combine(Path.GetDirectoryName(directory), Path.GetFileName(path));
                }
                else
                {
                    result = path;
                }
            }
            return result;
        }

        public static DbProviderFactory LoadCDataFactory(String driverPath)
        {
            DbProviderFactory factory = null;
            try
            {
                String fileName = ib.E(driverPath);
                // The assembly sits in the driver's directory, with ODBC in its file name replaced
                // by ODBCm.
                String assemblyFile = fileName.Replace("ODBC", "ODBCm");
                String assemblyPath = ib.H(driverPath) + Path.DirectorySeparatorChar + assemblyFile;
                String providerName = GetProviderName(assemblyFile);
                // No factory is created when the file name yields no third part or the assembly
                // has no type of the expected name. Errors from Assembly.LoadFrom propagate
                // because the finally block is empty.
                if (providerName != null)
                {
                    String typeName = GetFactoryTypeName(providerName);
                    Assembly assembly = Assembly.LoadFrom(assemblyPath);
                    if (assembly != null)
                    {
                        Type type = assembly.GetType(typeName);
                        if (type != null)
                        {
                            factory = (DbProviderFactory)Activator.CreateInstance(type);
                        }
                    }
                }
            }
            finally { }
            DbProviderFactory result = factory;
            return result;
        }

        public static DbConnectionStringBuilder ReadDsn(String platform, String dsn)
        {
            int mode = 2;
            // Mode 1 is used when the platform contains 32, and mode 2 otherwise, including for an
            // empty platform.
            if (!String.IsNullOrEmpty(platform) && platform.Contains("32"))
            {
                mode = 1;
            }

            DbConnectionStringBuilder settings = new DbConnectionStringBuilder();
            short previousMode = Lvu.W();
            try
            {
                // The value from Lvu.W is saved, Lvu.R(2) is called only if that value differs,
                // and the saved value is restored in finally even when the read throws.
                if (previousMode != 2)
                {
                    Lvu.R(2);
                }

                String keys;
                // Called with a null key, Lvu.V yields the names read back below as a
                // NUL-separated string; an empty result raises the missing-DSN error.
                Lvu.V(mode, dsn, null, "", out keys, "ODBC.INI");
                if (String.IsNullOrEmpty(keys))
                {
                    throw ResourceMessages.CreateError("Read_DSNConnectionString", "The DSN '{0}' does not exist.", new object[] { dsn });
                }
                if (!String.IsNullOrEmpty(keys))
                {
                    String[] names = keys.Split(new char[] { '\0' });
                    for (int index = 0; index < names.Length; index++)
                    {
                        String key = names[index];
                        if (ib.TO(key))
                        {
                            continue;
                        }

                        String value;
                        Lvu.V(mode, dsn, key, "", out value, "ODBC.INI");
                        // The _persist_ value is decoded with Lvm.i when that succeeds and is used
                        // raw otherwise. Each entry Er reads from it becomes its own setting.
                        if (key.Equals("_persist_", StringComparison.InvariantCultureIgnoreCase))
                        {
                            String decoded;
                            if (!Lvm.i(value, out decoded))
                            {
                                decoded = value;
                            }
                            Er reader = new Er(decoded);
                            EC entry;
                            while ((entry = reader.i()) != null)
                            {
                                settings.Add(entry.i, entry.c);
                            }
                        }
                        else
                        {
                            // Other keys with the _persist_ prefix, and the three password names,
                            // pass through Lvm.f before they are stored.
                            if (IsSecretKey(key))
                            {
                                value = Lvm.f(value);
                            }
                            settings.Add(key, value);
                        }
                    }
                }
            }
            finally
            {
                if (previousMode != 2)
                {
                    Lvu.R(previousMode);
                }
            }
            return settings;
        }

        public static String GetValue(DbConnectionStringBuilder settings, String name, String defaultValue)
        {
            // The first key that ib.dk matches wins and its value is cast to string; the default
            // is used only when no key matches.
            foreach (String key in settings.Keys)
            {
                if (ib.dk(key, name))
                {
                    return (String)settings[key];
                }
            }
            return defaultValue;
        }

        private static String GetProviderName(String fileName)
        {
            String[] parts = ib.db(fileName, ".");
            String result;
            // For example, a file name whose parts from ib.db on dots are a, b, Foo and dll gives
            // Foo; fewer than three parts give null.
            if (parts != null && parts.Length > 2)
            {
                result = parts[2];
            }
            else
            {
                result = null;
            }
            return result;
        }

        private static String GetFactoryTypeName(String providerName)
        {
            String format = "System.Data.CData.{0}.{1}ProviderFactory";
            // Both placeholders get the provider name, so Foo gives a type named
            // FooProviderFactory in namespace Foo under the fixed prefix.
            String result = String.Format(format, providerName, providerName);
            return result;
        }

        private static bool IsSecretKey(String key)
        {
            String[] names;
            if (key != null && key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            names = new String[3];
            names[0] = "FirewallPassword";
            names[1] = "Password";
            names[2] = "ProxyPassword";
            String[] secretNames = names;
            for (int index = 0; index < secretNames.Length; ++index)
            {
                String name = secretNames[index];
                if (ib.dk(name, key))
                    return true;
            }
            return false;
        }
    }
}
