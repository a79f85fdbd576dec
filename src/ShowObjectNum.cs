/*
 * Shows one item's count from ObjectsMaster in a child Text and hides the object when the count is
 * below 1. The count is refreshed at Start and on every ObjectsChange. With onlyShowDifference the
 * object is switched on only when the count differs from the previous check; an unchanged count
 * never switches it off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowObjectNum : MonoBehaviour
{

    Text text;
    public Objects myName;

    private int num;

    /// <summary>
    /// Starts at 0, so the first Check with any positive count counts as a change and shows the
    /// object.
    /// </summary>
    private int lastNum;

    [Tooltip("仅在数量变化时打开")]
    public bool onlyShowDifference;

    // Start is called before the first frame update
    void Start()
    {
        if (GetComponentInChildren<Text>() != null)
        {
            text = GetComponentInChildren<Text>();
        }
        Check();

        ObjectsMaster.ObjectsChange += Check;
    }

    private void OnDestroy()
    {
        ObjectsMaster.ObjectsChange -= Check;
    }

    void Check()
    {
        int count;

        if (ObjectsMaster.all_my_objects.TryGetValue(myName, out count))
        {
            num = count;
        }
        else
        {
            num = 0;
        }

        if (text != null)
        {
            text.text = num.ToString();
        }

        if (num < 1)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            if (onlyShowDifference)
            {
                if (lastNum != num)
                {
                    this.gameObject.SetActive(true);
                }
            }
            else
            {
                this.gameObject.SetActive(true);
            }
        }

        lastNum = num;

    }


}
