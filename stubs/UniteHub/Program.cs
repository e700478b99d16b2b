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
                var words = line.Trim().Split(new[] { ' ' }, 2);
                var argument = words.Length > 1 ? words[1].Trim() : "";
                Console.WriteLine("> " + line.Trim());
                try
                {
                    Run(module, context, words[0], argument);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{ex.GetType().Name}: {ex.Message}");
                }
            }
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
                    var hubWords = argument.Split(new[] { ' ' }, 2);
                    var hub = new HubInfo { Name = hubWords.Length > 1 ? hubWords[1] : "" };
                    switch (hubWords[0])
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
                    var keyWords = argument.Split(new[] { ' ' }, 2);
                    module.SessionKeyChanged(new KeyValuePair { Key = keyWords[0], Value = keyWords.Length > 1 ? keyWords[1] : "" });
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
