// Stand-in for the hub SDK (Intel.Unite.Common), which no registry serves here: the messages
// between a module and its tile on the clients, with only the members that AldeLor uses.
using System.Text;
using Newtonsoft.Json;

namespace Intel.Unite.Common.Command
{
    /// <summary>
    /// A message between the module on the hub and its tile on the clients.
    /// </summary>
    public class Message
    {
        public int DataType { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Sends messages to the module's tile on the clients.
    /// </summary>
    public interface IMessageSender
    {
        bool TrySendMessage(Message message);
    }
}

namespace Intel.Unite.Common.Command.Serialize
{
    /// <summary>
    /// Turns commands into the bytes of a Message and back.
    /// </summary>
    public interface ICommandSerializer
    {
        byte[] Serialize(object command);
        T Deserialize<T>(byte[] data);
    }

    /// <summary>
    /// Serialises commands as UTF-8 JSON.
    /// </summary>
    public class JsonCommandSerializer : ICommandSerializer
    {
        public byte[] Serialize(object command)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(command));
        }

        public T Deserialize<T>(byte[] data)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }
    }
}
