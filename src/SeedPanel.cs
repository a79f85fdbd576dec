/*
 * Acts as the singleton controller for the seed UI. It keeps static flags for the active mode
 * (choosing seeds, sowing, or extending a tree's life) and the number of extra days chosen. The
 * seed panel is hidden by sliding it 600 units down and shown by sliding it back, judged against
 * the position recorded in Awake. Sowing passes from a Seed button to ShowSowPanel, the PlantTree
 * marker, the sow button and StartPlantTree. Extending life passes from LongerHowManyDays to
 * LongerLifeByDays, either at once or after a video ad through VideoLongerLife.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeedPanel : ReadCsv
{
    public delegate void Dele();

    public static event Dele SeedPanelOn;
    public static event Dele SeedPanelOff;

    public static bool seedTime;
    public static bool plantTime;
    public static bool longerLifeTime;
    public static event Dele ChangeLifeDays;

    public static SeedPanel instance;

    public GameObject plantTree;
    public GameObject sowPanel;
    public GameObject longerPanel;
    public GameObject seedPanel;
    [Tooltip("成功续缘提示窗")]
    public GameObject SuccessLongerTipPanel;
    public GameObject treeInfos;

    Text treeInfoText;
    public Button sow;
    public Button longerTreeLife;

    RectTransform seedPanelRecttrans;
    Vector2 seedPanel_originPos;
    public static int prolongDays;

    protected override void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Debug.Log("SeedPanel多余！！");

        fileName = "treename";

        base.Awake();
        treeInfoText = treeInfos.GetComponentInChildren<Text>();
        seedPanelRecttrans = seedPanel.GetComponent<RectTransform>();
        // Recorded once so CacheSeedPanel and ShowSeedPanel can tell whether the panel is at rest.
        seedPanel_originPos = seedPanelRecttrans.anchoredPosition;
    }

    private void Start()
    {
        sow.onClick.AddListener(StartPlantTree);
    }

    private void OnEnable()
    {
        // Enabling turns on seed mode and notifies SeedPanelOn listeners; disabling clears all
        // three mode flags.
        seedTime = true;
        if (SeedPanelOn != null)
            SeedPanelOn.Invoke();
        ShowSeedPanel();
    }

    private void OnDisable()
    {
        seedTime = false;
        longerLifeTime = false;
        plantTime = false;
        if (SeedPanelOff != null)
            SeedPanelOff.Invoke();
    }

    /// <summary>
    /// 树名字
    /// </summary>
    /// <param name="tree">树的在表格中的ID</param>
    /// <returns></returns>
    public string TreeName(string tree)
    {
        return GetStringByIdAndName(tree, "name");
    }

    public void StartPlantTree()
    {
        PlantTree.instance.PlantATree();
        CacheSowPanel();
    }

    public void ShowSowPanel()
    {
        plantTime = true;
        // Each sow session resets the extra days to 7, and the sow button stays hidden until
        // PlantTree's Check finds an allowed spot.
        prolongDays = 7;
        sowPanel.SetActive(true);
        sow.gameObject.SetActive(false);
    }

    public void CacheSowPanel()
    {
        plantTime = false;
        sowPanel.SetActive(false);
        plantTree.SetActive(false);
        sow.gameObject.SetActive(false);
        ShowSeedPanel();
    }

    public void AllowSow()
    {
        sow.gameObject.SetActive(true);
    }

    public void DontAllowSow()
    {
        sow.gameObject.SetActive(false);
    }

    public void TreeInfoText(string text)
    {
        treeInfos.SetActive(true);
        treeInfoText.text = text;
    }

    public void ClearTreeInfo()
    {
        treeInfos.SetActive(false);
        treeInfoText.text = "";
    }

    public void AllowLongerLife()
    {
        longerPanel.SetActive(true);
    }

    public void CloseLongerLife()
    {
        longerPanel.SetActive(false);
    }

    /// <summary>
    /// Listeners are raised after prolongDays changes, so LongerDaysText shows the new value.
    /// </summary>
    public void LongerHowManyDays(int days)
    {
        longerLifeTime = true;
        prolongDays = days;
        if (ChangeLifeDays != null)
            ChangeLifeDays.Invoke();
    }

    public void LongerLifeByDays()
    {
        // Zero means no day count was chosen or Cancel ran, so nothing is applied and the panels
        // stay as they are.
        if (prolongDays == 0)
            return;

        if (ObjectsMaster.beUsedObject == Objects.Video)
        {
            VideoAds.instance.UserChoseToWatchAd();
            // The clicked tree is stored now so VideoLongerLife can restore it into
            // currentClickTree before applying the days.
            videoChooseTree = TreeSelf.currentClickTree;
        }
        else
        {
            Longerlife(prolongDays);
            // Without the video item, the days apply at once and the item in use is removed from
            // ObjectsMaster.
            ObjectsMaster.instance.RemoveObject(ObjectsMaster.beUsedObject);
        }

        CacheSowPanel();
    }

    private void Longerlife(int days)
    {
        // Without a clicked tree, no days are added, no tip is shown and no seed is spent.
        if (TreeSelf.currentClickTree == null)
            return;
        Debug.Log("续缘天数：" + days);
        longerLifeTime = false;
        TreeSelf.currentClickTree.LongerMyLife(days);//修改树的生命数据
        SuccessLongerTipPanel.SetActive(true);
        ShowSeedPanel();
        DontAllowSow();
        CloseLongerLife();
        PlantTree.instance.UseSeed();
    }

    private TreeSelf videoChooseTree;

    public void VideoLongerLife(int days)
    {
        TreeSelf.currentClickTree = videoChooseTree;
        Longerlife(days);
        videoChooseTree = null;
    }

    public void Cancel()
    {
        ObjectsMaster.beUsedObject = Objects.none;
        // Clearing prolongDays makes a later LongerLifeByDays return early.
        prolongDays = 0;
        longerLifeTime = false;
    }

    public void CacheSeedPanel()
    {
        // The shift applies only from the resting position, so repeated calls never push the panel
        // lower; from an origin y of 0 it moves once to -600.
        if (seedPanelRecttrans.anchoredPosition == seedPanel_originPos)
            seedPanelRecttrans.anchoredPosition += Vector2.down * 600;
    }

    public void ShowSeedPanel()
    {
        plantTree.SetActive(false);
        // The panel moves up only when it is away from rest, so a second call does not lift it
        // above its origin, but plantTree is hidden either way.
        if (seedPanelRecttrans.anchoredPosition == seedPanel_originPos)
            return;
        seedPanelRecttrans.anchoredPosition += Vector2.up * 600;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
