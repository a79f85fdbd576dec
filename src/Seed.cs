/*
 * Acts as the button for one seed species. It shows how many seeds of that species are held, hides
 * itself when none remain, and recounts whenever a seed is planted or added. Clicking it, when
 * allowed, activates the PlantTree marker for this species and swaps the seed panel for the sow
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class Seed : MonoBehaviour
{
    public Tree mySpecies;

    Button button;
    Text amount;

    int myNum;

    // Start is called before the first frame update
    void Awake()
    {
        button = GetComponent<Button>();
        amount = GetComponentInChildren<Text>();
        button.onClick.AddListener(PlantOneTree);
        PlantTree.PlantASeed += Check;
        SeedMaster.AddSeed += Check;

        // WrongTime disables the button here, and PlantOneTree checks it again at click time.
        if (EntreScene.WrongTime())
            button.interactable = false;
    }

    private void OnDestroy()
    {
        PlantTree.PlantASeed -= Check;
        SeedMaster.AddSeed -= Check;
    }

    private void OnEnable()
    {
        Check();
    }

    private void Check()
    {
        myNum = SeedMaster.instance.HowManySeed(mySpecies);
        amount.text = myNum.ToString();
        // The subscriptions are made in Awake, not OnEnable, so a hidden button still receives
        // AddSeed and can reactivate itself when a seed arrives.
        if (myNum < 1)
            gameObject.SetActive(false);
        else
            gameObject.SetActive(true);
    }

    private void PlantOneTree()
    {
        if (myNum < 1)
            return;

        if (EntreScene.WrongTime())
            return;

        PlantTree.instance.Appear();
        PlantTree.instance.species = mySpecies;
        SeedPanel.instance.CacheSeedPanel();
        SeedPanel.instance.ShowSowPanel();
    }
}
