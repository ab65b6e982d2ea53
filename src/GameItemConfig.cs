// One kind of game: its element names, default titles, limits and flags.
[System.Serializable]
public class GameItemConfig
{
    public string name;
    public string xmlElementGroupName;
    public string xmlElementItemName;
    public string defaultGroupName;
    public string defaultItemName;
    public int maxItemsInGroup;
    public int maxQuestionChars;
    public int maxAnswerChars;
    public bool canEditGroups;
    public bool canDeleteGroups;
    public bool toggleCorrectAnswer;
}
