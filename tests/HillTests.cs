/*
 * Checks the hill scene in two ways. DayAndNightTests run the host offline as a separate process
 * at a set clock and read the scenery objects and sound lines it prints. ViewTests build the hill
 * inside this process through Engine, drive it with the same commands through Host.Command, and
 * read camera, object and UI state directly. Because Engine and several masters keep static state,
 * every ViewTests test builds its scene through Hill, which resets the engine, screen and save
 * folder first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Day and night, and sound: the offline hill at a clock set for the run.</summary>
public class DayAndNightTests
{
    /// <summary>
    /// Waits, chooses the offline mode and waits again before running the given commands. With a
    /// null server, no test server is started or passed to the host.
    /// </summary>
    static string Offline(string save, string at, params string[] commands) =>
        Play.Host(save, null, at, new[] { "wait 3", "click Offline", "wait 4" }.Concat(commands).ToArray());

    [Fact]
    public void TheSceneryFollowsTheHour()
    {
        // The scenery goes by the hour as given, so 02:30 shows night: the moon lamp and stars are
        // lit and the sun lamp is not.
        var night = Play.Shows(Offline(Play.NewSave(), "2026-12-14 02:30:00", "show"))[0];
        Assert.Contains("- Night1", night);
        Assert.Contains("- Stars", night);
        Assert.Contains("- MoonLamp", night);
        Assert.DoesNotContain("- SunLamp", night);

        // At 06:30 the first listing is already past night, and twenty seconds later the sunrise
        // set appears.
        var sunrise = Offline(Play.NewSave(), "2026-12-14 06:30:00", "show", "wait 20", "show");
        Assert.Contains("日出", sunrise);
        Assert.DoesNotContain("- Night1", Play.Shows(sunrise)[0]);
        Assert.Contains("- SunLamp", Play.Shows(sunrise)[0]);
        Assert.Contains("- SunriseSet", Play.Shows(sunrise)[1]);

        // Day and sunset share one save, so the later run starts from what the earlier one left.
        var save = Play.NewSave();
        var day = Offline(save, "2026-12-14 10:30:00", "show");
        Assert.Contains("白天", day);
        Assert.DoesNotContain("- Night1", Play.Shows(day)[0]);
        var sunset = Offline(save, "2026-12-14 18:30:00", "show");
        Assert.Contains("日落", sunset);
        Assert.Contains("- Night1", Play.Shows(sunset)[0]);
        Assert.Contains("- SunriseSet", Play.Shows(sunset)[0]);
    }

    [Fact]
    public void BirdsSingByDayMusicComesNowAndThenAndButtonsClick()
    {
        // Five minutes give the day music time to play, and the click sound must come right after
        // the button press.
        var day = Offline(Play.NewSave(), "2026-12-14 10:30:00", "click OpenSeeds", "wait 300");
        Assert.Contains("[sound] Bird plays birds", day);
        Assert.Contains("plays dayMusic", day);
        Assert.Contains("plays click", Play.After(day, "click OpenSeeds"));

        // At night the birds are silent and the night music plays instead.
        var night = Offline(Play.NewSave(), "2026-12-14 02:30:00", "wait 300");
        Assert.DoesNotContain("plays birds", night);
        Assert.Contains("plays nightMusic", night);
    }
}

/// <summary>Camera and view, the plant book and notes, quitting and small parts, and the rules under them, on the hill scene built in this process and driven by the host's commands.</summary>
public class ViewTests
{
    /// <summary>
    /// Resets the engine, sets the screen to 1242×2688 unless told otherwise, and points the save
    /// at a fresh or given folder. It then turns real time off, empties the tree list and builds
    /// the hill before any command runs.
    /// </summary>
    static void Hill(int width = 1242, int height = 2688, string save = null)
    {
        Engine.Reset();
        Engine.SetScreen(width, height);
        Engine.SetPersistentDataPath(save ?? Play.NewSave());
        EntreScene.realTime = false;
        TreeMaster.all_my_trees = new List<TreeInfo>();
        Scenes.BuildHill();
        Engine.Run(1);
    }

    /// <summary>
    /// Both swipes run along the middle row, since 1344 is half the default height of 2688.
    /// </summary>
    const string SwipeLeft = "drag 1000 1344 200 1344", SwipeRight = "drag 200 1344 1000 1344";

    /// <summary>
    /// First throws when no object has that name, which fails the test at that line.
    /// </summary>
    static GameObject Find(string name) => Engine.Objects.First(o => o.name == name);
    /// <summary>
    /// Host.Command takes the command split on spaces, just as the host splits a typed line.
    /// </summary>
    static void Do(string command) => Host.Command(command.Split(' '));
    static Camera Cam => Camera.main;

    [Fact]
    public void DragPinchAndTiltMoveTheViewWithinLimitsAndTheHouseOpensItsMenu()
    {
        Hill();
        Do("drag 621 1344 621 1000");
        // A 344-pixel drag on a 2688-pixel screen, whose view is 14 units tall, moves the camera
        // up by 344 / 2688 × 14 ≈ 1.79 units.
        Assert.Equal(344f / 2688 * 14, Cam.transform.position.y, 2);
        // A pinch of 1000 zooms in to a size of 6, and a scroll of -5 zooms back out to 8.
        Do("pinch 1000");
        Assert.Equal(6f, Cam.orthographicSize);
        Do("scroll -5");
        Assert.Equal(8f, Cam.orthographicSize);
        // Two long drags upward clamp the camera: the top edge at 15 minus the half height of 8
        // gives 7.
        Do("drag 621 2600 621 0");
        Do("drag 621 2600 621 0");
        Assert.Equal(15 - 8, Cam.transform.position.y, 3);

        Do("tilt 0.5 0");
        Do("wait 2");
        // The tilt carries the camera to its left limit. The edge at -8 plus the half width of 8 ×
        // 1242 / 2688 ≈ 3.70 gives about -4.30.
        Assert.Equal(-8 + 8 * 1242f / 2688, Cam.transform.position.x, 3);
        Do("tilt 0 0");

        Hill();
        Do("drag 1242 2050 235 2050");   // a pan that ends over the house, at the edge of the view
        Do("wait 2");
        // A pan that happens to end on the house is not a tap, so the menu stays shut.
        Assert.False(Find("HouseMenuPanel").activeSelf);
        // An open seed window blocks the tap on the house. Once the window is closed, the same tap
        // opens the menu.
        Find("SeedWindow").SetActive(true);
        Hill();
        Find("SeedWindow").SetActive(true);
        Do("tap 1005 2112");
        Do("wait 2");
        Assert.False(Find("HouseMenuPanel").activeSelf);
        Find("SeedWindow").SetActive(false);
        Do("tap 1005 2112");
        Do("wait 2");
        Assert.True(Find("HouseMenuPanel").activeSelf);
        // Once the menu is open, the house and the housePosition marker lie within half a unit of
        // each other.
        Assert.True(Vector3.Distance(Find("housePosition").transform.position, Find("House").transform.position) < 0.5f);
    }

    [Fact]
    public void WideScreensAreLetterboxedAndTheViewStaysOnTheBackground()
    {
        // A 3:4 screen is wider than 9:16, so the view keeps 0.5625 / 0.75 = 0.75 of the width and
        // centres it with (1 − 0.75) / 2 = 0.125 on each side.
        Hill(1536, 2048);
        Assert.Equal(0.75f, Cam.rect.width, 3);
        Assert.Equal(0.125f, Cam.rect.x, 3);
        Do("tilt -1 0");
        Do("wait 3");
        // Tilting the other way stops at the right limit: 8 minus the letterboxed half width of 7
        // × 9 / 16 ≈ 3.94 gives about 4.06.
        Assert.Equal(8 - 7 * 9f / 16, Cam.transform.position.x, 3);
        Do("tilt 0 0");
        // Puts the screen back to the default size for code that runs after this test.
        Engine.SetScreen(1242, 2688);
    }

    [Fact]
    public void LayersFollowWithParallaxOnceTheTreesStandAndSpritesSortByHeight()
    {
        var save = Play.NewSave();
        Engine.SetPersistentDataPath(save);
        // Saves one pine in the encrypted form the game reads, before the scene is built.
        ES3.Save("all_my_trees", new List<TreeInfo> { new TreeInfo(Tree.Pine, DateTime.Now, new Vector3(0, -4, 0), 0) }, new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER"));
        // The flag is static and survives between tests, so it is cleared to prove that this scene
        // sets it.
        MoveBg.treesHaveBeenPlanted = false;
        Hill(save: save);
        Do("wait 1");
        Assert.True(MoveBg.treesHaveBeenPlanted);
        Do("drag 621 1344 621 1000");
        Do("wait 1");
        // After the drag, the far layer ends higher than the near one, and both stay above zero.
        Assert.True(Find("Far").transform.position.y > Find("Near").transform.position.y);
        Assert.True(Find("Near").transform.position.y > 0);

        // Sprite order follows height. A tree whose root is at y = -4.25 gets (int)42.5 = 42 and
        // its shadow gets 40, while the near layer stays fixed at 50.
        Assert.Equal(50, Find("Near").GetComponent<SpriteRenderer>().sortingOrder);
        var tree = Find("Tree(Clone)");
        int order = tree.GetComponent<SpriteRenderer>().sortingOrder;
        Assert.Equal((int)(tree.transform.Find("rootPosition").position.y * -10), order);
        Assert.Equal(order - 2, tree.transform.Find("Shadow").GetComponent<SpriteRenderer>().sortingOrder);
    }

    [Fact]
    public void ThePlantBookTurnsPagesUpToEitherEndAndNotesExplainItems()
    {
        Hill();
        Do("click OpenBook");
        Do("click BookButton1");
        Assert.True(Find("Page1").activeSelf);
        Assert.False(Find("BookButtons").activeSelf);
        int upOrDown = 0;
        // Counts vertical slide events to prove that a sideways swipe raises none.
        Slide.Dele vertical = () => upOrDown++;
        Slide.SlideUp += vertical; Slide.SlideDown += vertical;
        Do(SwipeLeft);
        Slide.SlideUp -= vertical; Slide.SlideDown -= vertical;
        Assert.Equal(0, upOrDown);
        Assert.True(Find("Page2").activeSelf);
        // Page 2 is the last page, so another left swipe keeps it open. Three right swipes then
        // stop at page 0, the first.
        Do(SwipeLeft);
        Assert.True(Find("Page2").activeSelf);
        Do(SwipeRight);
        Do(SwipeRight);
        Do(SwipeRight);
        Assert.True(Find("Page0").activeSelf);
        Assert.False(Find("Page1").activeSelf);
        // Choosing a tab closes the open page and shows the page buttons again.
        Do("click FlowerTab");
        Assert.True(Find("BookButtons").activeSelf);
        Assert.False(Find("Page0").activeSelf);
        Do("click Note_Video");
        Assert.Equal("录像带：看一段视频，为一棵树续缘5天", Find("NoteText").GetComponent<Text>().text);
    }

    [Fact]
    public void PinchPansAndZoomsAPageWithinItsBounds()
    {
        Hill();
        Do("click OpenBook");
        Do("click BookButton0");
        var page = (RectTransform)Find("Page0").transform;
        // The drag would carry the page far past its bounds, so it stops at (500, 700). The pinch
        // is capped at a scale of 4.
        Do("drag 0 0 1200 2600");
        Assert.Equal(new Vector2(500, 700), page.anchoredPosition);
        Do("pinch 1000");
        Assert.Equal(4f, page.localScale.x);
    }

    [Fact]
    public void QuitClosersTipsClockCardsAndTheTestTree()
    {
        Hill();
        // The clock shows today's short date even though real time is off.
        Assert.Equal(DateTime.Now.ToShortDateString(), Find("Clock").GetComponent<Text>().text);

        var face = new Sprite { name = "Pine01" };
        // The sprite given to the card is the one the observe button copies.
        Find("CardImage").GetComponent<Image>().sprite = face;
        Find("NewCardPanel").SetActive(true);
        Do("click ObserveCardButton");
        Assert.Same(face, Find("ObservedCard").GetComponent<Image>().sprite);

        var card = Find("CardImage").transform;
        // Pressing "a" tilts the card to 340.8°, 19.2° from upright, and a second press leaves it
        // there. Pressing "s" brings it back upright.
        Do("key a");
        Do("wait 0.2");
        Assert.Equal(340.8f, card.localRotation.eulerAngles.z, 1);
        Do("key a");
        Do("wait 0.2");
        Assert.Equal(340.8f, card.localRotation.eulerAngles.z, 1);
        Do("key s");
        Do("wait 0.2");
        // Euler angles wrap, so upright may read just above 0 or just under 360.
        Assert.True(card.localRotation.eulerAngles.z < 0.1f || card.localRotation.eulerAngles.z > 359.9f);

        // Enabling TestTree plants a tree at (-3, -5, 0).
        Do("enable TestTree");
        Do("wait 1");
        Assert.Equal(new Vector3(-3, -5, 0), Find("Tree(Clone)").transform.position);

        // Escape opens the quit panel and cancel closes it. The second time, confirming asks the
        // engine to quit.
        Do("key Escape");
        Assert.True(Find("QuitPanel").activeSelf);
        Do("click CancelQuit");
        Assert.False(Find("QuitPanel").activeSelf);
        Do("key Escape");
        Do("click Quit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TheStarsTurnWithTheClock()
    {
        Hill();
        var stars = Find("Stars");
        stars.SetActive(true);
        Do("wait 0.1");
        // The star angle grows by 0.2507° per minute since a fixed moment in UTC+8. Because * and
        // % bind left to right, the product is what gets reduced modulo 360, and the result is
        // compared to whole degrees.
        float expected = 0.2507f * (float)(DateTime.UtcNow.AddHours(8) - new DateTime(2020, 1, 25, 22, 32, 0)).TotalMinutes % 360;
        Assert.Equal(expected, stars.transform.rotation.eulerAngles.z, 0);
    }
}
