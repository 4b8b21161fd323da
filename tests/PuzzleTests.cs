/*
 * Tests of scene 0 that go through the player's own command path. Each test loads a fresh scene in
 * a throwaway data folder with Play.Scene. It then sends keys, clicks and typed values with
 * Play.Input, and checks components found in the scene or the text that Program.Screen prints.
 * Some tests reach into managers directly, adding blocked spaces or calling CreateGame, before
 * sending input. Screen lines have the form "name: value" followed by a newline, so expected text
 * that includes "\n" pins a whole value rather than a prefix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PuzzleTests
{
    [Fact]
    public void StartMakesTheDefaultGame()
    {
        Play.Scene(0);
        string screen = Program.Screen();
        Assert.Contains("currentPosnText: Current Posn: (1,1)\n", screen);
        Assert.Contains("endPosnText: End Posn: (5,5)\nendLabelText: End Label: 4\n", screen);
        Assert.Contains("sprite 4 on 5,5\n", screen);
        // The default 10 by 10 board has a border ring, so 11,11 is border colour and 12,12 does
        // not exist.
        Assert.Equal(Play.Find<BoardManager>().borderColor, Play.Tile(11, 11));
        Assert.Null(GameObject.Find("12,12"));
        // The die object stands at (x, 0.5, y) of its square, here (1,1).
        Assert.Equal(new Vector3(1, 0.5f, 1), Play.Find<CameraController>().dieObject.transform.position);
    }

    [Fact]
    public void KeysRollTheDieAndTheHudFollows()
    {
        Play.Scene(0);
        DieManager die = Play.Find<DieManager>();
        Play.Input("d");
        // After one roll east, the old top (1) faces east and 2 comes up; south keeps 3.
        Assert.Equal((new Vector2Int(2, 1), 2, 1, 3, "E"), (die.currentPosn, die.topLabel, die.eastLabel, die.southLabel, die.userGPS));
        Assert.Contains("currentPosnText: Current Posn: (2,1)\n", Program.Screen());
        Assert.Equal(2, (int)System.Math.Round(Play.Find<CameraController>().dieObject.transform.position.x));
        // Rolling back the way it came takes the last letter off userGPS, so w then s leaves "E".
        Play.Input("w", "s");
        Assert.Equal("E", die.userGPS);
        // Two rolls west return to (1,1), cancel the E and restore 1 on top.
        Play.Input("a", "a");
        Assert.Equal((new Vector2Int(1, 1), 1, ""), (die.currentPosn, die.topLabel, die.userGPS));
    }

    [Fact]
    public void RollingOntoABlockedSquareOrOntoTheEndWithAnotherLabelRollsBack()
    {
        Play.Scene(0);
        DieManager die = Play.Find<DieManager>();
        // Adding to the list after the scene has loaded is enough for the next roll to see the
        // block.
        Play.Find<BoardManager>().blockedSpaces.Add(new Vector2Int(2, 1));
        Play.Input("d");
        Assert.Equal((new Vector2Int(1, 1), ""), (die.currentPosn, die.userGPS));
        // The die object goes back to x 1 along with currentPosn.
        Assert.Equal(1, (int)System.Math.Round(Play.Find<CameraController>().dieObject.transform.position.x));
        // On this 3 by 3 game the roll north reaches the end (1,2) with a label other than 2, so
        // it rolls back and the game is not over.
        Play.Find<PuzzleManager>().CreateGame(3, 3, new Vector2Int(1, 1), new Vector2Int(1, 2), 2);
        Play.Input("w");
        Assert.Equal((new Vector2Int(1, 1), false), (die.currentPosn, Play.Find<PuzzleManager>().gameOver));
    }

    [Fact]
    public void ReachingTheEndWithItsLabelShowsTheEndScreenAfterASecond()
    {
        Play.Scene(0);
        // These keys roll N E E N N E N from (1,1) to (4,5), one roll short of the end (5,5).
        Play.Input("w", "d", "d", "w", "w", "d", "w");
        // Only two frames run after the last key: gameOver is already set but EndScreen is still
        // absent; RunUntilIdle then runs out the wait.
        Engine.Press(KeyCode.D);
        Engine.RunFrame();
        Engine.RunFrame();
        Assert.True(Play.Find<PuzzleManager>().gameOver);
        Assert.Null(GameObject.Find("EndScreen"));
        Engine.RunUntilIdle();
        Assert.Contains("solnText: NEENNENE\nrecText: NEENNENE\n", Program.Screen());

        // On a 1 by 2 board one roll east wins; the hand-made 56-letter route plus that E is too
        // long for solnText, while recText shows just E.
        Play.Find<PuzzleManager>().CreateGame(1, 2, new Vector2Int(1, 1), new Vector2Int(2, 1), 2);
        Play.Find<DieManager>().userGPS = string.Concat(Enumerable.Repeat("NE", 28));
        Play.Input("d");
        Assert.Contains("solnText: Your solution is too long to display. :(\nrecText: E\n", Program.Screen());
    }

    [Fact]
    public void AnimateGpsRollsTheRouteFromTheStartToAWinUnlessSpacesAreBlocked()
    {
        Play.Scene(0);
        DieManager die = Play.Find<DieManager>();
        // The replay starts from the start, not from (2,1) where d left the die, and userGPS ends
        // up holding only the replayed route.
        Play.Input("d", "click PuzzleManager.AnimateGPS");
        Assert.Equal((new Vector2Int(5, 5), 4, "NEENNENE", true), (die.currentPosn, die.topLabel, die.userGPS, Play.Find<PuzzleManager>().gameOver));
        Assert.Contains("solnText: NEENNENE\n", Program.Screen());

        Play.Find<PuzzleManager>().CreateGame(10, 10, new Vector2Int(1, 1), new Vector2Int(5, 5), 4);
        // (9,9) lies off the route NEENNENE, yet the block still stops the replay, so the die
        // stays at (2,1).
        Play.Find<BoardManager>().blockedSpaces.Add(new Vector2Int(9, 9));
        Play.Input("d", "click PuzzleManager.AnimateGPS");
        Assert.Equal(new Vector2Int(2, 1), die.currentPosn);

        Play.Find<BoardManager>().blockedSpaces.Clear();
        // Run without RunUntilIdle starts the replay without letting it finish, so the next click
        // comes while it plays.
        Assert.True(Program.Run("click PuzzleManager.AnimateGPS"));
        Play.Input("click PuzzleManager.AnimateGPS"); // refused while the first plays
        Assert.Equal((new Vector2Int(5, 5), "NEENNENE"), (die.currentPosn, die.userGPS));
    }

    [Fact]
    public void AnimateGpsFromSpotRollsOnFromWhereTheDieStands()
    {
        Play.Scene(0);
        // w and d leave the die on (2,2); the replay carries on from there to (5,5), and the two
        // moves already made stay at the front of userGPS.
        Play.Input("w", "d", "click PuzzleManager.AnimateGPSFromSpot");
        DieManager die = Play.Find<DieManager>();
        Assert.Equal((new Vector2Int(5, 5), 4, true), (die.currentPosn, die.topLabel, Play.Find<PuzzleManager>().gameOver));
        Assert.StartsWith("NE", die.userGPS);
    }

    [Fact]
    public void ColorPathColoursTheRouteToTheEndAndASecondClickRestoresIt()
    {
        Play.Scene(0);
        PuzzleManager puzzle = Play.Find<PuzzleManager>();
        BoardManager board = Play.Find<BoardManager>();
        (int, int)[] route = { (1, 1), (1, 2), (2, 2), (3, 2), (3, 3), (3, 4), (4, 4), (4, 5), (5, 5) };
        // The route covers nine squares, start and end included.
        Play.Input("click PuzzleManager.ColorPath");
        for (int x = 1; x <= 10; x++)
        {
            for (int y = 1; y <= 10; y++)
            {
                // Every square of the 10 by 10 board is checked, so squares off the route must not
                // have pathColor.
                Assert.Equal(route.Contains((x, y)), Play.Tile(x, y) == puzzle.pathColor);
            }
        }
        Play.Input("click PuzzleManager.ColorPath");
        // The second click restores the checkerboard: an even x + y is dark and an odd one light,
        // so (1,1) is dark and (1,2) light.
        Assert.All(route, s => Assert.Equal((s.Item1 + s.Item2) % 2 == 0 ? board.darkSpaces : board.lightSpaces, Play.Tile(s.Item1, s.Item2)));
    }

    [Fact]
    public void HTogglesUIAndHudButNotWhileSettingsAreOn()
    {
        Play.Scene(0);
        Play.Input("h");
        Assert.Null(GameObject.Find("UI"));
        // Hiding UI takes the HUD texts off the screen with it.
        Assert.DoesNotContain("currentPosnText", Program.Screen());
        Play.Input("h");
        Assert.NotNull(GameObject.Find("UI"));
        Assert.NotNull(GameObject.Find("HUD"));
        // With player settings on, h and d do nothing: the HUD stays and the die stays on (1,1).
        Play.Input("click PuzzleManager.UpdatePlayerSettings true", "h", "d");
        Assert.NotNull(GameObject.Find("HUD"));
        Assert.Equal(new Vector2Int(1, 1), Play.Find<DieManager>().currentPosn);
    }

    [Fact]
    public void CSwitchesCamerasAndIsRemembered()
    {
        Play.Scene(0);
        Play.Input("d");
        // The main camera's x follows the die's column: 2 after d here, 1 after the reload further
        // down.
        Assert.Contains("camera: Main Camera at (2, 5, -4), SolidColor (0, 0, 0)", Program.Screen());
        Play.Input("c");
        Assert.False(Play.Find<CameraController>().main.enabled);
        // x and z are the centre of the 10 by 10 board, (10 + 1) / 2 = 5.5.
        Assert.Contains("camera: Secondary Camera at (5.5, 11, 5.5)", Program.Screen());
        Play.Input("click SceneLoading.LoadScene 0");
        // The camera choice survives a reload of scene 0.
        Assert.Contains("camera: Secondary Camera", Program.Screen());
        Play.Input("c");
        Assert.Contains("camera: Main Camera at (1, 5, -4)", Program.Screen());
    }

    [Fact]
    public void SettingsMenuLoadsTheBlockedSpacesFileAndSavesItWhenHidden()
    {
        Play.Scene(0);
        string file = Path.Combine(Application.persistentDataPath, "blockedSpaces.txt");
        // The file is written before the menu opens, so the menu has it to read.
        File.WriteAllText(file, "(3,3)");
        Play.Input("click SettingsManager.ToggleSettingsMenu true");
        Assert.Contains("blockedSpacesText: (3,3)\n", Program.Screen());
        Assert.Null(GameObject.Find("HUD"));
        Play.Input("type blockedSpacesText (4,4)", "click SettingsManager.ToggleSettingsMenu false");
        // Hiding the menu writes the field's text back over the file, replacing (3,3).
        Assert.Equal("(4,4)", File.ReadAllText(file));
        Assert.Null(GameObject.Find("SettingsMenu"));
        Assert.NotNull(GameObject.Find("HUD"));
    }

    [Fact]
    public void UpdateUIShowsTheSlidersAndClampsTheFields()
    {
        Play.Scene(0);
        Play.Input("click SettingsManager.ToggleSettingsMenu true", "type rowsSlider 6", "type colsSlider 7", "type labelSlider 3",
            "type startXInput 9", "type startYInput 0", "type endYInput 5", "type blockedSpacesCount 5000", "click SettingsManager.UpdateUI");
        string screen = Program.Screen();
        // With 7 columns, start x 9 comes down to 7 and start y 0 goes up to 1; the empty end x
        // stays empty, end y 5 fits 6 rows, and a count of 5000 comes down to 1000.
        foreach (string line in new[] { "rowsText: 6", "colsText: 7", "labelText: 3", "startXInput: 7", "startYInput: 1", "endXInput: ", "endYInput: 5", "blockedSpacesCount: 1000" })
        {
            Assert.Contains(line + "\n", screen);
        }
        // Start x is set to 9 again so that a clamp can show after the lone minus sign.
        Play.Input("type blockedSpacesCount -", "type startXInput 9", "click SettingsManager.UpdateUI");
        Assert.Contains("startXInput: 7\n", Program.Screen()); // a lone minus sign, which the count keeps, stops no clamp
    }

    [Fact]
    public void OnSubmitButtonMakesACustomGame()
    {
        Play.Scene(0);
        Play.Input("click SettingsManager.ToggleSettingsMenu true", "type rowsSlider 5", "type colsSlider 6", "type labelSlider 2",
            "type startXInput 2", "type startYInput -", "type endXInput 5", "type endYInput 3", "click SettingsManager.OnSubmitButton");
        BoardManager board = Play.Find<BoardManager>();
        // The rows slider sets boardHeight and the columns slider sets boardWidth; start y "-"
        // comes out as 1.
        Assert.Equal((5, 6, new Vector2Int(2, 1), new Vector2Int(5, 3), 2), (board.boardHeight, board.boardWidth, board.startPosn, board.endPosn, board.endLabel));
        // x is (6 + 1) / 2 = 3.5 and z is (5 + 1) / 2 = 3.
        Assert.Equal(new Vector3(3.5f, 6, 3), Play.Find<CameraController>().secondary.transform.position); // over the board's centre
        Assert.Contains("currentPosnText: Current Posn: (2,1)\ncurrentGPSText: \nendPosnText: End Posn: (5,3)\nendLabelText: End Label: 2\n", Program.Screen());
        Assert.Null(GameObject.Find("SettingsMenu"));
        // The border ring adds one square on each side: with 6 columns and 5 rows, 7,5 is border
        // and 8,5 does not exist.
        Assert.Equal(board.borderColor, Play.Tile(7, 5));
        Assert.Null(GameObject.Find("8,5"));
    }

    [Fact]
    public void OnSubmitButtonRefusesTheSameStartAndEndAndDrawsBlockedSpaces()
    {
        Play.Scene(0);
        BoardManager board = Play.Find<BoardManager>();
        Play.Input("click SettingsManager.ToggleSettingsMenu true", "type startXInput 3", "type startYInput 3", "type endXInput 3", "type endYInput 3", "click SettingsManager.OnSubmitButton");
        Assert.Contains("errorText: Invalid Start and End.\n", Program.Screen());
        // The refused submit leaves the default end (5,5) in place.
        Assert.Equal(new Vector2Int(5, 5), board.endPosn);
        Play.Input("type endXInput 4", "type blockedSpacesText (2,2),(3,3),(4,3),(x,1)", "click SettingsManager.OnSubmitButton");
        // Of the four pairs only (2,2) is kept: (3,3) is the start, (4,3) the end, and (x,1) does
        // not parse.
        Assert.Equal(new List<Vector2Int> { new Vector2Int(2, 2) }, board.blockedSpaces);
        Assert.Equal(board.blockedSpaceColor, Play.Tile(2, 2));
        // After a good submit no child of UI is active, so nothing follows "UI: ".
        Assert.Contains("UI: \n", Program.Screen());
    }

    [Fact]
    public void CreateRandomGameMakesABoardWithinTheMaximaAndTheStartApartFromTheEnd()
    {
        Play.Scene(0);
        // Twenty draws are made, since one random game proves little about the limits.
        for (int i = 0; i < 20; i++)
        {
            Play.Input("click SettingsManager.CreateRandomGame");
            BoardManager board = Play.Find<BoardManager>();
            Assert.InRange(board.boardHeight, 1, 20);
            Assert.InRange(board.boardWidth, 1, 20);
            Assert.InRange(board.endLabel, 1, 6);
            Assert.NotEqual(board.startPosn, board.endPosn);
            Assert.All(new[] { board.startPosn, board.endPosn }, p => Assert.True(p.x >= 1 && p.x <= board.boardWidth && p.y >= 1 && p.y <= board.boardHeight));
        }
    }

    [Fact]
    public void RandomizeCsvGivesThatManyDistinctBlockedSpacesOffTheStartAndEnd()
    {
        Play.Scene(0);
        // A 3 by 3 board with start (1,1) and end (3,3) has exactly seven other squares, so a
        // count of 7 must use every one of them.
        Play.Input("click SettingsManager.ToggleSettingsMenu true", "type rowsSlider 3", "type colsSlider 3", "type startXInput 1", "type startYInput 1",
            "type endXInput 3", "type endYInput 3", "type blockedSpacesCount 7", "click SettingsManager.RandomizeCSV");
        string text = GameObject.Find("blockedSpacesText").GetComponent<InputField>().text;
        List<string> spaces = Regex.Matches(text, @"\(([1-3]),([1-3])\)").Select(m => m.Value).ToList();
        // Joining the matches must rebuild the whole text, so nothing, not even a space, may sit
        // between or around the pairs.
        Assert.Equal(text, string.Join(",", spaces));
        Assert.Equal(7, spaces.Distinct().Count());
        Assert.DoesNotContain("(1,1)", spaces);
        Assert.DoesNotContain("(3,3)", spaces);
        // "type" with no value sets the count field to the empty string.
        Play.Input("type blockedSpacesCount", "click SettingsManager.RandomizeCSV");
        Assert.Equal("", GameObject.Find("blockedSpacesText").GetComponent<InputField>().text); // an empty count, which UpdateUI leaves, is none
    }

    [Fact]
    public void SetSkyIsRememberedAndZeroIsBlackOnEveryCamera()
    {
        Play.Scene(0);
        // The sky is chosen, then scene 0 reloads; the choice carries over to every camera,
        // RenderSettings and the dropdown.
        Play.Input("click SkyboxChanger.SetSky 2", "click SceneLoading.LoadScene 0");
        Assert.All(Object.FindObjectsOfType<Camera>(), c => Assert.Equal(CameraClearFlags.Skybox, c.clearFlags));
        Assert.Equal("Sky 2", RenderSettings.skybox.name);
        Assert.Equal(2, Play.Find<SkyboxChanger>().dropdown.value);
        Play.Input("click SkyboxChanger.SetSky 0");
        // Sky 0 drops the skybox for a solid black background on all cameras.
        Assert.All(Object.FindObjectsOfType<Camera>(), c => Assert.Equal((CameraClearFlags.SolidColor, Color.black), (c.clearFlags, c.backgroundColor)));
    }

    [Fact]
    public void LoadSceneLoadsTheSceneAndExitGameEndsThePlayer()
    {
        Play.Scene(0);
        Play.Input("d", "click SceneLoading.LoadScene 0");
        Assert.Equal(new Vector2Int(1, 1), Play.Find<DieManager>().currentPosn);
        // A reload replaces the scene rather than adding to it: one PuzzleManager, and the die
        // back on (1,1).
        Assert.Single(Object.FindObjectsOfType<PuzzleManager>());
        Play.Input("click PuzzleManager.ExitGame");
        // ExitGame only sets the flag; Play.Input does not check it, so the next command still
        // runs.
        Assert.True(Application.quitRequested);
        Play.Input("click PuzzleManager.LoadScene 1");
        Assert.NotNull(Play.Find<RFCPuzzleManager>());
        // Loading scene 1 from PuzzleManager leaves no PuzzleManager behind.
        Assert.Null(Play.Find<PuzzleManager>());
    }
}
