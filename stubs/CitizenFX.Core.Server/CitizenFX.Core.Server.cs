// A plain stand-in for the game server (FXServer) and its API package, CitizenFX.Core.Server,
// which no registry serves here. It holds only the members that this resource calls, and does
// the game server's one other part that the resource relies on: delivering a player's event to
// the [EventHandler] method of that name on a script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace CitizenFX.Core
{
    public abstract class BaseScript
    {
        public static Task Delay(int msecs)
        {
            return Task.Delay(msecs);
        }

        /// <summary>
        /// Hands the event to the player: here, one line on the console.
        /// </summary>
        public static void TriggerClientEvent(Player player, string eventName, params object[] args)
        {
            string values = string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)));
            Console.WriteLine("TriggerClientEvent: " + eventName + " to " + player.Name + " (" + values + ")");
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class EventHandlerAttribute : Attribute
    {
        public string Name { get; }

        public EventHandlerAttribute(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class FromSourceAttribute : Attribute
    {
    }

    public class Player
    {
        public string Name { get; }
        public IEnumerable<string> Identifiers { get; }

        public Player(string name, params string[] identifiers)
        {
            Name = name;
            Identifiers = identifiers;
        }
    }

    public class Vehicle
    {
    }

    public static class Debug
    {
        public static void WriteLine(string message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// The game server's part: a player's event reaches each [EventHandler] method of its name on
    /// the script, the player standing as the [FromSource] argument and the event's arguments
    /// filling the other parameters in order.
    /// </summary>
    public static class GameServer
    {
        public static void Deliver(BaseScript script, Player source, string eventName, params object[] args)
        {
            foreach (MethodInfo method in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.GetCustomAttributes<EventHandlerAttribute>().Any(a => a.Name == eventName))
                {
                    Queue<object> values = new Queue<object>(args);
                    object[] parameters = method.GetParameters()
                        .Select(p => p.IsDefined(typeof(FromSourceAttribute)) ? source : values.Dequeue())
                        .ToArray();
                    method.Invoke(script, parameters);
                }
            }
        }
    }
}

namespace CitizenFX.Core.Native
{
    public static class API
    {
        /// <summary>
        /// The working directory stands for the resource's folder, so its name is the resource's.
        /// </summary>
        public static string GetCurrentResourceName()
        {
            return Path.GetFileName(Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// Resources lie side by side: the folder of that name beside the working directory.
        /// </summary>
        public static string GetResourcePath(string resourceName)
        {
            return Path.Combine(Path.GetDirectoryName(Directory.GetCurrentDirectory()), resourceName);
        }
    }
}
