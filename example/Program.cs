using CitizenFX.Core;

namespace example
{
    /// <summary>
    /// Does the game server's part: creates the resource's Server script, with the working
    /// directory as its folder, and has a player for each identifier given send Server:GetData.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            server.Server script = new server.Server();
            foreach (string identifier in args)
            {
                GameServer.Deliver(script, new Player(identifier, identifier), "Server:GetData");
            }
        }
    }
}
