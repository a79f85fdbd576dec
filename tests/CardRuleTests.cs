using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that collecting cards, the deck and the quiz rest on.</summary>
public class CardRuleTests
{
    const string DayTwo = "2026-12-15 02:30:00";   // 10:30 in UTC+8

    /// <summary>
    /// Builds a blank world for the in-engine tests by emptying every static card and seed
    /// collection. The returned object already carries AddCard, so the tests can add further
    /// masters beside it.
    /// </summary>
    static GameObject Fresh()
    {
        Engine.Reset();
        Engine.SetPersistentDataPath(Play.NewSave());
        CardMaster.all_my_cards.Clear(); CardMaster.newCards.Clear(); CardMaster.sameCards.Clear(); CardMaster.different_cards.Clear(); CardMaster.my_different_cards.Clear();
        SeedMaster.all_my_seeds.Clear();
        var go = new GameObject("masters");
        go.AddComponent<AddCard>();
        return go;
    }

    [Fact]
    public void AnInvalidReservationIsNotedAndAnOlderRecordStillGivesItsCards()
    {
        // The record is written encrypted into the new save folder before the session starts. Its
        // hour of 30 lies past the last hour of a day.
        var save = Play.NewSave();
        Engine.SetPersistentDataPath(save);
        var settings = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("today_reserve", new CardRecord(new DateTime(2026, 12, 13, 9, 0, 0), 30, 9, -3), settings);

        using var server = new Server(DayTwo);
        var output = Play.Host(save, server, DayTwo, "wait 60");

        Assert.Contains("#更早预约了，发放全部,再赠卡", output);
        // This pins the exact request body sent for the invalid record and the server's reply,
        // which holds one card ID.
        Assert.Contains("{\"Time\":[{\"Day\":\"2026-12-14\",\"Hour\":30}]} -> 200 {\"IDs\":[-88]}", server.Await("[-88]"));
        Assert.Contains("【非法预约！】12/13/2026 30", output);
        Assert.Contains("领取旧卡片一张：12/13/2026 9", output);
        // The out-of-range hour must reach the server only once, however long the session waits.
        Assert.Single(server.Log.Split('\n').Where(l => l.Contains("\"Hour\":30")));
    }

    [Fact]
    public void AServerThatStopsDuringCollectionGivesNoCard()
    {
        var save = CardTests.ReservedOnDayOne(9);

        // The server is not in a using block because the test stops it by hand partway through the
        // session.
        var server = new Server(DayTwo);
        using var game = new Session(save, server, DayTwo);
        // The first wait lets the time check pass while the server is still up, and only then is
        // the server stopped.
        Assert.Contains("检查时间结果为：True", game.Do("wait 10"));
        server.Dispose();
        var output = game.Do("wait 40");

        Assert.Contains("检查是否领取旧卡片：12/14/2026 9", output);
        Assert.DoesNotContain("领取旧卡片一张", output);
        Assert.DoesNotContain("【总数目】", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void ACardNotIssuedYetGivesNoCard()
    {
        var go = Fresh();
        go.AddComponent<CardMaster>().showCardPanel = new GameObject("panel");
        EntreScene.realTime = true;
        EntreScene.boardTime = DateTime.Now;
        using var server = new Server();
        new GameObject("server").AddComponent<GetDataFromServer>().serverAddress = server.Url;
        var getCard = go.AddComponent<GetCard>();
        var record = typeof(GetCard).GetField("wait_to_be_got", BindingFlags.NonPublic | BindingFlags.Static);
        // The private pending record is set directly, for hour 23 of the current UTC+8 day, so no
        // save file is needed.
        record.SetValue(null, new CardRecord(DateTime.UtcNow.AddHours(8), 23, -2, -3));
        // One frame runs before the baseline count, so anything that first frame adds is already
        // counted.
        Engine.Frame();
        int cards = CardMaster.all_my_cards.Count;

        // GetHourCard is private, so it is fetched by reflection and run as a coroutine on the
        // GetCard component.
        getCard.StartCoroutine((System.Collections.IEnumerator)typeof(GetCard).GetMethod("GetHourCard", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(getCard, new object[] { DateTime.UtcNow.AddHours(8), 0 }));
        Engine.Run(10);

        Assert.Contains("\"Hour\":23}]} -> 200 {\"IDs\":[-99]}", server.Await("[-99]"));
        Assert.Equal(cards, CardMaster.all_my_cards.Count);
    }

    [Fact]
    public void AServerErrorWithABodyIsAFailureAndNotCardIds()
    {
        Engine.Reset();
        int port = Play.FreePort();
        using var listener = new System.Net.HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // The listener answers only one request, because BeginGetContext is called once. That
        // answer has status 500 and a JSON body.
        listener.BeginGetContext(result =>
        {
            var response = listener.EndGetContext(result).Response;
            response.StatusCode = 500;
            response.OutputStream.Write(System.Text.Encoding.UTF8.GetBytes("{\"message\":\"busy\"}"));
            response.Close();
        }, null);
        var server = new GameObject("server").AddComponent<GetDataFromServer>();
        server.serverAddress = $"http://127.0.0.1:{port}/v1/";
        EntreScene.realTime = true;

        server.GetCard(new DateTime(2026, 12, 14), 9);
        Engine.Run(1);

        // A failed request must leave treeSpecies as the single value -7 instead of parsing the
        // body, and it must switch realTime off.
        Assert.Equal(new[] { -7 }, GetDataFromServer.treeSpecies);
        Assert.False(EntreScene.realTime);
    }

    [Fact]
    public void NoHourIsNotedTwiceAndAFullDayCountsAsCollected()
    {
        Engine.Reset();
        Engine.SetPersistentDataPath(Play.NewSave());
        var getCard = new GameObject("g").AddComponent<GetCard>();
        // Both helpers reach private methods by reflection, and both use the same fixed day, so
        // only the hour varies between calls.
        bool Note(int hour) => (bool)typeof(GetCard).GetMethod("NoteHaveGotThisCard", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(getCard, new object[] { new DateTime(2026, 1, 2), hour });
        bool Have(int hour) => (bool)typeof(GetCard).GetMethod("CheckIfHaveThisCard", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(getCard, new object[] { new DateTime(2026, 1, 2).ToShortDateString(), hour });

        // Hour 9 is unknown until it is noted, and noting it a second time returns false. Once
        // hours 9, 10 and 11 are noted, hour 12 also reports as had.
        Assert.False(Have(9));
        Assert.True(Note(9));
        Assert.False(Note(9));
        Assert.True(Have(9));
        Assert.False(Have(10));
        Assert.True(Note(10));
        Assert.True(Note(11));
        Assert.True(Have(12));
    }

    [Fact]
    public void DeletingACardRecountsTheImages()
    {
        var go = Fresh();
        var master = go.AddComponent<CardMaster>();
        master.showCardPanel = new GameObject("panel");

        // Three cards go in and the Willow image count reaches 2. Deleting one Willow leaves two
        // cards, holding one Willow image and one Maple image.
        master.AddNewCards(2, 2, 3);
        Assert.Equal(2, CardMaster.sameCards["Cards/Willow01"]);

        master.DeleteCard(CardMaster.all_my_cards.First(c => c.my_tree == Tree.Willow));
        Assert.Equal(2, CardMaster.all_my_cards.Count);
        Assert.Equal(1, CardMaster.sameCards["Cards/Willow01"]);
        Assert.Equal(1, CardMaster.sameCards["Cards/Maple01"]);
        Assert.Equal(2, CardMaster.my_different_cards.Count);

        // The arguments 0 and 99 still give two new cards, each with a tree value from 1 to 9.
        master.AddNewCards(0, 99);
        Assert.Equal(2, CardMaster.newCards.Count);
        Assert.All(CardMaster.newCards, c => Assert.InRange((int)c.my_tree, 1, 9));
    }

    [Fact]
    public void TheQuizGivesOneSeedForTheRightAnswerAndNothingForAWrongOne()
    {
        var go = Fresh();
        var seeds = go.AddComponent<SeedMaster>();
        SeedMaster.all_my_seeds.Clear();
        var card = AddCard.instance.AddOneCard(Tree.Pine);
        CardMaster.newCards = new List<Card> { card };
        var answers = new Dictionary<string, int> { ["它在春天开花吗？"] = 2, ["它的叶子四季常绿吗？"] = 1 };

        // The wrong answer comes first and the right one second, both on the same SeedMaster, so
        // the seed count goes from 0 to 1.
        foreach (bool right in new[] { false, true })
        {
            var panel = new GameObject("quiz");
            // The panel stays inactive until question, rightPanel and instance are set, and the
            // question text is read only after activation.
            panel.SetActive(false);
            var question = panel.AddComponent<Text>();
            var qa = panel.AddComponent<QA>();
            qa.question = question;
            qa.rightPanel = new GameObject("right");
            qa.rightPanel.SetActive(false);
            QA.instance = qa;
            // Seeding gives System.Random's sequence, so the values for a seed differ from Unity's
            // values for the same seed.
            panel.SetActive(true);

            int answer = answers[question.text];
            // Subtracting from 3 swaps the answers 1 and 2, so when the right answer is 2 the
            // wrong one given is 1.
            qa.Answer(right ? answer : 3 - answer);

            Assert.Same(card, qa.CurrentCard());
            Assert.Equal(right ? 1 : 0, seeds.HowManySeed(Tree.Pine));
            Assert.Equal(right, qa.rightPanel.activeSelf);
            Assert.Equal(right, panel.activeSelf);
        }
    }
}
