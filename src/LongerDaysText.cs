/*
 * Keeps a Text label showing the extra days held in SeedPanel.prolongDays, refreshing on enable
 * and whenever SeedPanel raises ChangeLifeDays.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongerDaysText : MonoBehaviour
{
    private Text text;

    private void Awake()
    {
        text = GetComponent<Text>();
        SeedPanel.ChangeLifeDays += Show;
    }

    private void OnDestroy()
    {
        // Unsubscribing here stops the static event from calling Show on a destroyed object.
        SeedPanel.ChangeLifeDays -= Show;
    }

    private void OnEnable()
    {
        Show();
    }

    void Show()
    {
        text.text = "选择树木续缘" + SeedPanel.prolongDays + "天";
    }
}
