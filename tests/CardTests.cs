/*
 * Plays the hill host as a separate process against a test server at a fixed clock, then checks
 * what the host printed and what the server logged. Hour reservations are made on DayOne and kept
 * in a save folder. ReservedOnDayOne prepares such saves, and later tests reopen them at DayTwo or
 * just before an hour, where each due hour must be collected once. Other tests check the two cards
 * a new player gets and the seed that a right quiz answer gives, counted from "show" listings.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Reserving hours, collecting cards, the card deck, the card quiz.</summary>
public class CardTests
{
    internal const string DayOne = "2026-12-14 01:30:00";   // 09:30 in UTC+8
    const string DayTwo = "2026-12-15 02:30:00";   // 10:30 the next day

    [Fact]
    public void AtMostThreeHoursAreReservedAndRestoredOnRestart()
    {
        // The server runs at the same clock as the host and is killed when the test ends.
        using var server = new Server(DayOne);
        var save = Play.NewSave();
        // Hour9, Hour10 and Hour11 fill the three slots as indexes 0, 1 and 2. Hour12 is then
        // refused, the second Hour10 frees index 1, and the last Hour12 takes it.
        var output = Play.Host(save, server, DayOne, "wait 6", "click Hour9", "click Hour10", "click Hour11", "click Hour12", "click Hour10", "click Hour12");

        Assert.Contains("index: 0 hour: 9", Play.After(output, "click Hour9"));
        Assert.Contains("index: 2 hour: 11", Play.After(output, "click Hour11"));
        Assert.DoesNotContain("hour: 12", Play.After(output, "click Hour12"));
        // Splitting on the last "> click Hour10" keeps the output of that cancel and of the Hour12
        // click after it, where hour 12 now sits at index 1.
        Assert.Contains("index: 1 hour: 12", output.Split("> click Hour10").Last());

        // A second run on the same save must show the three kept hours 9, 11 and 12. With every
        // slot held, Hour13 is refused, and clicking Hour12 again cancels it.
        var again = Play.Host(save, server, DayOne, "wait 6", "click Hour13", "click Hour12");
        Assert.Contains("hour: 9", again);
        Assert.Contains("hour: 11", again);
        Assert.Contains("hour: 12", again);
        Assert.DoesNotContain("hour: 13", Play.After(again, "click Hour13"));

        // The third run proves the cancel was saved: 11 remains and 12 is gone.
        var cancelled = Play.Host(save, server, DayOne, "wait 6");
        Assert.Contains("hour: 11", cancelled);
        Assert.DoesNotContain("hour: 12", cancelled);
    }

    /// <summary>A new player's save with these hours reserved on day one.</summary>
    internal static string ReservedOnDayOne(params int[] hours)
    {
        var save = Play.NewSave();
        using var server = new Server(DayOne);
        // Each hour becomes a "click HourN" command after a six-second wait, so (9, 10, 11) gives
        // "wait 6", "click Hour9", "click Hour10", "click Hour11". The server is disposed on
        // return, but the save folder stays.
        Play.Host(save, server, DayOne, hours.Select(h => "click Hour" + h).Prepend("wait 6").ToArray());
        return save;
    }

    /// <summary>
    /// Waits for the request body to appear in the server log and takes its line. It returns what
    /// follows " -&gt; 200 ", which is the answer body. First throws if no line holds the request.
    /// </summary>
    static string Answered(Server server, string asked) =>
        server.Await(asked).Split('\n').First(l => l.Contains(asked)).Split(" -> 200 ")[1].Trim();

    [Fact]
    public void NextDayCollectsEachDueHourOnceWithTheServersTree()
    {
        var save = ReservedOnDayOne(9, 10, 11);

        using var nextDay = new Server(DayTwo);
        // DayTwo is 10:30 in UTC+8, so hours 9 and 10 are past and due, while 11 is still ahead.
        var output = Play.Host(save, nextDay, DayTwo, "wait 30", "show");
        foreach (var hour in new[] { 9, 10 })
        {
            // Each due hour is asked for on its own, with a body naming that day and hour. The
            // old-card line must follow the logged answer and the connection time.
            var answer = Answered(nextDay, "{\"Time\":[{\"Day\":\"2026-12-15\",\"Hour\":" + hour + "}]}");
            // the music starts at a random time and may log between these lines
            Assert.Contains("从网络收到: " + answer + "\n本次连接服务器用时：1\n领取旧卡片一张：12/14/2026 " + hour,
                string.Join("\n", output.Split('\n').Where(l => !l.StartsWith("[sound]"))));
        }
        // Hour 11 is not due yet, so the server must never have been asked for it.
        Assert.DoesNotContain("\"Hour\":11", nextDay.Log);
        // Four cards in all: the two a new player gets plus the two collected.
        Assert.Contains("【总数目】：4", output);
        // Splitting on "- Flower" gives one more piece than there are matches, so three extra
        // pieces mean three such lines.
        Assert.Equal(3, Play.Shows(output)[0].Split("- Flower").Length - 1);

        // Reopening on the same day must collect nothing again and print no total.
        var again = Play.Host(save, nextDay, DayTwo, "wait 30");
        Assert.DoesNotContain("领取旧卡片一张", again);
        Assert.DoesNotContain("【总数目】", again);
    }

    [Fact]
    public void AnHourStillAheadIsCollectedInGameAtThatHour()
    {
        var save = ReservedOnDayOne(11);

        // The "@" form with "x10" starts libfaketime fifteen seconds before 11:00 in UTC+8 and
        // runs the clock ten times as fast.
        const string beforeEleven = "@2026-12-15 02:59:45 x10";
        using var nextDay = new Server(beforeEleven);
        var output = Play.Host(save, nextDay, beforeEleven, "wait 20", "wait 600", "wait 600", "wait 600", "wait 600");

        // Nothing is collected during the first wait. The hour is collected later, while the game
        // runs, and is marked as on time rather than old.
        Assert.DoesNotContain("领取旧卡片一张", Play.After(output, "wait 20"));
        Assert.Contains("{\"Time\":[{\"Day\":\"2026-12-15\",\"Hour\":11}]}", nextDay.Await("\"Hour\":11"));
        Assert.Contains("【按时】领取卡片12/14/2026 11", output);
        // Three cards: the two given to a new player plus the card for hour 11.
        Assert.Contains("【总数目】：3", output);
    }

    [Fact]
    public void ATreeIdAboveTheRangeAsksForAnUpdate()
    {
        var save = ReservedOnDayOne(0, 1, 2);

        // The server is told to use ids up to 1000 instead of 10, so it can answer with a tree id
        // the host does not know.
        using var nextDay = new Server(DayTwo, highestId: 1000);
        var output = Play.Host(save, nextDay, DayTwo, "wait 30", "show");

        Assert.Contains("有新的树种来到小山啦！", Play.Shows(output)[0]);
    }

    [Fact]
    public void NewPlayerGetsTwoCardsAndTheDeckIsReloaded()
    {
        using var server = new Server(DayOne);
        var save = Play.NewSave();
        var first = Play.Host(save, server, DayOne, "wait 6", "show");
        Assert.Contains("新获得卡片【数目】：2", first);
        Assert.Contains("【总数目】：2", first);
        Assert.Contains("- NewCardPanel", Play.Shows(first)[0]);

        // The second run on the same save gives no gift cards and shows no new-card panel.
        var second = Play.Host(save, server, DayOne, "wait 6", "show");
        Assert.DoesNotContain("新游戏赠卡", second);
        Assert.DoesNotContain("- NewCardPanel", Play.Shows(second)[0]);
    }

    [Fact]
    public void QuizAnswerGivesASeedOfTheCardsTreeOnlyWhenRight()
    {
        using var server = new Server(DayOne);
        // Opens the seeds once to count them, answers the quiz with yes, then opens the seeds
        // again to count once more.
        var output = Play.Host(Play.NewSave(), server, DayOne, "wait 6", "click OpenSeeds", "show", "click CloseSeeds",
            "click ToQuiz", "show", "click AnswerYes", "show", "click CloseRight", "click OpenSeeds", "show");
        var shows = Play.Shows(output);
        // The question is the text between the first pair of quotes on the "- Question" line.
        var question = shows[1].Split('\n').First(l => l.StartsWith("- Question ")).Split('"')[1];
        Assert.Contains("吗？", question);
        // Sums the quoted numbers on the "- Count" lines, giving 0 when a listing has none.
        int Seeds(string shown) => shown.Split('\n').Count(l => l.StartsWith("- Count ")) == 0 ? 0
            : shown.Split('\n').Where(l => l.StartsWith("- Count ")).Sum(l => int.Parse(l.Split('"')[1]));

        // The test accepts either outcome of answering yes. A right answer must add exactly one
        // seed; a wrong one must leave the count as it was and close the quiz.
        if (shows[2].Contains("- RightAnswer"))
        {
            // The doubled escape makes the pattern match a literal backslash followed by n, which
            // is how show prints line breaks inside quoted text.
            Assert.Matches("答对啦！\\\\n获得「.+」的种子！", shows[2]);
            Assert.Equal(Seeds(shows[0]) + 1, Seeds(shows[3]));
        }
        else
        {
            Assert.DoesNotContain("- QuizPanel", shows[2]);
            Assert.Equal(Seeds(shows[0]), Seeds(shows[3]));
        }
    }
}
