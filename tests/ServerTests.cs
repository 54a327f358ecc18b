/*
 * Exercises the resource's Server script end to end: each test makes a fresh temporary folder,
 * optionally seeds save.json, sends Server:GetData through GameServer.Deliver, and checks the
 * captured Client:LoadData console line and the file left behind. The tests share the process's
 * working directory and Console.Out, so parallel runs stay disabled.
 */
using System;
using System.IO;
using CitizenFX.Core;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    public class ServerTests
    {
        /// <summary>
        /// In the given folder, standing for the resource's, the player sends Server:GetData
        /// through the game server's delivery to a new Server.
        /// Returns what the console showed.
        /// </summary>
        static string GetData(string folder, Player player)
        {
            // With the stubs, the resource name becomes this folder's name and GetResourcePath
            // joins it to the parent, which resolves back to this same folder.
            Directory.SetCurrentDirectory(folder);
            StringWriter console = new StringWriter();
            TextWriter original = Console.Out;
            Console.SetOut(console);
            try
            {
                GameServer.Deliver(new server.Server(), player, "Server:GetData");
            }
            finally
            {
                // Restoring in finally keeps a throwing handler from leaving later tests writing
                // into this StringWriter.
                Console.SetOut(original);
            }
            return console.ToString();
        }

        static string NewFolder(string saved = null)
        {
            // A random name under the temp path gives each test its own save.json.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            if (saved != null)
            {
                File.WriteAllText(Path.Combine(folder, "save.json"), saved);
            }
            return folder;
        }

        static JArray Saved(string folder)
        {
            // Throws if the file is missing, is not valid JSON, or has no "player" array.
            return (JArray)JObject.Parse(File.ReadAllText(Path.Combine(folder, "save.json")))["player"];
        }

        [Fact]
        public void KnownPlayerIsSentSavedMoney()
        {
            string folder = NewFolder("{\"player\":[{\"identifier\":\"aaa\",\"money\":1234.5}]}");

            string output = GetData(folder, new Player("Ann", "steam:110000", "license:aaa"));

            Assert.Contains("TriggerClientEvent: Client:LoadData to Ann (1234.5)", output);
            // Guards against the 5000 default being sent alongside the saved amount.
            Assert.DoesNotContain("(5000)", output);
            // A known player must not be appended a second time.
            Assert.Single(Saved(folder));
        }

        [Fact]
        public void NewPlayerIsSavedAndSent5000()
        {
            string folder = NewFolder();

            string output = GetData(folder, new Player("Bob", "license:bbb"));

            Assert.Contains("TriggerClientEvent: Client:LoadData to Bob (5000)", output);
            JArray saved = Saved(folder);
            Assert.Single(saved);
            Assert.Equal("bbb", (string)saved[0]["identifier"]);
            Assert.Equal(5000f, (float)saved[0]["money"]);
        }

        [Fact]
        public void SavedPlayerKeepsMoneyAfterNewPlayerRewritesIndentedFile()
        {
            string folder = NewFolder(@"{
    ""player"": [
        {
            ""identifier"": ""aaa"",
            ""money"": 1234.5
        },
        {
            ""identifier"": ""ccc"",
            ""money"": 10
        }
    ]
}");
            // Bob's first visit makes the script rewrite the indented file; Ann's later lookup
            // must still find aaa at 1234.5.
            GetData(folder, new Player("Bob", "license:bbb"));

            string output = GetData(folder, new Player("Ann", "license:aaa"));

            Assert.Contains("TriggerClientEvent: Client:LoadData to Ann (1234.5)", output);
        }

        [Fact]
        public void PlayerBesideInvalidJsonIsSent5000AndFileIsKept()
        {
            // The closing brace is missing, so parsing fails.
            string invalid = "{\"player\":[{\"identifier\":\"ccc\",\"money\":10}]";
            string folder = NewFolder(invalid);

            string output = GetData(folder, new Player("Ann", "license:aaa"));

            Assert.Contains("TriggerClientEvent: Client:LoadData to Ann (5000)", output);
            Assert.Equal(invalid, File.ReadAllText(Path.Combine(folder, "save.json")));
        }

        [Fact]
        public void SaveFileThatCannotBeReadIsKept()
        {
            string saved = "{\"player\":[{\"identifier\":\"aaa\",\"money\":1234.5}]}";
            string folder = NewFolder(saved);
            string file = Path.Combine(folder, "save.json");

            // FileShare.None keeps other opens of the file failing while Bob is handled;
            // afterwards its contents must be unchanged.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                GetData(folder, new Player("Bob", "license:bbb"));
            }

            Assert.Equal(saved, File.ReadAllText(file));
        }
    }
}
