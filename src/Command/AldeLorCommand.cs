using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using System.Text;

namespace AldeLor.Command
{
    /// <summary>
    /// A command between the hub and the AldeLor tile: the button that the tile shows, or the
    /// button that was pressed on it.
    /// </summary>
    public class AldeLorCommand
    {
        #region Data Members

        /// <summary>
        /// Buttons of the tile, and the tile's request for the current state. Client.html uses
        /// these numbers.
        /// </summary>
        public enum AldeLorButton
        {
            RequestState = 0,
            LaunchStore = 1,
            ExitStore = 2,
            LaunchAldeLor = 3,
            ExitAldeLor = 4
        }

        private readonly ICommandSerializer _serializer;

        /// <summary>
        /// The button that the tile shows or that was pressed.
        /// </summary>
        public AldeLorButton ButtonType { get; set; }

        #endregion Data Members

        /// <summary>
        /// Creates an empty command, as the serializer does when it reads one.
        /// </summary>
        public AldeLorCommand()
        {
        }

        /// <summary>
        /// Creates a command that is sent with the given serializer.
        /// </summary>
        public AldeLorCommand(ICommandSerializer serializer)
        {
            _serializer = serializer;
        }

        /// <summary>
        /// Builds the message that carries this command to the tile.
        /// </summary>
        public Message ToMessage()
        {
            return new Message { DataType = (int)ButtonType, Data = _serializer.Serialize(this) };
        }

        /// <summary>
        /// Gives the command as text for the log.
        /// </summary>
        public string PrintObject()
        {
            return Encoding.UTF8.GetString(_serializer.Serialize(this));
        }
    }
}
