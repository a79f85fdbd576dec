/*
 * Runs whole game sessions through Play.Host against a fake Server and a fixed device clock, then
 * checks the printed output and the scene listing after each "show". With a server whose clock
 * matches, the logged check result is True and the hour buttons respond; with no server or a
 * server at another hour, it is False and noInternet is listed. ClockRuleTests checks Clock's text
 * helpers and EntreScene.WrongTime directly on static fields.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The start-up clock check and announcements.</summary>
public class StartUpTests
{
    /// <summary>
    /// The device clock is given in UTC, and the game reports it as 09:30 in the day/time JSON
    /// checked below.
    /// </summary>
    const string Morning = "2026-12-14 01:30:00"; // 09:30 in UTC+8

    [Fact]
    public void OnlineStartChecksTheClockAndOpensTheHill()
    {
        using var server = new Server(Morning);
        // "wait 6" gives the start-up requests time to finish before the scene is listed, and
        // clicking Hour9 must then log "hour: 9".
        var output = Play.Host(Play.NewSave(), server, Morning, "wait 6", "show", "click Hour9");

        Assert.Contains("{\"Day\":\"2026-12-14T\",\"Time\":\"09:30", output);
        Assert.Contains("检查时间结果为：True", output);
        Assert.Contains("{\"IDs\":[", output);
        Assert.Contains("\"Announce\":", output);
        var shown = Play.After(output, "show");
        Assert.Contains("- Main Camera", shown);
        Assert.DoesNotContain("- black", shown);
        Assert.DoesNotContain("- noInternet", shown);
        Assert.Contains("hour: 9", Play.After(output, "click Hour9"));

        // a device set to a 12-hour culture, that writes "9:30 AM"
        using var twelveHour = new Session(Play.NewSave(), server, Morning, "en_US.UTF-8");
        Assert.Contains("检查时间结果为：True", twelveHour.Do("wait 6"));
    }

    [Fact]
    public void WithoutServerTheOfflineHillHasTheTimeGatedPartsOff()
    {
        var save = Play.NewSave();
        // Offline, the Hour9 click logs nothing, and no new-game card gift appears, yet HourPanel
        // is still listed.
        var output = Play.Host(save, null, Morning, "wait 3", "show", "click Offline", "wait 4", "click Hour9", "show");

        Assert.Contains("检查时间结果为：False", output);
        Assert.Contains("- noInternet", Play.After(output, "show"));
        Assert.DoesNotContain("hour: 9", Play.After(output, "click Hour9"));
        Assert.DoesNotContain("新游戏赠卡", output);
        Assert.Contains("- HourPanel", output);

        // The same save is started again; because "> show" never shows up in the output, the run
        // stopped at the Quit click.
        var quit = Play.Host(save, null, Morning, "wait 3", "click Quit", "show");
        Assert.DoesNotContain("> show", quit);
    }

    [Fact]
    public void ServerClockOfAnotherHourLeadsOffline()
    {
        // 03:30 UTC reads as 11:30 against the device's 09:30, and that hour mismatch makes the
        // check False.
        using var server = new Server("2026-12-14 03:30:00");
        var output = Play.Host(Play.NewSave(), server, Morning, "wait 3", "show");

        Assert.Contains("\"Time\":\"11:30", output);
        Assert.Contains("检查时间结果为：False", output);
        Assert.Contains("- noInternet", Play.After(output, "show"));
    }

    [Fact]
    public void FirstStartShowsPostFirstThenTheServersAnnouncementOnce()
    {
        using var server = new Server(Morning);
        var save = Play.NewSave();
        // Shows gives one listing per "show", in order. After the first close, the close button is
        // missing from the second page, and it is clicked again only after a 1.1 s wait; after the
        // second close, no announcement is listed.
        var first = Play.Shows(Play.Host(save, server, Morning, "wait 3.5", "show", "click AnnounceClose", "show", "wait 1.1", "click AnnounceClose", "wait 2", "show"));

        Assert.Contains("\"欢迎来到小山！\\n在这里预约时辰，就能收到树的卡片。\"", first[0]);
        Assert.Contains("- AnnounceClose", first[0]);
        Assert.Contains("答对卡片上的问题", first[1]);
        Assert.DoesNotContain("- AnnounceClose", first[1]);
        Assert.DoesNotContain("- Announce ", first[2]);

        // The second start on the same save shows the server's announcement, and the third start
        // does not, so it is shown once per save.
        var second = Play.Host(save, server, Morning, "wait 6", "show");
        Assert.Contains("\"小山公告：\\n新的树种即将到来。\"", Play.After(second, "show"));

        var third = Play.Host(save, server, Morning, "wait 6", "show");
        Assert.DoesNotContain("- Announce ", Play.After(third, "show"));
    }
}

/// <summary>The clock rules that the start-up check rests on.</summary>
public class ClockRuleTests
{
    [Fact]
    public void StandardDayAndHourReadTheServersText()
    {
        // StandardDay turns "2024-03-05T" into "2024/3/5", dropping the zero padding and the T,
        // while Hour keeps the first two characters "09"; text it cannot read is returned
        // unchanged.
        var clock = new Clock("2024-03-05T", "09:07:00");
        Assert.Equal("2024/3/5", clock.StandardDay());
        Assert.Equal("09", clock.Hour());
        Assert.Equal("n", new Clock("n", "n").StandardDay());
        Assert.Equal("x", new Clock("x", "x").Hour());
    }

    [Fact]
    public void WrongTimeWhenUncheckedPastTwelveHoursOrMovedBack()
    {
        // With realTime false, WrongTime is true whatever boardTime holds.
        EntreScene.realTime = false;
        EntreScene.boardTime = DateTime.Now;
        Assert.True(EntreScene.WrongTime());

        EntreScene.realTime = true;
        Assert.False(EntreScene.WrongTime());

        // A boardTime 13 hours old counts as wrong and also clears realTime.
        EntreScene.boardTime = DateTime.Now.AddHours(-13);
        Assert.True(EntreScene.WrongTime());
        Assert.False(EntreScene.realTime);

        EntreScene.realTime = true;
        // A boardTime 5 minutes ahead of now, as when the device clock has been set back, also
        // counts as wrong.
        EntreScene.boardTime = DateTime.Now.AddMinutes(5);
        Assert.True(EntreScene.WrongTime());
    }
}
