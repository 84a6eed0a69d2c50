namespace syleto
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The driver registry of an engine: a factory per driver name, and one opened data source per
    /// driver and connection string, kept until the registry is released. Sessions serialise their
    /// statements on the data source they get here.
    /// </summary>
    internal class Lvi
    {
        private readonly Dictionary<string, Lvb> factories = new Dictionary<string, Lvb>();

        private readonly Dictionary<string, LvL> opened = new Dictionary<string, LvL>();

        private LvE logger;

        // register the factory for a driver
        public void a(string name, Lvb factory)
        {
            lock (this)
            {
                this.factories[name] = factory;
            }
        }

        public void b(LvE logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns the data source for the driver and connection string, creating and opening it on
        /// first use. An unregistered driver or a source that fails to open throws.
        /// </summary>
        public LvL T(string driver, string connectionString, string protocol)
        {
            string key = driver + "\n" + connectionString;
            lock (this)
            {
                LvL source;
                if (this.opened.TryGetValue(key, out source))
                {
                    return source;
                }
                Lvb factory;
                if (driver == null || !this.factories.TryGetValue(driver, out factory))
                {
                    throw new LC("Driver", ResourceMessages.Format("The driver '{0}' is not registered.", driver));
                }
                source = factory.qv(driver, connectionString, protocol);
                try
                {
                    source.MG();
                }
                catch (Exception e)
                {
                    if (this.logger != null)
                    {
                        this.logger.Write(0, "Drivers", dHQ.R(e));
                    }
                    throw;
                }
                this.opened[key] = source;
                return source;
            }
        }

        // close every opened data source
        public void l()
        {
            lock (this)
            {
                foreach (LvL source in this.opened.Values)
                {
                    try
                    {
                        source.MD();
                    }
                    catch (Exception e)
                    {
                        if (this.logger != null)
                        {
                            this.logger.Write(1, "Drivers", dHQ.R(e));
                        }
                    }
                }
                this.opened.Clear();
            }
        }
    }
}
