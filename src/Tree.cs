/// <summary>
/// 树种：名字即"treename"、"cardsqa"表的id和卡面图片名
/// </summary>
public enum Tree
{
    /// <summary>
    /// Enum.GetValues gives these in this order, which sets the order of the seed buttons.
    /// </summary>
    Ginkgo,
    Pine,
    Willow,
    Maple,
    Peach,
    Cherry,
    Bamboo,
    Plum,
    Osmanthus,
    Banyan,
    Fir
}
