/*
 * Each click opens page number page of the plant book through PlantBookPageControl.ToPage.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlantBookButton : MonoBehaviour
{
    public int page;
    private Button button;
    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(JumpTo);
    }

    private void JumpTo()
    {
        PlantBookPageControl.instance.ToPage(page);
    }
}
