// Stand-in for the hub program: it loads AldeLorPlugin4 as the hub does, and delivers the hub's
// calls that are typed on its console, one command a line, until the input ends.
using System;
using System.Linq;
using System.Windows.Threading;
using AldeLor;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Core;
using Newtonsoft.Json.Linq;

namespace UniteHub
{
    public static class Program
    {
        public static void Main()
        {
            var context = new HubRuntimeContext();
            var module = new AldeLorPlugin4(context) { CurrentUiDispatcher = Dispatcher.CurrentDispatcher };
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var text = line.Trim();
                Console.WriteLine("> " + text);
                var (command, argument) = SplitFirstWord(text);
                try
                {
                    Run(module, context, command, argument);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{ex.GetType().Name}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Splits a text into its first word and the rest, which is empty when there is none.
        /// </summary>
        private static (string Word, string Remainder) SplitFirstWord(string text)
        {
            var words = text.Split(new[] { ' ' }, 2);
            return (words[0], words.Length > 1 ? words[1].Trim() : "");
        }

        /// <summary>
        /// Makes the hub's call that one command names.
        /// </summary>
        private static void Run(AldeLorPlugin4 module, HubRuntimeContext context, string command, string argument)
        {
            var users = context.SessionContext.Users;
            switch (command)
            {
                case "load":
                    module.Load();
                    break;
                case "unload":
                    module.Unload();
                    break;
                case "message":
                    // A tile command as Client.html sends it: its DataType and the command's JSON in base64.
                    var json = JObject.Parse(argument);
                    module.IncomingMessage(new Message { DataType = (int)json["DataType"], Data = Convert.FromBase64String((string)json["Base64Data"]) });
                    break;
                case "connect":
                    var user = new UserInfo { Name = argument };
                    users.Add(user);
                    module.UserConnected(user);
                    break;
                case "disconnect":
                    var leaving = users.First(x => x.Name == argument);
                    users.Remove(leaving);
                    module.UserDisconnected(leaving);
                    break;
                case "present":
                case "stop":
                    var presenter = users.First(x => x.Name == argument);
                    presenter.IsPresenting = command == "present";
                    module.UserInfoChanged(presenter);
                    break;
                case "pin":
                    context.ConfigurationManager.SetCommonProperty("Pin", argument);
                    break;
                case "hub":
                    var (change, name) = SplitFirstWord(argument);
                    var hub = new HubInfo { Name = name };
                    switch (change)
                    {
                        case "connected":
                            module.HubConnected(hub);
                            break;
                        case "changed":
                            module.HubInfoChanged(hub);
                            break;
                        case "disconnected":
                            module.HubDisconnected(hub);
                            break;
                        default:
                            Console.WriteLine("hub takes connected, changed or disconnected");
                            break;
                    }
                    break;
                case "key":
                    var (key, value) = SplitFirstWord(argument);
                    module.SessionKeyChanged(new KeyValuePair { Key = key, Value = value });
                    break;
                case "sleep":
                    Console.WriteLine("OkToSleepDisplay: " + module.OkToSleepDisplay());
                    break;
                default:
                    Console.WriteLine("Commands: load, unload, message <json>, connect <name>, disconnect <name>, present <name>, stop <name>, pin <value>, hub connected|changed|disconnected <name>, key <key> <value>, sleep");
                    break;
            }
        }
    }
}
