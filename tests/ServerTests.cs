/*
 * Runs the Player on the server build as a one-shot calculator and checks its results. Progress
 * loads the build's input.json, lets a test change it, writes it to a temp file, passes that path
 * as the argument and runs the Player to exit. The JSON result is printed between two runs of 19
 * '#' characters. Other tests check special arguments, and run the fight calculators in-process on
 * a GameContext loaded from the server build's data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DalleMex.CatsApplication;
using DalleMex.Game;
using DalleMex.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalleMex.Tests
{
    public class ServerTests
    {
        private static JObject Progress(Action<JObject> change)
        {
            JObject input = JObject.Parse(File.ReadAllText(Path.Combine(Run.Build("server"), "input.json")));
            change(input);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.WriteAllText(file, input.ToString());
            // The condition never holds, so the Player runs until it exits or 30 seconds pass.
            string output = Run.Player(Run.Build("server"), file, o => false, 30);
            File.Delete(file);
            // "." does not match a newline, so the result must be printed on one line; with no
            // match the group is empty and parsing throws.
            return JObject.Parse(Regex.Match(output, "#{19}(.*)#{19}").Groups[1].Value);
        }

        [Fact]
        public void OfflineProgressClimbsByStrengthWithinStagesAndCountsWinsWhileLootTimeLeft()
        {
            JObject weak = Progress(i => { });
            // Stronger heroes and a higher stage cap.
            JObject strong = Progress(i => { foreach (JToken hero in i["Heroes"]) hero["Attack"] = 60; i["Campaign"]["MaxStage"] = 40; });
            // No loot time left.
            JObject noLoot = Progress(i => i["LootTimeLeft"] = 0);

            // The baseline input lands between stages 4 and 9.
            Assert.InRange((int)weak["ActualStage"], 4, 9);
            Assert.True((int)strong["MaxStagePerFight"] > (int)weak["MaxStagePerFight"]);
            Assert.True((int)strong["ActualStage"] > (int)weak["ActualStage"]);
            Assert.NotEmpty(weak["Stages"]);
            // The stage with the most wins is the one reported as actual.
            Assert.Equal((int)weak["ActualStage"], (int)weak["Stages"].OrderBy(s => (int)s["Wins"]).Last()["Stage"]);
            Assert.Empty(noLoot["Stages"]);
        }

        [Fact]
        public void TestInputAndEmptyInputAreOnlyLogged()
        {
            // The argument "test" and an empty argument are only logged.
            Assert.Contains("test ok", Run.Player(Run.Build("server"), "test", o => o.Contains("test ok"), 10));
            Assert.Contains("Wrong input", Run.Player(Run.Build("server"), "", o => o.Contains("Wrong input"), 10));
        }

        [Fact]
        public void OneStageCalculatorsDecideTheFight()
        {
            // The context loads its data from the server build.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Run.Build("server"));
            GameContext context = new CatsApplication.CatsApplication().AddContext<GameContext>();
            // The instance is not kept; only the effect of its constructor on the context is
            // needed.
            new FightUtils(context);
            // A strong weapon that decides the fight when equipped.
            context.WeaponModel.AddWeapon(new WeaponSessionData { Id = "claw", Attack = 300 }, true);
            context.WeaponModel.LoadSessionData();

            foreach (Func<ServerInput, IServerFightCalculator> create in new Func<ServerInput, IServerFightCalculator>[] { i => new OnlineCampaignCalculator(i), i => new TowerCalculator(i), i => new DungeonCalculator(i) })
            {
                var results = new List<string>();
                foreach (string weapon in new[] { "claw", null })
                {
                    var input = new ServerInput { StageId = "3", LeftHeroes = new List<HeroSessionData> { new HeroSessionData { Id = "tom", Attack = 5, Health = 100, Weapon = weapon } } };
                    IServerFightCalculator calculator = create(input);
                    calculator.SetGameContext(context);
                    calculator.Calculate();
                    results.Add(calculator.GetResult());
                }
                // For each calculator, stage 3 is won with the claw and lost without a weapon;
                // results are the strings "True" and "False".
                Assert.Equal(new[] { "True", "False" }, results);
            }
        }
    }
}
