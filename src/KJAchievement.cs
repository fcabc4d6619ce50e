/// <summary>
/// Holds an achievement's id, name and cap count, which defaults to one.
/// </summary>
public class KJAchievement
{
    public int id;

    public string name = string.Empty;

    public float capCount = 1;
}
