/// <summary>
/// 道具种类
/// </summary>
public enum Objects
{
    none,
    StarLight,
    SunLight,
    Video,
    BirdSongs
}
