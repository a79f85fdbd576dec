/// <summary>
/// 卡片季节
/// </summary>
public enum Season
{
    spring,
    summer,
    autume,
    winter
}
