/*
 * End-to-end tests that start the MapService stub, seed a temporary SQLite file with schema.sql,
 * run the built program in that folder and compare the Areas table with districts.json. xUnit
 * makes a new instance per test, so each test gets its own folder and stub process, and Dispose
 * tears both down.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace LBSQQGetAreas.Tests
{
    /// <summary>
    /// Runs the program as a user does, against the district-service stand-in on http://localhost:5000 (its App.config's ApiHost).
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Five levels up from an output folder such as
        /// tests/LBSQQGetAreas.Tests/bin/Debug/&lt;framework&gt;/ lands on the repository root.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        /// <summary>
        /// The same bin/&lt;configuration&gt;/&lt;framework&gt; tail is reused to find the stub's
        /// and the program's builds.
        /// </summary>
        private static readonly string Output = Path.GetRelativePath(Path.Combine(Root, "tests/LBSQQGetAreas.Tests"), AppContext.BaseDirectory);
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private Process stub;

        private string Run(string stubArguments)
        {
            // Extra arguments become the stub's configuration, for example "--limit 1" sets its
            // "limit" value.
            stub = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/MapService", Output, "MapService.dll") + " --urls http://localhost:5000 " + stubArguments) { RedirectStandardOutput = true });
            stub.BeginOutputReadLine();
            using (HttpClient client = new HttpClient())
            {
                // Polls up to 300 times, 200 ms apart, until any HTTP answer arrives; the empty
                // key only earns a status 311 body, which is enough to show the stub is listening.
                for (int i = 0; i < 300 && !client.GetAsync("http://localhost:5000/ws/district/v1/getchildren?key=").ContinueWith(t => t.IsCompletedSuccessfully).Result; i++)
                {
                    Thread.Sleep(200);
                }
            }
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(folder, "areas.db")))
            {
                connection.Open();
                // The table is created in the folder that becomes the program's working directory.
                new SQLiteCommand(File.ReadAllText(Path.Combine(Root, "src/schema.sql")), connection).ExecuteNonQuery();
            }

            using Process program = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(Root, "src", Output, "LBSQQGetAreas.dll")) { WorkingDirectory = folder, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Closing standard input gives any console read in the program an immediate end of
            // input instead of a wait.
            program.StandardInput.Close();
            // Reading starts before the wait so a full output pipe cannot stall the program.
            Task<string> output = program.StandardOutput.ReadToEndAsync();
            // Three minutes; on timeout the whole process tree is killed and the assertion below
            // fails.
            bool ended = program.WaitForExit(180000);
            if (!ended)
            {
                program.Kill(true);
            }
            Assert.True(ended);
            Assert.Equal(0, program.ExitCode);
            return output.Result;
        }

        private List<Dictionary<string, string>> Rows()
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(folder, "areas.db")))
            {
                connection.Open();
                using SQLiteDataReader reader = new SQLiteCommand("SELECT * FROM Areas", connection).ExecuteReader();
                while (reader.Read())
                {
                    // Convert.ToString turns a NULL column into "", so empty fields compare equal
                    // to "".
                    rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => Convert.ToString(reader.GetValue(i))));
                }
            }
            return rows;
        }

        [X64Fact]
        public void SavesEveryAreaOfTheServiceLevelByLevel()
        {
            // A limit of one request per second makes the stub answer status 120 to bursts, yet
            // every area must still be saved.
            string output = Run("--limit 1");

            Assert.Contains(" while ... ", output);
            List<Dictionary<string, string>> rows = Rows();
            int checkedAreas = 0;
            // Walks districts.json depth first; Single fails if an id has no row or several, and
            // pinyin comes from the area's own "pinyin" array when present, else from
            // MakeSpellCode with tone marks.
            void Check(JsonArray areas, List<JsonNode> parents, string parentId)
            {
                foreach (JsonNode area in areas)
                {
                    List<JsonNode> path = parents.Append(area).ToList();
                    Dictionary<string, string> row = rows.Single(r => r["CityCode"] == (string)area["id"]);
                    List<string> pinyin = area["pinyin"]?.AsArray().Select(p => (string)p).ToList()
                        ?? ChineseSpellHelper.MakeSpellCode((string)area["fullname"], ",", SpellOptions.EnableUnicodeLetter).Split(',').ToList();
                    Assert.Equal(path.Count.ToString(), row["LevelType"]);
                    Assert.Equal(parentId, row["ParentId"]);
                    // Ids from the root down to the area itself, so a city with id B under a
                    // province with id A expects "A,B".
                    Assert.Equal(string.Join(",", path.Select(a => (string)a["id"])), row["ParentPath"]);
                    // Names along the path fill Province, City and District in order, and "" past
                    // the area's depth.
                    Assert.Equal(Enumerable.Range(0, 3).Select(level => level < path.Count ? (string)path[level]["fullname"] : ""), new[] { row["Province"], row["City"], row["District"] });
                    Assert.Equal(string.Join("", pinyin), row["Pinyin"]);
                    // For syllables dōng, chéng, qū the row expects Pinyin "dōngchéngqū", Jianpin
                    // "DCQ" and FirstChar "D".
                    Assert.Equal(string.Join("", pinyin.Select(p => char.ToUpper(p[0]))), row["Jianpin"]);
                    Assert.Equal(char.ToUpper(pinyin[0][0]).ToString(), row["FirstChar"]);
                    checkedAreas++;
                    if (area["children"] is JsonArray children)
                    {
                        // Children expect the parent's database ID as ParentId, not its CityCode;
                        // top-level areas expect "0".
                        Check(children, path, row["ID"]);
                    }
                }
            }
            Check(JsonNode.Parse(File.ReadAllText(Path.Combine(Root, "stubs/MapService/districts.json"))).AsArray(), new List<JsonNode>(), "0");
            // Together with Single per area, equal counts rule out extra rows.
            Assert.Equal(checkedAreas, rows.Count);
        }

        [X64Fact]
        public void SavesNothingWhenTheServiceRefusesTheKey()
        {
            // Every request then gets status 311, and Run still requires exit code 0.
            Run("--key ANOTHER_KEY");

            Assert.Empty(Rows());
        }

        public void Dispose()
        {
            // Killing the stub's process tree and waiting frees port 5000 for the next test before
            // the folder and its database are removed.
            stub?.Kill(true);
            stub?.WaitForExit();
            Directory.Delete(folder, true);
        }
    }
}
