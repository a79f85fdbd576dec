/*
 * On each enable, spawns one tree from the prefab with a TreeInfo whose birthday is shifted by the
 * given hours, so negative hours give an older tree at the chosen species and position.
 */
using UnityEngine;

public class TestTree : MonoBehaviour
{
    public Tree t;
    public Vector3 position;
    public double hours;
    public GameObject tree;

    private TreeInfo info;

    private void OnEnable()
    {
        info = new TreeInfo(t, System.DateTime.Now.AddHours(hours),position,1);
        GameObject go = Instantiate(tree);
        go.GetComponent<TreeSelf>().BeTree(info);
    }
}
