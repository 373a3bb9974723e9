/*
 * Exercises the game's data classes in the test process itself rather than through the player: how
 * round positions and the boss flag are chosen, how trinkets are drawn by rarity, and how the save
 * file is written and read back. Parallel test execution is switched off for the whole assembly
 * because the player tests overwrite and then restore the same save.json. Parallel runs would
 * clash over that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game's own data code, called as the game calls it.
public class GameDataTests
{
    [Fact]
    public void SameSeedGivesSameRoundPositionAndBossFlag()
    {
        GameHandler gh = new GameObject("GameHandler").AddComponent<GameHandler>();
        // Each round is drawn twice with identically seeded generators, and both the position and
        // IsBossRound must match. A round is a boss round exactly when it has five positions and
        // entry 5 is the one drawn.
        for (int round = 1; round <= 8; round++)
        {
            string first = RoundsFENSetup.GetStartingPos(gh, new System.Random(1234 + round), round);
            bool firstBoss = gh.IsBossRound;
            Assert.Equal(first, RoundsFENSetup.GetStartingPos(gh, new System.Random(1234 + round), round));
            Assert.Equal(firstBoss, gh.IsBossRound);
            Assert.Equal(firstBoss, RoundsFENSetup.Rounds[round].Count == 5 && RoundsFENSetup.Rounds[round][5] == first);
        }
        // Eight rounds with two GetStartingPos calls each bring the handler's counter to 16.
        Assert.Equal(16, gh.randomCount);
        // eight ranks of eight squares each
        Assert.All(RoundsFENSetup.Rounds.Values.SelectMany(r => r.Values), fen => Assert.Equal(Enumerable.Repeat(8, 8), fen.Split(' ')[0].Split('/').Select(rank => rank.Sum(c => char.IsDigit(c) ? c - '0' : 1))));
    }

    [Fact]
    public void TrinketsAreDrawnByRarityChance()
    {
        System.Random r = new System.Random(7);
        Dictionary<string, int> drawn = new Dictionary<string, int>();
        // With 4000 draws, dividing a rarity's count by 40 gives a percentage. For example, 1000
        // draws of one rarity give 25. That percentage must lie within 3 points of the rarity's
        // Chance, and the chances must sum to 100.
        for (int i = 0; i < 4000; i++)
        {
            string rarity = TriketsInfo.GetRandomTrinket(r).Value["Rarity"];
            drawn[rarity] = drawn.GetValueOrDefault(rarity) + 1;
        }
        Assert.Equal(100, TrinketsRarities.Rarities.Values.Sum(v => (int)v["Chance"]));
        foreach (var (title, number) in TrinketsRarities.keys)
        {
            int chance = (int)TrinketsRarities.Rarities[number]["Chance"];
            Assert.InRange(drawn.GetValueOrDefault(title) / 40.0, chance - 3, chance + 3);
        }
        Assert.True((int)TrinketsRarities.Rarities[1]["Cost"] > (int)TrinketsRarities.Rarities[4]["Cost"]);
    }

    [Fact]
    public void SaveIsWrittenAndReadBack()
    {
        string dir = Path.Combine(Path.GetTempPath(), "stockmate-test-" + Guid.NewGuid());
        // The data path points at Assets inside a fresh temp folder, yet save.json is expected one
        // level up in that folder. The finally block removes the whole folder.
        StandIn.DataPath = Path.Combine(dir, "Assets");
        try
        {
            SaveDataClass.SaveData(new GameSettings(new Dictionary<string, object>
            {
                { "Seed", "ABC" }, { "Round", 3 }, { "TrinketInv", new[] { "Amazon", "ICBM" } },
            }));
            Assert.True(File.Exists(Path.Combine(dir, "save.json")));
            GameSettings loaded = SaveDataClass.GetData();
            Assert.Equal("ABC", (string)loaded["Seed"]);
            // After reading back, JSON numbers come out as long and arrays as JArray, so the
            // asserts cast to those types. A key that was never written, such as Phase, reads as
            // null.
            Assert.Equal(3L, (long)loaded["Round"]);
            Assert.Equal(new[] { "Amazon", "ICBM" }, ((Newtonsoft.Json.Linq.JArray)loaded["TrinketInv"]).Select(t => (string)t));
            Assert.Null(loaded["Phase"]);
        }
        finally { Directory.Delete(dir, true); }
    }
}
