using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

// Opens the game description at gamePath in the child tree and saves it back on quit.
public class Main : MonoBehaviour
{
    public ChildTree childTree;
    public string gamePath;

    private List<GameItemConfig> gameItemsConfig;
    private XmlDocument game;

    void Start()
    {
        using (FileStream stream = File.OpenRead(Path.Combine(Application.streamingAssetsPath, "GameItemsConfig.xml")))
        {
            gameItemsConfig = (List<GameItemConfig>)new XmlSerializer(typeof(List<GameItemConfig>)).Deserialize(stream);
        }
        game = new XmlDocument();
        game.Load(gamePath);
        EditGame();
    }

    public void EditGame()
    {
        string type = game.DocumentElement.GetAttribute("type");
        // The first config serves a game whose type names none.
        childTree.BuildTree(game.DocumentElement, gameItemsConfig, System.Math.Max(0, gameItemsConfig.FindIndex(config => config.name == type)));
    }

    void OnApplicationQuit()
    {
        game.Save(gamePath);
    }
}
