/*
 * Drives the editor end to end. Each test writes a game XML to its own temporary file and opens it
 * in a Scene, then runs text commands and compares the drawn rows with expected lines. After Quit
 * makes Main save, it reads attributes back with XPath. Dispose deletes the file after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;

// Each test opens a game file of its own through the start's scene, types the start's commands
// and reads the rows drawn and the file saved.
public class EditorTests : IDisposable
{
    /// <summary>
    /// A quiz with two questions; Q1 has two answers, and only the first is marked correct.
    /// </summary>
    private const string Game = "<game type=\"quiz\"><question title=\"Q1\"><answer title=\"A1\" correct=\"True\" /><answer title=\"A2\" /></question><question title=\"Q2\" /></game>";
    /// <summary>
    /// How Game draws on opening: both questions collapsed, with the add-question row third.
    /// </summary>
    private static readonly string Opened = Rows("1  + Q1", "2  + Q2", "3  +");
    private readonly string path = Path.GetTempFileName();
    private Scene scene;

    private Scene Open(string game = Game)
    {
        File.WriteAllText(path, game);
        scene = new Scene(path);
        // Draw fills the scene's row list, which the later Run commands index into.
        scene.Draw();
        return scene;
    }

    private XmlElement Saved()
    {
        // The file is read only after Quit has made Main save it.
        scene.Quit();
        XmlDocument game = new XmlDocument();
        game.Load(path);
        return game.DocumentElement;
    }

    private string SavedValue(string xpath)
    {
        return Saved().SelectSingleNode(xpath)?.Value;
    }

    private static string Rows(params string[] lines)
    {
        return string.Join("\n", lines) + "\n";
    }

    public void Dispose()
    {
        File.Delete(path);
    }

    [Fact]
    public void OpenShowsQuestionsCollapsedAndCorrectAnswersTicked()
    {
        Assert.Equal(Opened, Open().Draw());
        Assert.Equal(Rows("1  - Q1", "2    A1 [x] Teisingas atsakymas", "3    A2 [ ] Teisingas atsakymas", "4    [+]", "5  + Q2", "6  +"), scene.Run("expand 1"));
        // With the type attribute removed, the first config is used and the rows are the same.
        Assert.Equal(Opened, Open(Game.Replace(" type=\"quiz\"", "")).Draw());
    }

    [Fact]
    public void ExpandedQuestionCollapses()
    {
        Open().Run("expand 1");
        Assert.Equal(Opened, scene.Run("expand 1"));
    }

    [Fact]
    public void OneRowSelectedAtATime()
    {
        Assert.StartsWith("1* + Q1", Open().Run("click 1"));
        Assert.Equal(Rows("1  + Q1", "2* + Q2", "3  +"), scene.Run("click 2"));
    }

    [Fact]
    public void GroupButtonAddsQuestion()
    {
        Assert.Equal(Rows("1  + Q1", "2  + Q2", "3  - Naujas klausimas", "4    [+]", "5  +"), Open().Run("click 3"));
        Assert.Equal("Naujas klausimas", SavedValue("question[3]/@title"));
    }

    [Fact]
    public void ListButtonAddsAnswer()
    {
        Open().Run("expand 1");
        // Row 4 was Q1's list-button row; the new answer takes its place and the button row moves
        // down to 5.
        Assert.Contains("4    Naujas atsakymas [ ] Teisingas atsakymas\n5    [+]\n", scene.Run("click 4"));
        Assert.Equal("Naujas atsakymas", SavedValue("question[1]/answer[3]/@title"));
    }

    [Fact]
    public void DeleteKeyRemovesSelectedRowAndElement()
    {
        Open().Run("click 1");
        // Q1 is clicked first, so it is the selected row when the delete frame runs.
        Assert.Equal(Rows("1  + Q2", "2  +"), scene.Run("delete"));
        Assert.Equal("<question title=\"Q2\" />", Saved().InnerXml);
    }

    [Fact]
    public void DragMovesRowAndElementAndStopsBeforeAddRow()
    {
        Assert.Equal(Rows("1  + Q2", "2  + Q1", "3  +"), Open().Run("drag 2 0"));
        // After the first drag, row 2 is Q1. A drop at 9 is clamped to index 1, where Q1 already
        // is, so nothing changes.
        Assert.Equal(scene.Draw(), scene.Run("drag 2 9"));
        Assert.Equal("Q2", SavedValue("question[1]/@title"));
    }

    [Fact]
    public void TitleEditRenamesRowAndElement()
    {
        Assert.StartsWith("1  + Quiz\n", Open().Run("title 1 Quiz"));
        Assert.Equal("Quiz", SavedValue("question[1]/@title"));
    }

    [Fact]
    public void ToggleSetsCorrect()
    {
        Open().Run("expand 1");
        Assert.Contains("3    A2 [x]", scene.Run("toggle 3"));
        Assert.Equal("True", SavedValue("question/answer[2]/@correct"));
        scene.Run("toggle 3");
        Assert.Equal("False", SavedValue("question/answer[2]/@correct"));
    }

    [Fact]
    public void QuitSavesEdits()
    {
        File.WriteAllText(path, Game);
        // The line after quit never runs, so Q2 keeps its title.
        Scene.Play(path, new StringReader("title 1 Quiz\nquit\ntitle 2 Late\n"), new StringWriter());
        XmlDocument game = new XmlDocument();
        game.Load(path);
        Assert.Equal("Quiz", game.SelectSingleNode("game/question[1]/@title").Value);
        Assert.Equal("Q2", game.SelectSingleNode("game/question[2]/@title").Value);
    }

    [Fact]
    public void FullQuestionTakesNoFifthAnswer()
    {
        Open("<game type=\"quiz\"><question><answer /><answer /><answer /><answer /></question></game>").Run("expand 1");
        // Row 6 is the add row below four answers; the click is expected to leave four.
        scene.Run("click 6");
        Assert.Equal(4, Saved().SelectNodes("question/answer").Count);
    }

    [Fact]
    public void DeleteWithoutSelectionOrFocusRemovesNothing()
    {
        // First nothing is selected. Then row 1 is clicked, but expand 2 clears the selection, so
        // both deletes leave the two questions.
        Open().Run("delete");
        scene.Run("click 1");
        scene.Run("expand 2");
        scene.Run("delete");
        Assert.Equal(2, Saved().ChildNodes.Count);
    }

    [Fact]
    public void TitleCutToLimitAndKeptWhereNotEditable()
    {
        Open().Run("title 1 " + new string('x', 101));
        // Row 3 is the add row, and a title edit leaves its drawn text unchanged.
        Assert.EndsWith("\n3  +\n", scene.Run("title 3 Quiz"));
        Assert.Equal(100, SavedValue("question[1]/@title").Length);
    }

    [Fact]
    public void NoGroupDeletionGivesNoAddRowAndKeepsQuestions()
    {
        XmlDocument game = new XmlDocument();
        game.LoadXml(Game);
        // A config with every flag left false: the rebuilt tree is expected to show no add row,
        // and delete is expected to leave Q1 in place and selected.
        Open().tree.BuildTree(game.DocumentElement, new List<GameItemConfig> { new GameItemConfig { name = "quiz" } }, 0);
        Assert.Equal(Rows("1  + Q1", "2  + Q2"), scene.Draw());
        scene.Run("click 1");
        Assert.Equal(Rows("1* + Q1", "2  + Q2"), scene.Run("delete"));
    }
}
