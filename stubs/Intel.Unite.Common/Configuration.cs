// Stand-in for the hub SDK (Intel.Unite.Common), which no registry serves here: the hub's
// configuration as a module reads it, with only the members that AldeLor uses.
using System;
using System.Collections.Generic;
using Intel.Unite.Common.Core;

namespace Intel.Unite.Common.Configuration
{
    /// <summary>
    /// A configured module property.
    /// </summary>
    public class ConfigurationProperty
    {
        public KeyValuePair Property { get; set; }
    }

    /// <summary>
    /// A setting that a module's manifest offers to the hub's administrator.
    /// </summary>
    public class ConfigurationSetting
    {
    }

    /// <summary>
    /// The hub's common properties, such as the room Pin, and the module's own properties.
    /// </summary>
    public interface IConfigurationManager
    {
        event EventHandler CommonPropertiesUpdated;
        KeyValuePair GetCommonProperty(string key);
        Dictionary<string, string> GetCommonProperties();
        List<ConfigurationProperty> GetModuleProperties(Guid moduleId);
    }
}
