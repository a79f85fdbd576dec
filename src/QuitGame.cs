/*
 * Shows quitPanel when Escape, which Unity also reports for the Android back key, is pressed; the
 * public Quit ends the application.
 */
using UnityEngine;

public class QuitGame : MonoBehaviour
{
    public GameObject quitPanel;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Panel();
        }
    }

    void Panel()
    {
        quitPanel.SetActive(true);
    }

    public void Quit()
    {
        Application.Quit();
    }

}
