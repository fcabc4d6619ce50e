/// <summary>
/// Holds a character's name and image name, both set by the constructor.
/// </summary>
public class Character
{
    public string name;
    public string imgName;

    public Character(string name, string imgName)
    {
        this.name = name;
        this.imgName = imgName;
    }
}
