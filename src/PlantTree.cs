/*
 * Drives the marker used to sow a seed. The singleton starts hidden, is shown by Appear, and moves
 * to the world point of each mouse or tap release. Trigger contacts with objects tagged Earth or
 * Root set allowPlant, and a short delayed Check tells SeedPanel whether to show the sow button.
 * PlantATree turns an allowed spot into a new TreeInfo and tree object, saves all trees with ES3,
 * spends a seed through UseSeed and hides the marker.
 */
using UnityEngine;

public class PlantTree : MonoBehaviour
{
    public delegate void Dele();

    public static PlantTree instance;
    public static event Dele PlantASeed;

    public GameObject sampleTree;
    public GameObject seedLight;
    public Tree species;

    private TreeInfo me;
    private int layer;
    public bool allowPlant;
    bool plant;
    private SpriteRenderer sprite;

    // Start is called before the first frame update
    void Awake()
    {
        if (instance == null)
            instance = this;
        else if (instance != this)
            Debug.Log("PlantTree多余！");

        sprite = GetComponent<SpriteRenderer>();
        // The marker stays hidden until a Seed button calls Appear.
        gameObject.SetActive(false);
    }

    public void Appear()
    {
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (!plant && Input.GetMouseButtonUp(0))
        {
            // Adding ten forward sets the depth from the camera for the conversion; the marker is
            // then lifted 0.75 units, which PlantATree subtracts again when placing the light
            // effect.
            transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition + Vector3.forward * 10);
            transform.position += Vector3.up * 0.75f;
            // The 0.1 second delay lets the physics triggers update allowPlant at the new position
            // before Check reads it.
            Invoke(nameof(Check), 0.1f);
        }
    }

    private void Check()
    {
        if (allowPlant)
        {
            SeedPanel.instance.AllowSow();
            sprite.enabled = true;
        }
        else
        {
            SeedPanel.instance.DontAllowSow();
            sprite.enabled = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Earth"))
        {
            //get sorting layer
            layer = SortingLayer.GetLayerValueFromID(collision.GetComponent<SpriteRenderer>().sortingLayerID);
            sprite.sortingLayerID = collision.GetComponent<SpriteRenderer>().sortingLayerID;

            allowPlant = true;
        }
        else if(collision.CompareTag("Root"))
        {
            allowPlant = false;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.CompareTag("Earth"))
            allowPlant = false;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // This runs every physics step for each contact, so whichever Earth or Root contact is
        // reported last sets the flag.
        if (collision.CompareTag("Earth"))
            allowPlant = true;
        if (collision.CompareTag("Root"))
            allowPlant = false;
    }

    //播种
    public void PlantATree()
    {
        if (!allowPlant)
            return;
        plant = true;
        // The birthday is the current local time; TreeInfo adds a random scale and ten days of
        // life.
        me = new TreeInfo(species, System.DateTime.Now, transform.position,layer);
        GameObject newTree = Instantiate(sampleTree, transform.position,Quaternion.identity);
        TreeSelf childTree = newTree.GetComponent<TreeSelf>();
        childTree.BeTree(me);
        Debug.Log("种下一棵树" + species);

        //save this tree
        TreeMaster.all_my_trees.Add(me);
        // The whole list is written under the key all_my_trees, which TreeMaster loads at startup.
        ES3Settings E3s = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        ES3.Save("all_my_trees", TreeMaster.all_my_trees, E3s);

        plant = false;
        UseSeed();

        //光效果
        GameObject light = Instantiate(seedLight, transform.position - Vector3.up * 0.75f, Quaternion.identity);
        Destroy(light, 10f);

        gameObject.SetActive(false);
    }

    public void UseSeed()
    {
        ES3Settings E3s = new ES3Settings(ES3.EncryptionType.AES, "ES3_PASSWORD_PLACEHOLDER");
        // A species with no entry is left unchanged; otherwise its count drops by one, is clamped
        // to the range 0 to 999, and the dictionary is saved.
        if(SeedMaster.all_my_seeds.TryGetValue(species,out int num))
        {
            SeedMaster.all_my_seeds[species]--;
            SeedMaster.all_my_seeds[species] = Mathf.Clamp(SeedMaster.all_my_seeds[species], 0, 999);
            ES3.Save("all_my_seeds", SeedMaster.all_my_seeds, E3s);
        }

        // Restores the seed panel and raises PlantASeed so Seed buttons recount;
        // SeedPanel.Longerlife also calls this, so extending a tree's life spends a seed of the
        // current species too.
        SeedPanel.instance.ShowSeedPanel();

        if (PlantASeed != null)
            PlantASeed.Invoke();
    }
}
