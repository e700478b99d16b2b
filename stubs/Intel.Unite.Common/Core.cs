// Stand-in for the hub SDK (Intel.Unite.Common), which no registry serves here: what the hub
// tells a module about users, hubs and keys, with only the members that AldeLor uses.
using System.Collections.Generic;

namespace Intel.Unite.Common.Core
{
    /// <summary>
    /// A key and its value, as the hub keeps session keys and properties.
    /// </summary>
    public class KeyValuePair
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A user connected to the hub.
    /// </summary>
    public class UserInfo
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public bool IsPresenting { get; set; }
    }

    /// <summary>
    /// A hub of the session.
    /// </summary>
    public class HubInfo
    {
        public string Name { get; set; }
        public bool IsPresenting { get; set; }
        public List<KeyValuePair> HubKeys { get; set; } = new List<KeyValuePair>();
    }
}
