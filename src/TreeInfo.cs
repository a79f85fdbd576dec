/*
 * Stores one planted tree as plain data outside MonoBehaviour, so lists of it can be saved and
 * loaded with ES3. The constructor fixes the species, birthday, position and layer value, draws a
 * random uniform scale, and starts the remaining life at ten days. After construction, AddLife is
 * the only member here that changes a value.
 */
using UnityEngine;

public class TreeInfo
{
    public Tree Species { get; private set; }
    public System.DateTime Birthday { get; private set; }
    public Vector3 Scale { get; private set; }
    public Vector3 Position { get; private set; }
    /// <summary>
    /// 覆盖配置相关id
    /// </summary>
    public int LayerValue { get; private set; }
    /// <summary>
    /// 剩余天数
    /// </summary>
    public double LeftDay { get; private set; }

    /*
     * TreeInfo需要序列化，故不能继承自Monobehaviou，继承Monobehaviou也无意义
     */

    /// <summary>
    /// 表示一棵源于TreeSelf的树
    /// </summary>
    /// <param name="tree">树</param>
    /// <param name="birth">生日</param>
    /// <param name="position">位置</param>
    /// <param name="value">SortingOrder</param>
    public TreeInfo(Tree tree, System.DateTime birth, Vector3 position, int value)
    {
        Species = tree;
        Birthday = birth;
        // x and y share one factor, so a draw of 1.1 gives the scale (1.1, 1.1, 1).
        float scale = UnityEngine.Random.Range(1f, 1.2f);
        Scale = new Vector3(scale, scale, 1f);
        Position = position;
        LayerValue = value;
        LeftDay = 10.0f;
    }

    public void AddLife(int days)
    {
        // Negative days reduce the remaining life, and nothing here keeps it above zero.
        LeftDay += days;
    }
}
