// The start: plays the engine's part. Usage: dotnet run --project start -- GAME.xml
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SuperTreeView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The first argument is the game file path. Commands come from standard input, and the rows drawn
// go to standard output.
Scene.Play(args[0], Console.In, Console.Out);

// The scene as Unity would load it, run a frame at a time, with the user's actions as commands.
public class Scene
{
    public readonly ChildTree tree;
    private readonly GameObject[] objects;
    private readonly List<TreeViewItem> rows = new List<TreeViewItem>();

    /// <summary>
    /// All three prefab names map to the same row factory, and ChildTree and Main are given
    /// references to each other. Start goes out only after every field is set, since Main.Start
    /// loads the game and calls BuildTree.
    /// </summary>
    public Scene(string gamePath)
    {
        GameObject eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        GameObject treeObject = new GameObject("Tree");
        TreeView view = treeObject.AddComponent<TreeView>();
        foreach (string prefab in new[] { "ItemPrefab1", "ItemPrefabAddList", "ItemPrefabAddOne" })
        {
            view.Prefabs[prefab] = NewRow;
        }
        tree = treeObject.AddComponent<ChildTree>();
        tree.mTreeView = view;
        GameObject mainObject = new GameObject("Main");
        tree.main = mainObject.AddComponent<Main>();
        tree.main.childTree = tree;
        tree.main.gamePath = gamePath;
        objects = new[] { eventSystem, treeObject, mainObject };
        Send("Start");
    }

    public static void Play(string gamePath, TextReader input, TextWriter output)
    {
        Scene scene = new Scene(gamePath);
        output.Write(scene.Draw());
        string command;
        // The loop stops at the end of input or at a quit line, and Quit runs in both cases so
        // Main saves. Lines after quit are never read.
        while ((command = input.ReadLine()) != null && command != "quit")
        {
            output.Write(scene.Run(command));
        }
        scene.Quit();
    }

    // One user action, then one frame; returns the rows drawn after it.
    public string Run(string command)
    {
        // The command is split into at most three words, so "title 1 My quiz" keeps "My quiz"
        // whole as the new title.
        string[] words = command.Split(' ', 3);
        try
        {
            // Row numbers are 1-based positions in the rows of the last Draw. A bad or missing
            // number or argument throws; the catch logs it and the frame still runs.
            TreeItem item = words.Length > 1 ? rows[int.Parse(words[1]) - 1].GetComponent<TreeItem>() : null;
            // Click selects the row's object and the other commands clear the selection. Delete
            // leaves the selection as it is for the Update that follows.
            if (words[0] != "delete")
            {
                EventSystem.current.SetSelectedGameObject(words[0] == "click" ? item.gameObject : null);
            }
            switch (words[0])
            {
                case "click":
                    // A row with list buttons is clicked on its first button, index 0, rather than
                    // on the row itself.
                    if (item.listButtons.Count > 0)
                    {
                        item.OnListButtonClicked(0);
                    }
                    else
                    {
                        item.OnItemClicked();
                    }
                    break;
                case "expand":
                    // Expand and toggle do nothing on a row whose widget is hidden.
                    if (item.expandText.gameObject.activeSelf)
                    {
                        item.OnExpandClicked();
                    }
                    break;
                case "title":
                    item.titleField.text = words[2];
                    item.OnTitleEndEdit();
                    break;
                case "toggle":
                    if (item.toggle.gameObject.activeSelf)
                    {
                        item.toggle.isOn = !item.toggle.isOn;
                        item.OnToggleChanged();
                    }
                    break;
                case "drag":
                    item.OnBeginDrag();
                    item.OnEndDrag(int.Parse(words[2]));
                    break;
                case "delete":
                    // The key is down only for the Update below and is reset right after it.
                    Input.keyDown = KeyCode.Delete;
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        Send("Update");
        Input.keyDown = KeyCode.None;
        return Draw();
    }

    public void Quit() => Send("OnApplicationQuit");

    // One line a visible row, numbered from 1: "*" marks the selected row.
    public string Draw()
    {
        rows.Clear();
        StringBuilder text = new StringBuilder();
        Draw(tree.mTreeView, "", text);
        return text.ToString();
    }

    private void Draw(TreeList list, string indent, StringBuilder text)
    {
        foreach (TreeViewItem row in list.Items)
        {
            TreeItem item = row.GetComponent<TreeItem>();
            rows.Add(row);
            // Each line holds the number, then "* " or two spaces, then two spaces of indent per
            // level. Next come the expand sign and a space if shown, the title, and each trimmed
            // list label in brackets. If the toggle is shown, " [x] " or " [ ] " and the type text
            // are added.
            text.Append(rows.Count + (item.IsSelected ? "* " : "  ") + indent);
            if (item.expandText.gameObject.activeSelf)
            {
                text.Append(item.expandText.text + " ");
            }
            text.Append(item.titleField.text);
            foreach (string label in item.listButtons)
            {
                text.Append("[" + label.Trim() + "]");
            }
            if (item.toggle.gameObject.activeSelf)
            {
                text.Append((item.toggle.isOn ? " [x] " : " [ ] ") + item.typeText.text);
            }
            text.AppendLine();
            // Children of a collapsed row are not drawn and get no number.
            if (row.IsExpand)
            {
                Draw(row.ChildTree, indent + "  ", text);
            }
        }
    }

    private void Send(string message)
    {
        foreach (GameObject gameObject in objects)
        {
            gameObject.SendMessage(message);
        }
    }

    // The three prefabs share one form: a row with a TreeItem, its widgets and a TreeViewItem.
    private static TreeViewItem NewRow()
    {
        GameObject row = new GameObject();
        TreeItem item = row.AddComponent<TreeItem>();
        // Each widget is a bare object of its own and is active by default, until SetItemInfo
        // hides the optional ones.
        item.titleField = new GameObject().AddComponent<InputField>();
        item.typeText = new GameObject().AddComponent<Text>();
        item.expandText = new GameObject().AddComponent<Text>();
        item.toggle = new GameObject().AddComponent<Toggle>();
        item.editButton = new GameObject();
        item.selectedImage = new GameObject();
        return row.AddComponent<TreeViewItem>();
    }
}
