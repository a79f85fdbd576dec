/*
 * Runs a visiting character's dialog, affection and reward flow. Awake loads the dialog table and
 * affection and may hide the character; Start loads saved counters and schedules CheckDate, which
 * decides today's visit number. Clicks in OnMouseDown and Update advance stateNow, which
 * MRF_AdsLoad and MuRongFuDialogWriter also read or set, so three classes share it. Affection, ad
 * count, visit date and the first-video flag persist through ES3 under fixed keys that must match
 * between save and load.
 */
using System;
using UnityEngine;

public class MRFsay : ReadCsv
{
	public TypewriterEffect typewriter;
	public GameObject choiceGift;
	public GameObject chooceCardButton;

    public enum State
    {
		firstCome,
		secondeCome,
		watchAdsOrNot,
		bye,
		playerWaitAds,
		playerWatching,
		noGift,
		toChooseGift,
		choosingGift,
		finishJob
    }

	string originSay;
	string[] paragraphSay;                       //用于分段说话

	/// <summary>
	/// Affection, clamped to 0..20 when changed; below 10 it blocks repeat visits on the same day.
	/// </summary>
	int mrfLike = 9;
	/// <summary>
	/// Count of ads watched; GiveVideo needs 8 or more and GoAway resets it to 0.
	/// </summary>
	int likeAds = 0;
	bool firstVideo = false;


	/// <summary>
	/// Stored as short date plus ';' and today's visit number 1–3; empty means no visit was ever
	/// saved.
	/// </summary>
	string mrfComeDate = "";
	public State stateNow;
	bool todayFirstCome = false;
	bool historyFirstCome = false;
	bool beforePlayerReply = true;
	bool save = false;
	string secondSay = "";

	public bool adsLoaded = false;
	public int dialog_mrf2_indexMax = 48;

	protected override void Awake()
	{
		fileName = "dialog";
		base.Awake();

		typewriter.defaultText = "^_^";
		// The saved affection is read first, as the visit roll rests on it. Range(-4, 24) gives
		// -4..23, so the visit happens only when the roll is at most mrfLike, and only between
		// 05:00 and 21:59.
		ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
		if (ES3.KeyExists("mrfLike", setting))//好感度
		{
			mrfLike = ES3.Load<int>("mrfLike", setting);
		}
		if (EntreScene.WrongTime() || UnityEngine.Random.Range(-4, 24) > mrfLike || DateTime.Now.Hour < 5 || DateTime.Now.Hour > 21)
		{
			print("好感度:" + mrfLike);
			this.gameObject.SetActive(false);
		}
	}

    void Start()
	{
		//加载数据
		ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");

		if (ES3.KeyExists("likeAds", setting))//看广告的数量
		{
			likeAds = ES3.Load<int>("likeAds", setting);
		}
		if (ES3.KeyExists("mrfComeDate", setting))////mrfComeDate是什么时候访问的
		{
			mrfComeDate = ES3.Load<string>("mrfComeDate", setting);
		}
		if (ES3.KeyExists("firstViedo", setting))
		{
			firstVideo = ES3.Load<bool>("firstViedo", setting);
		}
		Invoke("CheckDate",0.5f);

		// Range excludes its upper bound, so with 48 the ids run from mrf21 to mrf248.
		secondSay = "mrf2" + UnityEngine.Random.Range(1, dialog_mrf2_indexMax + 1);
	}

	void CheckDate()	//检查时间，决定mrf的对话
    {
		string[] dateNowAndTimes = new string[1];
		if (mrfComeDate == "")//第一次来访问
		{
			historyFirstCome = true;
			mrfComeDate = DateTime.Now.ToShortDateString() + ";1";
		}
		else
        {
			dateNowAndTimes = mrfComeDate.Split(';');//日期和第几次来访
			if (dateNowAndTimes[0] == DateTime.Now.ToShortDateString())//今天来访
			{
				// A repeat visit on the same day requires affection of at least 10.
				if(mrfLike < 10)
                {
					gameObject.SetActive(false);
					return;
				}

				stateNow = State.secondeCome;
				// Counter 1 becomes 2 and 2 becomes 3; any other value, a third visit already
				// saved, hides the character. E.g. today;2 becomes today;3.
				if (dateNowAndTimes[1] == "1")
                {
					mrfComeDate = DateTime.Now.ToShortDateString() + ";2";
				}
				else if (dateNowAndTimes[1] == "2")
				{
					mrfComeDate = DateTime.Now.ToShortDateString() + ";3";
				}
				else
					gameObject.SetActive(false);
            }
            else//第一次来访
            {
				mrfComeDate = DateTime.Now.ToShortDateString() + ";1";
			}
		}
    }

	void OnMouseDown()
	{
		if (!HouseMenu.allow_houseMenu)
		{
			return;
		}

		// The updated visit date is saved only on the first click, so a visit never clicked is not
		// counted.
		if (!save)
		{
			save = true;
			ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
			ES3.Save<string>("mrfComeDate", mrfComeDate, setting);
		}

		switch (stateNow)
		{
			case State.firstCome:
				// Only the very first saved visit gets the introduction; later first visits of a
				// day get a random hello 1–5 and may receive a video.
				if (historyFirstCome)
				{
					Say(GetDialog("mrf-first"));
				}
				else
				{
					int r = UnityEngine.Random.Range(1, 6);
					Say(GetDialog("mrf-hello" + r));
					GiveVideo();
				}

				todayFirstCome = true;
				// watchAdsOrNot makes the dialog writer open the ad choice panel when the text
				// ends.
				stateNow = State.watchAdsOrNot;
				break;
			case State.secondeCome:
				Say(GetDialog(secondSay));
				secondSay = "mrf2" + UnityEngine.Random.Range(1, dialog_mrf2_indexMax + 1);

				stateNow = State.watchAdsOrNot;
				break;
			case State.finishJob:
				// todayFirstCome is set only by a firstCome click, so only that visit uses the
				// server message.
				if (todayFirstCome)
					if (GetDataFromServer.todayMRFsay != "")
						Say(GetDataFromServer.todayMRFsay);
					else
						Say(GetDialog("mrf-default"));
				else
					Say(GetDialog(secondSay));
				break;
		}
	}

	private void Update()
	{
		// Any left click while in noGift or toChooseGift advances the reward flow; MRF_AdsLoad
		// sets those states from ad callbacks.
		if (Input.GetMouseButtonDown(0))
		{
			switch (stateNow)
			{
				case State.noGift:
					Say(GetDialog("mrf-noGift"));
					stateNow = State.finishJob;
					break;
				case State.toChooseGift:
					Say(GetDialog("mrf-AdsGift"));
					if (GetDataFromServer.sixTreeSpecies == null)
					{
						Say(GetDialog("mrf-nocard"));
						chooceCardButton.SetActive(false);
					}
					choiceGift.SetActive(true);
					stateNow = State.choosingGift;
					break;
			}
		}
	}

	//////////给奖励
	public void ChooseOneGift()
	{
		Say(GetDialog("mrf-gift"));
		stateNow = State.finishJob;
	}

	public void Gift_Card()
	{
		// The flag is set by the ad reward and cleared after one gift, so a second button press
		// gives nothing.
		if (!ObjectsMaster.mrf_gift)
		{
			return;
		}

		if (GetDataFromServer.sixTreeSpecies == null)
		{
			Gift_Light();
			return;
		}

		// The card is added after 1 s while the flag is cleared at once.
		Invoke("AddCard", 1f);
		ObjectsMaster.mrf_gift = false;
	}

    void AddCard()
    {
		int species = GetDataFromServer.sixTreeSpecies[UnityEngine.Random.Range(0, GetDataFromServer.sixTreeSpecies.Length)];
		CardMaster.instance.AddNewCards(species);
	}

	public void Gift_Light()
	{
		if (!ObjectsMaster.mrf_gift)
		{
			return;
		}

		// Range(0,10) gives 0..9 and 6..9 pass, so StarLight has 4 in 10 odds and SunLight 6 in
		// 10.
		if (UnityEngine.Random.Range(0,10) > 5)
		{
			ObjectsMaster.instance.AddObject(Objects.StarLight);

		}
		else
		{
			ObjectsMaster.instance.AddObject(Objects.SunLight);
		}
		ObjectsMaster.mrf_gift = false;
	}

    public void Welcome()//欢迎回家
	{
		// Adds 1 affection, clamped to 0..20, and saves it at once.
		mrfLike = Mathf.Clamp(mrfLike += 1, 0, 20);
		ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
		ES3.Save("mrfLike", mrfLike, setting);

		int r = UnityEngine.Random.Range(1, 4);
		Say(GetDialog("mrf-thanks" + r));
		stateNow = State.finishJob;
	}

    void Say(string origin)
	{
		originSay = origin;
		// '|' becomes a line break and '$' splits pages, e.g. a|b$c gives the pages a, newline, b
		// and then c.
		string split = originSay.Replace('|', '\n');
		paragraphSay = split.Split('$');
		typewriter.GetPages(paragraphSay);
	}

    public void WatchAds()
    {
        // Watching adds 1 to the ad count and 2 to affection, both capped at 20, and saves them
        // before the ad plays.
        likeAds = Mathf.Clamp(likeAds += 1, 0, 20);
		mrfLike = Mathf.Clamp(mrfLike += 2, 0, 20);

        ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
		ES3.Save("likeAds", likeAds, setting);
		ES3.Save("mrfLike", mrfLike, setting);

		stateNow = State.playerWatching;
		// With no ad loaded the player waits and MRF_AdsLoad moves the state on when the ad opens;
		// otherwise the dialog's parent is sent FadeOff.
		if (!adsLoaded)
		{
			Say(GetDialog("mrf-waitads"));
			stateNow = State.playerWaitAds;
		}
		else
			typewriter.transform.parent.gameObject.SendMessage("FadeOff");

		// After 250 s Fix ends a wait that never got an ad.
		Invoke("Fix", 4 * 60 + 10);
	}

	void Fix()
    {
		if (stateNow == State.playerWaitAds)
        {
			Say(GetDialog("mrf-noads"));
			stateNow = State.finishJob;
		}
	}

	public void GoAway()
	{
		// Declining costs 5 affection, floored at 0, and resets the ad count; the bye state makes
		// the writer hide the character.
		mrfLike = Mathf.Clamp(mrfLike -= 5, 0, 20);
		likeAds = 0;
        ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
		ES3.Save("mrfLike", mrfLike, setting);
		ES3.Save("likeAds", likeAds, setting);

		Say(GetDialog("mrf-bye"));
		stateNow = State.bye;
	}

	bool GiveVideo() 
	{
        // The video line is said only once ever, tracked by the saved flag, but every call with 8
        // or more ads adds a Video object.
        if (likeAds < 8)
        {
			return false;
        }
        else
        {
			if (!firstVideo)
			{
				firstVideo = true;
				ES3Settings setting = new ES3Settings(ES3.EncryptionType.AES, "SAVE_PASSWORD_PLACEHOLDER");
				ES3.Save("firstViedo", firstVideo, setting);
				Say(GetDialog("mrf-video"));
			}

			ObjectsMaster.instance.AddObject(Objects.Video);
			return true;
		}
	}

    string GetDialog(string id)
    {
        string s = GetStringByIdAndName(id, "say");
        // An empty result falls back to the mrf-default line.
        if (s == "")
        {
			return GetStringByIdAndName("mrf-default", "say");
		}
        else
        {
			return s;
        }
    }
}
