/*
 * Builds scenes in code. Every root is made inactive and recorded with the state it should end in;
 * components and their fields are filled in beneath it, and only then does Finish switch on the
 * roots meant to be active, so each component wakes with its references already set. Small helpers
 * make the common shapes: plain and UI objects, text, buttons with a click sound, popups, closing
 * buttons, sprites, 2D boxes and silent clips. BuildEntre makes the startup scene with its
 * connection-failure panel. BuildHill makes the camera, backgrounds, inactive templates, the
 * controllers on one object and the windows wired to them; the shared roots list means two builds
 * must not interleave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's two scenes, built from the real classes as the editor would hold them: objects,
/// components, inspector fields and button listeners, with silent clips and blank sprites.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Host.Start replaces this when SERVER_URL is set; BuildEntre copies it into
    /// GetDataFromServer.
    /// </summary>
    public static string ServerUrl = "http://127.0.0.1:8080/v1/";

    /// <summary>
    /// Roots that are waiting for Finish, each with the active state it should end in.
    /// </summary>
    static readonly List<(GameObject go, bool active)> roots = new List<(GameObject, bool)>();
    static readonly Sprite blank = new Sprite { name = "blank" };
    /// <summary>
    /// A tenth of a second at 44100 Hz, which is 4410 samples, shared by the ClickSound of every
    /// button built with sound.
    /// </summary>
    static readonly AudioClip clickClip = AudioClip.Create("click", 4410, 1, 44100, false);

    /// <summary>An object made inactive, so that its fields are set before it wakes.</summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent == null)
        {
            // A root starts inactive whatever was asked; Finish turns it on later if active was
            // true.
            go.SetActive(false);
            roots.Add((go, active));
        }
        else
        {
            // Passing false keeps the local transform, so a child starts at its parent's origin;
            // its own state is set at once, since the inactive root still keeps it from waking.
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
        }
        return go;
    }

    /// <summary>
    /// The world position is set after parenting, so a child given a position lands there in world
    /// space whatever its parent's offset.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, Vector3 position, bool active = true)
    {
        var go = Obj(name, parent, active);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// set runs straight after AddComponent; every object built here sits under a root kept
    /// inactive until Finish, so the values are in place before the component's Awake or OnEnable.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    /// <summary>
    /// Text objects are UI objects, so they are made with a RectTransform.
    /// </summary>
    static Text Txt(string name, GameObject parent, string text = "", bool active = true)
    {
        var t = Add<Text>(Obj(name, parent, active, true));
        t.text = text;
        return t;
    }

    /// <summary>
    /// Every button has an Image, and a ClickSound unless sound is false; a label, when given, is a
    /// child Text named after the button with Label added to the end.
    /// </summary>
    static Button Btn(string name, GameObject parent, Action onClick = null, bool active = true, string label = null, bool sound = true)
    {
        var go = Obj(name, parent, active, true);
        Add<Image>(go);
        var b = Add<Button>(go);
        if (sound) Add<ClickSound>(go, c => c.sound = new[] { clickClip });
        if (onClick != null) b.onClick.AddListener(() => onClick());
        if (label != null) Txt(name + "Label", go, label);
        return b;
    }

    /// <summary>
    /// A popup is inactive unless asked otherwise and carries DisableHouse and StopMoveCamera, so
    /// each open popup counts in StopMoveCamera's tally.
    /// </summary>
    static GameObject Popup(string name, GameObject parent = null, bool active = false)
    {
        var go = Obj(name, parent, active, true);
        Add<Image>(go);
        Add<DisableHouse>(go);
        Add<StopMoveCamera>(go);
        return go;
    }

    /// <summary>
    /// CloseTheOther on the button gets every window it should close; CloseRight, for one, closes
    /// both the right-answer panel and the quiz.
    /// </summary>
    static void Closes(Button b, params GameObject[] windows) => Add<CloseTheOther>(b.gameObject, c => c.beCloseWhenClickThis = windows);

    static SpriteRenderer Sprite(GameObject go, string tag = null)
    {
        if (tag != null) go.tag = tag;
        return Add<SpriteRenderer>(go, s => s.sprite = blank);
    }

    static BoxCollider2D Box2D(GameObject go, float w, float h, bool trigger = false) =>
        Add<BoxCollider2D>(go, b => { b.size = new Vector2(w, h); b.isTrigger = trigger; });

    /// <summary>
    /// The length in samples is seconds times 44100, truncated: 120 seconds gives 5292000 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static void Finish()
    {
        // A copy is walked, so objects made while a root wakes cannot change the list during the
        // loop; roots wake in the order they were made.
        foreach (var (go, active) in roots.ToArray())
            if (active) go.SetActive(true);
        // Clearing lets the next build start with an empty list.
        roots.Clear();
    }

    public static void BuildEntre()
    {
        // Only the root is active at Finish; black and noInternet stay hidden until the game shows
        // them.
        var root = Obj("Entre");
        // The name given here must match the one Host.Start records for Hill's builder.
        var entre = Add<EntreScene>(root, e => e.hillSceneName = "Hill");
        // The address is copied at build time, so a later change to ServerUrl does not reach this
        // component.
        Add<GetDataFromServer>(root, g => g.serverAddress = ServerUrl);
        var black = Obj("black", root, false, true);
        Add<Image>(black, i => i.color = new Color(0, 0, 0));
        Add<ImageAutoFade>(black, f => f.appearAtOnce = true);
        var noInternet = Obj("noInternet", root, false, true);
        Txt("noInternetText", noInternet, "无法连接服务器或时间不对");
        // The offline button runs LoadOffLineScene and also closes noInternet through
        // CloseTheOther; neither button on this panel plays a click sound.
        Closes(Btn("Offline", noInternet, entre.LoadOffLineScene, label: "离线进入", sound: false), noInternet);
        Btn("Quit", noInternet, entre.Quit, label: "退出", sound: false);
        Finish();
    }

    /// <summary>
    /// Objects are made so that each one exists before the component holding a reference to it,
    /// such as the house menu before ScreenFit and the tree template before TreeMaster and
    /// PlantTree.
    /// </summary>
    public static void BuildHill()
    {
        // Camera and view
        var cam = Obj("Main Camera", null, new Vector3(0, 0, -10));
        cam.tag = "MainCamera";
        Add<Camera>(cam, c => c.orthographicSize = 7);
        // The camera is at z -10, so this point 10 units ahead lies at z 0, the plane the scene's
        // sprites use.
        Obj("housePosition", cam).transform.localPosition = new Vector3(0, 0, 10);
        // The two corner markers enclose 16 by 30 units, from (-8,-15) to (8,15), and are handed
        // to ScreenFit.
        var leftDown = Obj("BgLeftDown", null, new Vector3(-8, -15, 0));
        var rightUp = Obj("BgRightUp", null, new Vector3(8, 15, 0));
        var house = Obj("House", null, new Vector3(2, 4, 0));
        Sprite(house);
        Add<BoxCollider>(house, b => b.size = new Vector3(2, 2, 1));
        var houseMenu = Popup("HouseMenuPanel");
        Add<ScreenFit>(cam, s => { s.bg_leftDown = leftDown.transform; s.bg_rightUp = rightUp.transform; s.realHouse = house.transform; s.menu = houseMenu; });
        var backgrounds = new List<Transform>();
        // Three layers at depths 3, 5 and 8, each with a RenderOrder of half height 5, go to
        // MoveBg in that order.
        foreach (var (n, z) in new[] { ("Near", 3f), ("Middle", 5f), ("Far", 8f) })
        {
            var bg = Obj(n, null, new Vector3(0, 0, z));
            Sprite(bg);
            Add<RenderOrder>(bg, r => r.halfHeight = 5);
            backgrounds.Add(bg.transform);
        }
        var earth = Obj("Earth", null, new Vector3(0, -6, 0));
        Sprite(earth, "Earth");
        // The earth's box is centred at y -6 and 8 high, so it spans y -10 to -2 and x -8 to 8.
        Box2D(earth, 16, 8);
        var rootSpot = Obj("Root", null, new Vector3(2, -2.5f, 0));
        Sprite(rootSpot, "Root");
        Box2D(rootSpot, 1, 1);

        // Templates, kept inactive as prefabs are
        var prefabs = Obj("Prefabs", null, false);
        // Prefabs is a root left off by Finish, so Tree and SeedLight never wake here and serve
        // only as templates for TreeMaster, PlantTree and TestTree.
        var tree = Obj("Tree", prefabs);
        Sprite(tree);
        Box2D(tree, 1, 2);
        Add<TreeSelf>(tree);
        Add<RenderOrderForTree>(tree);
        // rootPosition sits one unit below the tree's pivot, the bottom edge of its box, which is
        // 2 high.
        Obj("rootPosition", tree).transform.localPosition = new Vector3(0, -1, 0);
        var shadow = Obj("Shadow", tree);
        Sprite(shadow);
        Add<Shadow>(shadow);
        var seedLight = Obj("SeedLight", prefabs);
        Sprite(seedLight);

        // Scenery: nights, stars, sunrise and sunset
        var nights = new[] { Obj("Night1", null, false), Obj("Night2", null, false) };
        // The two nights, the stars and the sunrise start hidden and are handed to TimeOnHill as
        // fields.
        foreach (var night in nights) { Sprite(night); Add<SpriteAutoFade>(night); }
        var star = Obj("Stars", null, false);
        Sprite(star);
        Add<SpriteAutoFade>(star);
        Add<StarsRotate>(star);
        var sunriseSet = Obj("SunriseSet", null, false);
        Sprite(sunriseSet);

        // Game controllers
        var masters = Obj("GameMasters");
        // Every controller sits on GameMasters, so they all wake together when Finish switches
        // that root on.
        var cardPanel = Popup("NewCardPanel");
        var quitPanel = Popup("QuitPanel");
        Add<GetCard>(masters);
        Add<CardMaster>(masters, c => c.showCardPanel = cardPanel);
        Add<AddCard>(masters);
        Add<SeedMaster>(masters);
        Add<TreeMaster>(masters, t => t.childTree = tree);
        Add<ObjectsMaster>(masters);
        Add<TimeOnHill>(masters, t => { t.nights = nights; t.star = star; t.sunrise_set = sunriseSet; });
        Add<MoveBg>(masters, m => m.backgrounds = backgrounds.ToArray());
        // Three sources on separate child objects go to SoundMaster as one array.
        var sounds = new[] { Add<AudioSource>(Obj("Sound1", masters)), Add<AudioSource>(Obj("Sound2", masters)), Add<AudioSource>(Obj("Sound3", masters)) };
        Add<SoundMaster>(masters, s => s.audios = sounds);
        var music = Add<AudioSource>(Obj("Music", masters));
        // Day and night tracks are two minutes each, 5292000 samples, with fades of 10 seconds in
        // and out.
        Add<MusicMaster>(masters, m => { m.musicSource = music; m.day = Clip("dayMusic", 120); m.night = Clip("nightMusic", 120); m.fadeInSeconds = 10; m.fadeOutSeconds = 10; });
        // The three ambient sources, each with a one-minute clip, are made inside the setter, so
        // they exist before BgSounds wakes.
        Add<BgSounds>(masters, b =>
        {
            b.Water = Add<AudioSource>(Obj("Water", masters), a => a.clip = Clip("water", 60));
            b.Bird = Add<AudioSource>(Obj("Bird", masters), a => a.clip = Clip("birds", 60));
            b.Insect = Add<AudioSource>(Obj("Insect", masters), a => a.clip = Clip("insects", 60));
        });
        Add<Slide>(masters);
        Add<HouseMenu>(masters, h => h.menu = houseMenu);
        var quitGame = Add<QuitGame>(masters, q => q.quitPanel = quitPanel);
        Add<DemandLetter>(masters);
        var videoAds = Add<VideoAds>(masters);
        var mrfAds = Add<MRF_AdsLoad>(masters);

        // Lamps and the floating song
        foreach (var (n, sun, x) in new[] { ("SunLamp", true, -1f), ("MoonLamp", false, 1f) })
        {
            // The sun lamp at x -1 and the moon lamp at x 1 differ only in position and in the sun
            // field.
            var lamp = Obj(n, null, new Vector3(x, -1, 0));
            Add<Image>(lamp);
            Add<ImageAutoFade>(lamp, f => f.appearAtOnce = true);
            Add<LightInBottle>(lamp, l => l.sun = sun);
        }
        var songFloat = Obj("SongFloat", null, new Vector3(-1, 3, 0));
        // The song sprite, its box and SongPop sit on a child of this Rigidbody2D holder.
        Add<Rigidbody2D>(songFloat);
        var song = Obj("Song", songFloat);
        Sprite(song);
        Box2D(song, 1, 1);
        Add<SongPop>(song, s => { s.musicSpr = blank; s.sounds = new[] { Clip("songA", 1), Clip("songB", 1) }; s.pop = Clip("pop", 0.2f); });
        Add<SpriteAutoFade>(song);

        // The planting marker
        var marker = Obj("PlantMarker", null, new Vector3(0, -3, 0));
        Sprite(marker);
        Box2D(marker, 0.5f, 0.5f, true);
        // PlantTree is handed the inactive tree template and seed light, never live objects.
        Add<PlantTree>(marker, p => { p.sampleTree = tree; p.seedLight = seedLight; });

        // House menu
        Closes(Btn("CloseHouseMenu", houseMenu, label: "关闭"), houseMenu);

        // Quit panel
        Btn("Quit", quitPanel, quitGame.Quit, label: "退出");
        Closes(Btn("CancelQuit", quitPanel, label: "取消"), quitPanel);

        // Hours
        var hours = Obj("HourPanel", null, true, true);
        // The myHour setter runs at once inside Add, so button Hour5 gets 5 even though the loop
        // variable is shared; the click lambda captures hourButton, which is new on each pass.
        for (int h = 0; h < 24; h++)
        {
            var hb = Btn("Hour" + h, hours, label: h + ":00");
            var hourButton = Add<HourButton>(hb.gameObject, x => x.myHour = h);
            hb.onClick.AddListener(() => hourButton.SendMessage("ChooseMe"));
            Add<Image>(Obj("Flower", hb.gameObject, false, true));
        }

        // Seeds, sowing and longer life
        var seedWindow = Popup("SeedWindow");
        Btn("OpenSeeds", Obj("HUD", null, true, true), () => seedWindow.SetActive(true), label: "种子");
        var seedList = Obj("SeedList", seedWindow, true, true);
        // One seed button per Tree value, in declaration order, each with its own Count text.
        foreach (Tree t in Enum.GetValues(typeof(Tree)))
        {
            var sb = Btn("Seed_" + t, seedList);
            Add<Seed>(sb.gameObject, s => s.mySpecies = t);
            Txt("Count", sb.gameObject);
        }
        var sowPanel = Obj("SowPanel", seedWindow, false, true);
        var sow = Btn("Sow", sowPanel, label: "播种");
        var longerPanel = Obj("LongerPanel", seedWindow, false, true);
        var confirm = Btn("Confirm", longerPanel, label: "确定");
        var tip = Obj("LongerTip", seedWindow, false, true);
        Txt("LongerTipText", tip, "续缘成功！");
        Add<InvokeDisable>(tip, i => i.seconds = 2);
        var treeInfo = Obj("TreeInfo", seedWindow, true, true);
        Txt("TreeInfoText", treeInfo);
        var seedPanel = Add<SeedPanel>(seedWindow, s =>
        {
            s.plantTree = marker; s.sowPanel = sowPanel; s.longerPanel = longerPanel; s.seedPanel = seedList;
            s.SuccessLongerTipPanel = tip; s.treeInfos = treeInfo; s.sow = sow; s.longerTreeLife = confirm;
        });
        Btn("CloseTreeInfo", treeInfo, seedPanel.ClearTreeInfo, label: "关闭");
        confirm.onClick.AddListener(seedPanel.LongerLifeByDays);
        // Cancel runs three SeedPanel steps in order: cancel, close the longer-life panel, then
        // show the seed list again.
        Btn("Cancel", longerPanel, () => { seedPanel.Cancel(); seedPanel.CloseLongerLife(); seedPanel.ShowSeedPanel(); }, label: "取消");
        Add<LongerDaysText>(Txt("LongerDaysText", seedWindow).gameObject);
        // Each item sets the days it adds: 1, 3, 7 and 5 for the four entries.
        foreach (var (o, days) in new[] { (Objects.StarLight, 1), (Objects.SunLight, 3), (Objects.BirdSongs, 7), (Objects.Video, 5) })
        {
            var ib = Btn("Item_" + o, seedList);
            Txt("Count", ib.gameObject);
            // Video is tied to the VideoAds component; every other item gets a minimum amount of
            // 1, or 50 for BirdSongs.
            if (o == Objects.Video) Add<VideoLongerDayButton>(ib.gameObject, v => { v.myObject = o; v.longerDays = days; v.videoAds = videoAds; });
            else Add<LongerDayButton>(ib.gameObject, l => { l.myObject = o; l.longerDays = days; l.minAmount = o == Objects.BirdSongs ? 50 : 1; });
            // Each item also gets a count display in the seed window, kept apart from its button.
            var num = Obj("Num_" + o, seedWindow, true, true);
            Txt("NumText", num);
            Add<ShowObjectNum>(num, n => n.myName = o);
        }
        Closes(Btn("CloseSeeds", seedWindow, label: "关闭"), seedWindow);

        // New cards and the quiz
        var cardImage = Obj("CardImage", cardPanel, true, true);
        var image = Add<Image>(cardImage);
        Add<CardRotate>(cardImage);
        var quiz = Popup("QuizPanel");
        var observe = Popup("ObservePanel");
        var observed = Obj("ObservedCard", observe, true, true);
        Add<Image>(observed);
        Add<ObserveCard>(observed, o => o.beCopiedImage = image);
        Closes(Btn("CloseObserve", observe, label: "关闭"), observe);
        Btn("ObserveCardButton", cardPanel, () => observe.SetActive(true), label: "细看");
        // ToQuiz opens the quiz and also closes the card panel.
        Closes(Btn("ToQuiz", cardPanel, () => quiz.SetActive(true), label: "答题"), cardPanel);
        Closes(Btn("CloseCards", cardPanel, label: "关闭"), cardPanel);
        var question = Txt("Question", quiz);
        var right = Obj("RightAnswer", quiz, false, true);
        // Yes answers 1 and No answers 2, the same numbering QA keeps for its answers.
        var qa = Add<QA>(quiz, q => { q.question = question; q.rightPanel = right; });
        Btn("AnswerYes", quiz, () => qa.Answer(1), label: "是");
        Btn("AnswerNo", quiz, () => qa.Answer(2), label: "否");
        Add<SeedName>(Txt("SeedName", right).gameObject);
        // The right-answer button closes both its own panel and the quiz behind it.
        Closes(Btn("CloseRight", right, label: "好的"), right, quiz);

        // The visitor
        var visitor = Obj("Visitor", null, new Vector3(-2, 1, 0));
        Sprite(visitor);
        Box2D(visitor, 1, 2);
        var dialog = Obj("MRFDialog", null, true, true);
        Add<Image>(dialog);
        Add<ImageAutoFade>(dialog);
        var mrfText = Obj("MRFText", dialog, true, true);
        Add<Text>(mrfText);
        var adChoice = Popup("AdChoice");
        var giftChoice = Popup("GiftChoice");
        var mrfsay = Add<MRFsay>(visitor);
        // The dialog writer and MRF_AdsLoad both get a reference to MRFsay, and MRFsay gets the
        // writer back on the next line, so the two are linked both ways.
        Add<MuRongFuDialogWriter>(mrfText, w => { w.finishSign = Obj("MRFFinish", dialog, false, true); w.nextPage = Clip("page", 0.3f); w.choiceAdPanel = adChoice; w.mrfsay = mrfsay; });
        mrfsay.typewriter = mrfText.GetComponent<MuRongFuDialogWriter>();
        mrfsay.choiceGift = giftChoice;
        mrfAds.mrfsay = mrfsay;
        // Choosing to watch an ad tells the visitor and then the ad loader, and closes the choice.
        Closes(Btn("WatchAd", adChoice, () => { mrfsay.WatchAds(); mrfAds.UserChoseToWatchAd(); }, label: "看广告"), adChoice);
        Closes(Btn("NoAd", adChoice, mrfsay.GoAway, label: "不了"), adChoice);
        // The card gift button is kept on MRFsay as a GameObject, and its Button gets
        // CloseTheOther on the next line.
        mrfsay.chooceCardButton = Btn("GiftCard", giftChoice, () => { mrfsay.Gift_Card(); mrfsay.ChooseOneGift(); }, label: "卡片").gameObject;
        Closes(mrfsay.chooceCardButton.GetComponent<Button>(), giftChoice);
        Closes(Btn("GiftLight", giftChoice, () => { mrfsay.Gift_Light(); mrfsay.ChooseOneGift(); }, label: "光"), giftChoice);
        Closes(Btn("Welcome", houseMenu, mrfsay.Welcome, label: "欢迎回家"), houseMenu);

        // Letters
        var letterPanel = Popup("LetterPanel", null, true);
        // Unlike the other popups, the letter panel starts shown; its LetterButton root starts
        // hidden.
        Add<ImageAutoFade>(letterPanel);
        var letterText = Obj("LetterText", letterPanel, true, true);
        Add<Text>(letterText);
        var writer = Add<LettreWriter>(letterText, w => { w.finishSign = Obj("LetterFinish", letterPanel, false, true); w.nextPage = Clip("page", 0.3f); });
        var letterButton = Btn("LetterButton", null, active: false, label: "信");
        Add<NewLettre>(Obj("Mailbox"), n => { n.typewriter = writer; n.letterButton = letterButton; });

        // Announcement
        var announce = Obj("Announce", null, true, true);
        Add<Image>(announce);
        Add<ImageAutoFade>(announce);
        Txt("AnnounceText", announce);
        // The close button is built hidden and stored on ShowAnnounce.
        Add<ShowAnnounce>(announce, s => s.button = Btn("AnnounceClose", announce, active: false, label: "关闭"));

        // Plant book and notes
        var book = Popup("PlantBook");
        Btn("OpenBook", Obj("BookHUD", null, true, true), () => book.SetActive(true), label: "图鉴");
        var bookButtons = Obj("BookButtons", book, true, true);
        // Pages start hidden; the button for page i gets page index i, while labels count from 1.
        var pages = new GameObject[3];
        for (int i = 0; i < pages.Length; i++)
        {
            int page = i;
            pages[i] = Obj("Page" + i, book, false, true);
            Txt("PageText" + i, pages[i], "第" + (i + 1) + "页");
            Add<PlantBookButton>(Btn("BookButton" + i, bookButtons, label: "第" + (i + 1) + "页").gameObject, b => b.page = page);
        }
        // Only the first page takes Pinch.
        Add<Pinch>(pages[0]);
        var noteText = Obj("NoteText", book, true, true);
        Add<Text>(noteText);
        Add<Note_Box>(noteText);
        // Each note button sends its item's enum name, such as StarLight, as its text.
        foreach (Objects o in new[] { Objects.StarLight, Objects.SunLight, Objects.Video, Objects.BirdSongs })
            Add<SendNoteToNoteBox>(Btn("Note_" + o, bookButtons).gameObject, s => s.sayThisWhenClick = o.ToString());
        Add<PlantBookPageControl>(book, p => { p.button_panel = bookButtons.gameObject; p.pages = pages; p.plant_button = Btn("FlowerTab", book, label: "花"); });
        Closes(Btn("CloseBook", book, label: "关闭"), book);

        // Small parts
        var clock = Txt("Clock", Obj("ClockHUD", null, true, true));
        Add<ShowClock>(clock.gameObject, s => s.text = clock);
        // TestTree is a root left off by Finish, so it wakes only if switched on later, for
        // example by the host's enable command; its hours is -120.
        Add<TestTree>(Obj("TestTree", null, false), t => { t.t = Tree.Pine; t.position = new Vector3(-3, -5, 0); t.hours = -120; t.tree = tree; });

        // Finish must come last, after every reference is wired.
        Finish();
    }
}
