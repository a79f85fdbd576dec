using UnityEngine;
using UnityEngine.UI;

public class ShowClock : MonoBehaviour
{
    public Text text;

    // Start is called before the first frame update
    void Start()
    {
        // The date is written once at start, in the device culture's short date format.
        text.text = System.DateTime.Now.ToShortDateString();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
