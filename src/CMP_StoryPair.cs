/// <summary>
/// Pairs a Character with a line of dialogue; NewDefaultStory returns a new instance with no
/// character and empty dialogue.
/// </summary>
public class CMP_StoryPair
{
    public Character character;
    public string dialogue = string.Empty;

    public CMP_StoryPair()
    {
    }

    public static CMP_StoryPair NewDefaultStory
    {
        get
        {
            CMP_StoryPair startStory = new CMP_StoryPair();
            return startStory;
        }
    }
}
