/*
 * Shows how many of one item the player holds and hides itself when the count is below minAmount.
 * A click asks SeedPanel to extend by longerDays and records the item in
 * ObjectsMaster.beUsedObject. The count refreshes on enable and on every ObjectsChange event,
 * subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongerDayButton : MonoBehaviour
{

    /// <summary>
    /// Cached by Amount and read by Longer and by subclasses, so it is only as current as the last
    /// refresh.
    /// </summary>
    protected int num;
    public Objects myObject;

    public int longerDays = 1;
    [Tooltip("小于该值不显示")]
    public int minAmount = 1;

    Button button;
    Text amount;

    protected virtual void Awake()
    {
        if (GetComponentInChildren<Text>() != null)
        {
            amount = GetComponentInChildren<Text>();
        }
        button = GetComponent<Button>();
        button.onClick.AddListener(Longer);
        ObjectsMaster.ObjectsChange += Amount;
    }

    protected virtual void OnDestroy()
    {
        ObjectsMaster.ObjectsChange -= Amount;
    }

    private void OnEnable()
    {
        Amount();
    }

    protected virtual void Amount()
    {
        num = 0;
        // TryGetValue sets num to 0 on a miss, so an absent item counts as zero.
        if (ObjectsMaster.all_my_objects.TryGetValue(myObject, out num))
        {
            if (amount != null)
            {
                amount.text = num.ToString();
            }
        }
        else
        {
            if (amount != null)
            {
                amount.text = "0";
            }
        }

        // After the object deactivates itself, OnEnable cannot run again from here, but the
        // ObjectsChange subscription made in Awake still calls Amount and can switch the object
        // back on.
        if (num < minAmount)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    protected virtual void Longer()
    {
        if (num < minAmount)
        {
            return;
        }
        SeedPanel.instance.CacheSeedPanel();
        SeedPanel.instance.LongerHowManyDays(longerDays);
        // Records which item is being used; the count itself is not changed here.
        ObjectsMaster.beUsedObject = myObject;
    }

}
