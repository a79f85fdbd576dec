/*
 * Checks planting and items at two levels. PlantTests plays the host on a fresh save: one run
 * learns the seed a new player gets, a second sows it, and later runs write items straight into
 * that save and use them on the tree, reading the days left from "show" listings. PlantRuleTests
 * build the hill in this process with empty seed and item tables and call the item, seed and
 * longer-life methods directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Planting, tree info and longer life, items.</summary>
public class PlantTests
{
    const string Morning = "2026-12-14 01:30:00";
    /// <summary>
    /// Screen spots: bare earth where a seed may be sown, and a spot on the tree's roots.
    /// </summary>
    const string Earth = "tap 621 672", RootSpot = "tap 1005 720";

    /// <summary>A new player plants the seed it was given; gives the save and the species.</summary>
    static (string save, string species, string output) PlantTheFirstSeed(Server server)
    {
        var save = Play.NewSave();
        // The first run only lists the seeds, to learn which species was given.
        var seeds = Play.Shows(Play.Host(save, server, Morning, "wait 6", "click CloseCards", "click OpenSeeds", "show"))[0];
        var species = seeds.Split('\n').Single(l => l.StartsWith("- Seed_")).Split(' ')[1];
        // Tapping earth offers Sow and tapping the root spot withdraws it. Tapping earth again
        // allows sowing.
        var output = Play.Host(save, server, Morning, "wait 6", "click CloseCards", "click OpenSeeds", "click " + species,
            Earth, "wait 0.5", "show", RootSpot, "wait 0.5", "show", Earth, "wait 0.5", "click Sow", "wait 1", "show");
        // Strips the "Seed_" prefix so that species holds the bare name.
        return (save, species.Substring(5), output);
    }

    /// <summary>Puts this many of one item into the save, as the game keeps its items.</summary>
    static void SaveItems(string save, Objects item, int count)
    {
        Engine.SetPersistentDataPath(save);
        // The save keeps all items under one key, so this write replaces any items already saved
        // there.
        ES3.Save("all_my_objects", new Dictionary<Objects, int> { [item] = count }, new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER"));
    }

    [Fact]
    public void ASeedIsSownOnEarthNotOnARootAndTheTreeStandsAgain()
    {
        using var server = new Server(Morning);
        var (save, species, output) = PlantTheFirstSeed(server);
        var shows = Play.Shows(output);

        Assert.Contains("- Sow ", shows[0]);
        Assert.DoesNotContain("- Sow ", shows[1]);
        Assert.Contains("种下一棵树" + species, output);
        // The new tree stands at (0, -3.25), and the seed is used up.
        Assert.Contains("- Tree(Clone) (0.00, -3.25, 0.00)", shows[2]);
        Assert.DoesNotContain("- Seed_", shows[2]);

        // A new run on the same save puts the tree back at the same spot.
        var again = Play.Shows(Play.Host(save, server, Morning, "wait 6", "show"))[0];
        Assert.Contains("- Tree(Clone) (0.00, -3.25, 0.00)", again);
    }

    [Fact]
    public void AnItemLengthensTheTappedTreesLifeAndCancelChangesNothing()
    {
        using var server = new Server(Morning);
        var (save, species, _) = PlantTheFirstSeed(server);
        SaveItems(save, Objects.BirdSongs, 50);
        // Choosing the item and then cancelling leaves 10 days. Choosing it again and confirming
        // adds 7, so the next run shows 17.
        var output = Play.Host(save, server, Morning, "wait 6", "click OpenSeeds", "click Tree(Clone)", "show",
            "click Item_BirdSongs", "click Tree(Clone)", "click Cancel", "click Tree(Clone)", "show",
            "click Item_BirdSongs", "show", "click Tree(Clone)", "click Confirm", "show", "wait 3", "show");
        var shows = Play.Shows(output);

        Assert.Contains("还剩10天", shows[0]);
        Assert.Contains("还剩10天", shows[1]);
        Assert.Contains("- Item_BirdSongs", shows[1]);
        Assert.Contains("\"选择树木续缘7天\"", shows[2]);
        Assert.Contains("续缘天数：7", output);
        // After confirming, a tip appears and the item and its count are no longer listed. A few
        // seconds later the tip is gone.
        Assert.Contains("- LongerTip", shows[3]);
        Assert.DoesNotContain("- Item_BirdSongs", shows[3]);
        Assert.DoesNotContain("- Num_BirdSongs", shows[3]);
        Assert.DoesNotContain("- LongerTip", shows[4]);

        var again = Play.Host(save, server, Morning, "wait 6", "click OpenSeeds", "click Tree(Clone)", "show");
        Assert.Contains("还剩17天", Play.Shows(again)[0]);
    }

    [Fact]
    public void AVideoItemPlaysTheRewardedAdThenAddsFiveDays()
    {
        using var server = new Server(Morning);
        var (save, _, _) = PlantTheFirstSeed(server);
        SaveItems(save, Objects.Video, 1);

        // Confirming a video item plays the rewarded ad, and the five days are added once it has
        // played: 10 + 5 = 15.
        var output = Play.Host(save, server, Morning, "wait 6", "click OpenSeeds", "click Item_Video", "click Tree(Clone)",
            "click Confirm", "wait 1", "click Tree(Clone)", "show");

        var played = Play.After(output, "wait 1");
        Assert.Contains("[ads] the rewarded ad plays", Play.After(output, "click Confirm"));
        Assert.Contains("HandleRewardedAd Opening", played);
        Assert.Contains("续缘天数：5", played);
        Assert.Contains("还剩15天", Play.Shows(output)[0]);
        Assert.DoesNotContain("- Item_Video", Play.Shows(output)[0]);
    }

    [Fact]
    public void AFloatingSongGivesOneBirdSongAndCountsShowAboveZero()
    {
        using var server = new Server(Morning);
        // Two clicks on the floating song give a single bird song, heard as one pop.
        var output = Play.Host(Play.NewSave(), server, Morning, "wait 6", "click OpenSeeds", "wait 0.1", "show", "click Song", "click Song", "wait 1", "show");
        var shows = Play.Shows(output);

        // Counts are listed only when above zero: none before the clicks, then a "1" for bird
        // songs and still none for star light.
        Assert.DoesNotContain("- Num_", shows[0]);
        Assert.Contains("- Num_BirdSongs (0.00, 0.00, 0.00)\n- NumText (0.00, 0.00, 0.00) \"1\"", shows[1]);
        Assert.DoesNotContain("- Num_StarLight", shows[1]);
        Assert.DoesNotContain("- Item_BirdSongs", shows[1]);
        Assert.Single(output.Split("[sound]").Where(s => s.Contains("plays pop")));
    }
}

/// <summary>The rules under planting, items and longer life, on the hill scene built in this process.</summary>
public class PlantRuleTests
{
    /// <summary>
    /// Unlike the view tests, real time is on here, and the seed and item tables start empty, so
    /// each rule test starts from nothing.
    /// </summary>
    static void Hill(string save = null)
    {
        Engine.Reset();
        Engine.SetPersistentDataPath(save ?? Play.NewSave());
        EntreScene.realTime = true;
        EntreScene.boardTime = DateTime.Now;
        SeedMaster.all_my_seeds = new Dictionary<Tree, int>();
        ObjectsMaster.all_my_objects = new Dictionary<Objects, int>();
        Scenes.BuildHill();
        Engine.Run(1);
    }

    [Fact]
    public void ItemsAreCappedAndSpentOnlyFromAPositiveCount()
    {
        Hill();
        var items = ObjectsMaster.instance;
        // Seven adds stop at the cap of 5.
        for (int i = 0; i < 7; i++) items.AddObject(Objects.Video);
        Assert.Equal(5, ObjectsMaster.all_my_objects[Objects.Video]);

        // Removing an item that was never saved does not create it, and a count of 0 stays at 0.
        items.RemoveObject(Objects.StarLight);
        Assert.False(ObjectsMaster.all_my_objects.ContainsKey(Objects.StarLight));
        ObjectsMaster.all_my_objects[Objects.SunLight] = 0;
        items.RemoveObject(Objects.SunLight);
        Assert.Equal(0, ObjectsMaster.all_my_objects[Objects.SunLight]);
        ObjectsMaster.all_my_objects[Objects.BirdSongs] = 30;
        items.RemoveObject(Objects.BirdSongs);
        Assert.Equal(30, ObjectsMaster.all_my_objects[Objects.BirdSongs]);
    }

    [Fact]
    public void SeedsNeverGoBelowZeroAndNoChosenDaysDoesNothing()
    {
        Hill();
        // The seed window is opened first, as it is when a seed is chosen in play.
        Engine.Objects.Single(o => o.name == "SeedWindow").SetActive(true);
        // With 0 pine seeds, UseSeed leaves the count at 0. For a species never held, it adds no
        // entry.
        SeedMaster.all_my_seeds[Tree.Pine] = 0;
        PlantTree.instance.species = Tree.Pine;
        PlantTree.instance.UseSeed();
        Assert.Equal(0, SeedMaster.all_my_seeds[Tree.Pine]);
        PlantTree.instance.species = Tree.Fir;
        PlantTree.instance.UseSeed();
        Assert.False(SeedMaster.all_my_seeds.ContainsKey(Tree.Fir));

        // With no chosen days, prolonging a tree's life spends no star light.
        ObjectsMaster.all_my_objects[Objects.StarLight] = 1;
        ObjectsMaster.beUsedObject = Objects.StarLight;
        SeedPanel.prolongDays = 0;
        SeedPanel.instance.LongerLifeByDays();
        Assert.Equal(1, ObjectsMaster.all_my_objects[Objects.StarLight]);
    }

    [Fact]
    public void SavedTreesStandAgainCountedBySpecies()
    {
        Engine.Reset();
        var save = Play.NewSave();
        Engine.SetPersistentDataPath(save);
        var trees = new List<TreeInfo> { new TreeInfo(Tree.Pine, DateTime.Now.AddDays(-6), new Vector3(1, -4, 0), 0), new TreeInfo(Tree.Pine, DateTime.Now, new Vector3(-1, -4, 0), 0) };
        ES3.Save("all_my_trees", trees, new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER"));
        // sameTrees is static and may still hold counts from earlier tests, so it is cleared
        // before the scene counts again.
        TreeMaster.sameTrees.Clear();
        Hill(save);

        // Both saved pines stand again and are counted as 2, and the one planted six days ago is
        // the oldest.
        Assert.Equal(2, TreeMaster.all_my_trees.Count);
        Assert.Equal(2, TreeMaster.sameTrees[Tree.Pine]);
        Assert.Equal(new Vector3(1, -4, 0), TreeMaster.oldestTree.Position);
        Assert.Equal(2, Engine.Objects.Count(o => o.name == "Tree(Clone)" && o.activeInHierarchy));
    }
}
