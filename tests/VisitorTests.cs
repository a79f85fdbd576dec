/*
 * Tests the visitor at two levels. VisitorTests plays whole sessions through Play.Host at an
 * afternoon device time, starting fresh saves until the visitor, who appears by chance, is listed,
 * then clicks through the greeting, the ad and the gift. VisitorRuleTests builds the hill scene
 * in-process, takes its MRFsay component and reads and writes its private fields by reflection, to
 * check visit counting, the affection and ad caps, the states moved by ad events and the cap on ad
 * reload retries. Each rule test calls Hill first, because visitor is static and engine state
 * carries over from earlier tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The visitor and its rewarded ads.</summary>
public class VisitorTests
{
    /// <summary>
    /// The device clock is in UTC; the same moment is 14:30 in UTC+8.
    /// </summary>
    const string Afternoon = "2026-12-14 06:30:00"; // device 06:30 UTC, 14:30 in UTC+8

    /// <summary>Starts new players until the visitor comes (it comes by chance), then plays the commands.</summary>
    static string WhenTheVisitorComes(Server server, params string[] commands)
    {
        // Tries at most 20 fresh saves and throws if the visitor was never listed.
        for (int i = 0; i < 20; i++)
        {
            // The fixed prefix lets start-up finish, lists the scene and closes the cards panel,
            // so shows[0] is always that listing and the caller's own listings start at index 1.
            var output = Play.Host(Play.NewSave(), server, Afternoon, new[] { "wait 6", "show", "click CloseCards" }.Concat(commands).ToArray());
            if (Play.Shows(output)[0].Contains("- Visitor ")) return output;
        }
        throw new Exception("the visitor never came");
    }

    [Fact]
    public void TheVisitorGreetsOffersAnAdAndGivesACardOfTodaysSpecies()
    {
        using var server = new Server(Afternoon);
        var output = WhenTheVisitorComes(server, "click Visitor", "wait 3", "show", "tap 100 100", "wait 4", "tap 100 100", "show",
            "click WatchAd", "wait 2", "tap 100 100", "wait 3", "show", "click GiftCard", "wait 2", "show");
        var shows = Play.Shows(output);

        Assert.Contains("\"你好呀，我是路过小山的旅人。\\n这里真安静。\"", shows[1]);
        Assert.Contains("- AdChoice", shows[2]);
        Assert.Contains("[ads] the rewarded ad plays", output);
        Assert.Contains("plays page", Play.After(output, "tap 100 100"));
        Assert.Contains("\"谢谢你看完广告！\\n选一件礼物吧。\"", shows[3]);
        Assert.Contains("- GiftCard", shows[3]);
        // Only the text after the last GiftCard click is searched, so the card-count line must
        // come from the gift and not from start-up.
        Assert.Contains("新获得卡片【数目】：1", output.Split("> click GiftCard").Last());
        Assert.Contains("\"收好你的礼物吧！\"", shows[4]);
    }

    [Fact]
    public void DecliningSaysByeAndTheVisitorLeaves()
    {
        using var server = new Server(Afternoon);
        // Declining with NoAd gives a goodbye line, and after one more tap the visitor is no
        // longer listed.
        var output = WhenTheVisitorComes(server, "click Visitor", "wait 3", "tap 100 100", "wait 4", "tap 100 100",
            "click NoAd", "wait 2", "show", "tap 100 100", "wait 1", "show");
        var shows = Play.Shows(output);

        Assert.Contains("\"那我先走啦，再见！\"", shows[1]);
        Assert.DoesNotContain("- Visitor ", shows[2]);
    }
}

/// <summary>The visitor's rules, on the hill scene built in this process.</summary>
public class VisitorRuleTests
{
    static MRFsay visitor;
    /// <summary>
    /// GetField returns null for a field name that does not exist, so a renamed field makes these
    /// helpers throw NullReferenceException.
    /// </summary>
    static T Get<T>(string field) => (T)typeof(MRFsay).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(visitor);
    static void Set(string field, object value) => typeof(MRFsay).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(visitor, value);
    /// <summary>
    /// Single throws unless exactly one object is named MRFText.
    /// </summary>
    static string Said() => Engine.Objects.Single(o => o.name == "MRFText").GetComponent<Text>().text;

    /// <summary>
    /// Setting realTime to true and boardTime to now makes WrongTime false, so the time checks pass
    /// before the scene is built and the visitor is switched on.
    /// </summary>
    static void Hill()
    {
        Engine.Reset();
        Engine.SetPersistentDataPath(Play.NewSave());
        EntreScene.realTime = true;
        EntreScene.boardTime = DateTime.Now;
        Scenes.BuildHill();
        visitor = Engine.Objects.Single(o => o.name == "Visitor").GetComponent<MRFsay>();
        visitor.gameObject.SetActive(true);
        Engine.Run(1);
    }

    [Fact]
    public void ASecondVisitTheSameDayNeedsAffectionAndTheThirdIsTheLast()
    {
        Hill();
        string today = DateTime.Now.ToShortDateString();
        // Each tuple is the visit suffix stored for today, the affection, whether the visitor
        // should stay active, and the suffix expected afterwards. Affection 9 after one visit
        // keeps the visitor away and leaves ";1"; 10 allows visits two and three, raising the
        // count to ";2" and then ";3"; at ";3" the visitor stays away.
        foreach (var (came, like, comes, next) in new[] { (";1", 9, false, ";1"), (";1", 10, true, ";2"), (";2", 10, true, ";3"), (";3", 10, false, ";3") })
        {
            // A refused check deactivates the visitor, so each case switches it back on first.
            visitor.gameObject.SetActive(true);
            Set("mrfComeDate", today + came);
            Set("mrfLike", like);
            visitor.SendMessage("CheckDate");
            Assert.Equal(comes, visitor.gameObject.activeSelf);
            Assert.Equal(today + next, Get<string>("mrfComeDate"));
        }
        // A stored date other than today restarts the count at today;1, whatever count it held.
        Set("mrfComeDate", "1/1/2020;3");
        visitor.gameObject.SetActive(true);
        visitor.SendMessage("CheckDate");
        Assert.Equal(today + ";1", Get<string>("mrfComeDate"));
    }

    [Fact]
    public void AffectionAndAdsStayWithinZeroToTwentyAndEightAdsGiveAVideo()
    {
        Hill();
        // Welcome keeps affection at 20, and GoAway from 3 stops at 0 instead of going negative.
        Set("mrfLike", 20);
        visitor.Welcome();
        Assert.Equal(20, Get<int>("mrfLike"));
        Set("mrfLike", 3);
        visitor.GoAway();
        Assert.Equal(0, Get<int>("mrfLike"));
        Assert.Equal(0, Get<int>("likeAds"));
        // The Video key is removed first, so the check can tell whether GiveVideo added it: 7 ads
        // give nothing, and 8 give one video, a line and firstVideo.
        ObjectsMaster.all_my_objects.Remove(Objects.Video);
        Set("likeAds", 7);
        visitor.SendMessage("GiveVideo");
        Assert.False(ObjectsMaster.all_my_objects.ContainsKey(Objects.Video));
        Set("likeAds", 8);
        visitor.SendMessage("GiveVideo");
        Engine.Run(3);
        Assert.Equal(1, ObjectsMaster.all_my_objects[Objects.Video]);
        Assert.Equal("你已经陪我看了好多广告，\n这卷录像带送给你！", Said());
        Assert.True(Get<bool>("firstVideo"));

        // At 20 ads, watching a loaded ad leaves likeAds at 20.
        Set("likeAds", 20);
        visitor.adsLoaded = true;
        visitor.WatchAds();
        Assert.Equal(20, Get<int>("likeAds"));
    }

    [Fact]
    public void WatchingBeforeTheAdLoadsWaitsThenGivesUp()
    {
        Hill();
        // With no ad loaded, the visitor first waits and says so, then gives up, says so, and ends
        // in finishJob.
        visitor.adsLoaded = false;
        visitor.WatchAds();
        Engine.Run(5);
        Assert.Equal(MRFsay.State.playerWaitAds, visitor.stateNow);
        Assert.Equal("广告还在路上，稍等一下哦……", Said());
        Engine.Run(250);
        Assert.Equal(MRFsay.State.finishJob, visitor.stateNow);
        Assert.Equal("广告好像来不了了，下次吧。", Said());
    }

    [Fact]
    public void AdEventsMoveTheVisitorsState()
    {
        Hill();
        // The ad handlers are called directly with a null sender, as the ad SDK would raise them.
        var ads = Engine.Objects.Single(o => o.name == "GameMasters").GetComponent<MRF_AdsLoad>();
        visitor.stateNow = MRFsay.State.playerWaitAds;
        ads.HandleRewardedAdOpening(null, EventArgs.Empty);
        Assert.Equal(MRFsay.State.playerWatching, visitor.stateNow);
        // Closing without a reward leads to noGift, and so does a failure to show.
        ads.HandleRewardedAdClosed(null, EventArgs.Empty);
        Assert.Equal(MRFsay.State.noGift, visitor.stateNow);

        visitor.stateNow = MRFsay.State.playerWatching;
        ads.HandleRewardedAdFailedToShow(null, new GoogleMobileAds.Api.AdErrorEventArgs { Message = "no fill" });
        Assert.Equal(MRFsay.State.noGift, visitor.stateNow);

        ObjectsMaster.mrf_gift = false;
        // A reward moves the visitor to toChooseGift and sets mrf_gift, and the close that follows
        // leaves that state alone.
        ads.HandleUserEarnedReward(null, new GoogleMobileAds.Api.Reward { Type = "coins", Amount = 1 });
        Assert.Equal(MRFsay.State.toChooseGift, visitor.stateNow);
        Assert.True(ObjectsMaster.mrf_gift);
        ads.HandleRewardedAdClosed(null, EventArgs.Empty);
        Assert.Equal(MRFsay.State.toChooseGift, visitor.stateNow);
    }

    [Fact]
    public void WithoutTodaysSpeciesTheCardGiftIsHidden()
    {
        Hill();
        // A simulated click in toChooseGift, with no species for today, opens the gift choice
        // without the card option and has the visitor explain why.
        GetDataFromServer.sixTreeSpecies = null;
        visitor.stateNow = MRFsay.State.toChooseGift;
        Input.SetMouse(Vector2.zero, true, true, false);
        Engine.Frame();
        Engine.Run(3);

        Assert.Equal("今天没带卡片，\n只能送你一点光了。", Said());
        Assert.True(Engine.Objects.Single(o => o.name == "GiftChoice").activeSelf);
        Assert.False(Engine.Objects.Single(o => o.name == "GiftCard").activeSelf);
        Assert.Equal(MRFsay.State.choosingGift, visitor.stateNow);
    }

    [Fact]
    public void AFailedLoadIsRetriedFifteenTimes()
    {
        Hill();
        var ads = Engine.Objects.Single(o => o.name == "GameMasters").GetComponent<MRF_AdsLoad>();
        // Console output is captured to count the "Reload ads" lines, and it is restored in
        // finally so later tests still print even if a handler throws.
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            for (int i = 0; i < 20; i++) ads.HandleRewardedAdFailedToLoad(null, new GoogleMobileAds.Api.AdErrorEventArgs { Message = "no fill" });
        }
        finally { Console.SetOut(console); }
        // Twenty load failures produce exactly 15 reload lines, so retries stop after 15.
        Assert.Equal(15, log.ToString().Split('\n').Count(l => l == "Reload ads"));
    }
}
