/*
 * Tests of the two tour scenes. Each theory runs once per scene, and the scene number picks the
 * class-name prefix. The tour classes are reached by name through Play.Find's dynamic result, so
 * every value read from them is cast before comparing. WhiteTiles counts renderers whose material
 * is pure white, which these tests read as the die's path.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Scene 1 is the RFC tour, scene 2 the HB tour: the same jobs in each one's classes.
public class TourTests
{
    private static string Prefix(int scene)
    {
        // Any scene other than 1 gets HB.
        return scene == 1 ? "RFC" : "HB";
    }

    private static int WhiteTiles()
    {
        // Every renderer in the scene is counted, not only board tiles, and the colour must match
        // exactly.
        return Object.FindObjectsOfType<Renderer>().Count(r => r.material.color == new Color(1, 1, 1));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void StartAndResetGameMakeTheDefaultTour(int scene)
    {
        Play.Scene(scene);
        dynamic board = Play.Find(Prefix(scene) + "BoardManager");
        dynamic die = Play.Find(Prefix(scene) + "DieManager");
        // The roll before ResetGame makes sure the reset has something to undo.
        Play.Input("d", $"click {Prefix(scene)}PuzzleManager.ResetGame");
        // The default tour is 8 by 8, from (1,8) to (8,8), needing 1 on top.
        Assert.Equal((8, 8, new Vector2Int(1, 8), new Vector2Int(8, 8), 1), ((int)board.boardHeight, (int)board.boardWidth, (Vector2Int)board.startPosn, (Vector2Int)board.endPosn, (int)board.endLabel));
        Assert.Equal((new Vector2Int(1, 8), ""), ((Vector2Int)die.currentPosn, (string)die.userGPS));
        Assert.Equal(new Color(1, 0, 0), Play.Tile(8, 8));
        // An 8 by 8 board's border ring ends at 9,9, so 10,10 does not exist.
        Assert.Null(GameObject.Find("10,10"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void RollsColourThePathAndRollsThatBreakTheTourRollBack(int scene)
    {
        Play.Scene(scene);
        dynamic die = Play.Find(Prefix(scene) + "DieManager");
        Play.Input("d", "a");
        Assert.Equal(0, WhiteTiles()); // back on the start no path is left
        // From (1,8) these keys go to (2,8), (2,7), (3,7), (3,8), then east along row 8 to (7,8);
        // the last d onto (8,8) rolls back.
        Play.Input("d", "s", "d", "w", "d", "d", "d", "d", "d");
        Assert.Equal("ESENEEEE", (string)die.userGPS); // the last, onto the end with another label, rolled back
        Assert.Equal(new Color(1, 0, 0), Play.Tile(8, 8));
        // The a cancels the last E back to (6,8); S to (6,7), E to (7,7) and N to (7,8) are kept,
        // and the two other rolls are refused.
        Play.Input("a", "s", "d", "d", "w", "d");
        Assert.Equal("ESENEEESEN", (string)die.userGPS); // 1 on top off the start and end, then the end before all is covered
        // West from (7,8) is not a cancel, since the last letter is N, and (6,8) is already on the
        // path.
        Play.Input("a");
        Assert.Equal("ESENEEESEN", (string)die.userGPS); // crossing the path
        // Rounding to two places checks the die object's square without exact float equality.
        Assert.Equal(new Vector3(7, 0.5f, 8), Round(Play.Find<CameraController>().dieObject.transform.position));
        Engine.RunFrame(); // the next frame colours the path again without the move rolled back
        // The path is the 10 letters plus the start: (1,8), (2,8), (2,7), (3,7), (3,8), (4,8),
        // (5,8), (6,8), (6,7), (7,7), (7,8).
        Assert.Equal(11, WhiteTiles()); // the die's own square too
    }

    private static Vector3 Round(Vector3 v)
    {
        return new Vector3(MathF.Round(v.x, 2), MathF.Round(v.y, 2), MathF.Round(v.z, 2));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void CoveringEverySquareOfACustomBoardAndEndingWithTheLabelWins(int scene)
    {
        Play.Scene(scene);
        Play.Input($"click {Prefix(scene)}SettingsManager.ToggleSettingsMenu true", "type rowsSlider 2", "type colsSlider 3", "type labelSlider 4",
            "type endYInput 2", $"click {Prefix(scene)}SettingsManager.OnSubmitButton", "d", "d", "w", "a");
        // After d d w a the die has covered (1,1), (2,1), (3,1), (3,2) and (2,2), five of the six
        // squares.
        Assert.Equal(5, WhiteTiles());
        Play.Input("a");
        // The last a onto (1,2) covers the sixth square and wins.
        Assert.Contains("solnText: EENWW\n", Program.Screen());
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void AnimateGpsPlaysTheTourToAWinUnlessSpacesAreBlocked(int scene)
    {
        Play.Scene(scene);
        string animate = $"click {Prefix(scene)}PuzzleManager.AnimateGPS";
        // Run without RunUntilIdle leaves the first replay playing, so the next click comes during
        // it.
        Assert.True(Program.Run(animate));
        Play.Input(animate); // refused while the first plays
        dynamic die = Play.Find(Prefix(scene) + "DieManager");
        string tour = "EEESWSWNWSSSSSSENESENNWWNNESENNESSENESSWWSSENESENNNNNNWSWNWNEEE";
        // The tour has 63 rolls, one for each square after the start.
        Assert.Equal((new Vector2Int(8, 8), 1, tour), ((Vector2Int)die.currentPosn, (int)die.topLabel, (string)die.userGPS));
        // solnText shows the compressed form, so runs of four or more appear as (X){n}.
        Assert.Contains($"solnText: {GPSManager.FormatGPS(tour)}\n", Program.Screen());
        // All 64 squares except the red end.
        Assert.Equal(63, WhiteTiles());

        // With the end on (4,8) the tour meets it with another label on top: the die rolls back there too.
        Play.Input($"click {Prefix(scene)}SettingsManager.ToggleSettingsMenu true", "type startYInput 8", "type endXInput 4", "type endYInput 8",
            "type labelSlider 4", $"click {Prefix(scene)}SettingsManager.OnSubmitButton", animate);
        Vector2Int posn = die.currentPosn;
        // Wherever the refused roll leaves the die, the object stands on that square at height
        // 0.5.
        Assert.Equal(new Vector3(posn.x, 0.5f, posn.y), Round(Play.Find<CameraController>().dieObject.transform.position));

        Play.Input($"click {Prefix(scene)}PuzzleManager.ResetGame", "d");
        Play.Find(Prefix(scene) + "BoardManager").blockedSpaces.Add(new Vector2Int(5, 5));
        Play.Input($"click {Prefix(scene)}PuzzleManager.AnimateGPS");
        // ResetGame and d put the die on (2,8); the block at (5,5) stops the replay there.
        Assert.Equal(new Vector2Int(2, 8), (Vector2Int)die.currentPosn);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void HTogglesTheUIAndPlayerSettingsStopTheKeys(int scene)
    {
        Play.Scene(scene);
        Play.Input("h");
        Assert.Null(GameObject.Find("UI"));
        Play.Input("h");
        // AnimateGPS and ResetGame are the only active children of UI.
        Assert.Contains("UI: AnimateGPS, ResetGame\n", Program.Screen());
        Play.Input($"click {Prefix(scene)}PuzzleManager.UpdatePlayerSettings true", "d", "h");
        // With player settings on, both d and h are ignored: the die stays on the start (1,8) and
        // UI stays shown.
        Assert.Equal(new Vector2Int(1, 8), (Vector2Int)Play.Find(Prefix(scene) + "DieManager").currentPosn);
        Assert.NotNull(GameObject.Find("UI"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void SettingsMakeACustomBoardButRefuseTheSameStartAndEnd(int scene)
    {
        Play.Scene(scene);
        string settings = Prefix(scene) + "SettingsManager";
        // An end of (1,1) is refused as equal to the start, and the menu stays open with the HUD
        // hidden.
        Play.Input($"click {settings}.ToggleSettingsMenu true", "type labelSlider 2", "type endXInput 1", "type endYInput 1", $"click {settings}.OnSubmitButton");
        Assert.Null(GameObject.Find("HUD"));
        Assert.Contains("errorText: Invalid Start and End.\n", Program.Screen());
        // Start x "-" still gives start (1,1) on the 2 by 3 board.
        Play.Input("type rowsSlider 2", "type colsSlider 3", "type startXInput -", "type endXInput 3", "type endYInput 2", $"click {settings}.OnSubmitButton");
        dynamic board = Play.Find(Prefix(scene) + "BoardManager");
        Assert.Equal((2, 3, new Vector2Int(1, 1), new Vector2Int(3, 2), 2), ((int)board.boardHeight, (int)board.boardWidth, (Vector2Int)board.startPosn, (Vector2Int)board.endPosn, (int)board.endLabel));
        // x is (3 columns + 1) / 2 = 2 and z is (2 rows + 1) / 2 = 1.5.
        Assert.Equal(new Vector3(2, 3, 1.5f), Play.Find<CameraController>().secondary.transform.position); // over the board's centre
        Assert.Null(GameObject.Find("SettingsMenu"));
        Assert.NotNull(GameObject.Find("HUD"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void PlaySoundPlaysTheWrongSound(int scene)
    {
        Play.Scene(scene);
        TextWriter screen = Console.Out;
        StringWriter heard = new StringWriter();
        // Standard output is captured because AudioSource.Play prints its sound line there;
        // finally puts the screen back even on failure.
        Console.SetOut(heard);
        try
        {
            Play.Input($"click {Prefix(scene)}AudioManager.PlaySound");
        }
        finally
        {
            Console.SetOut(screen);
        }
        // Exactly one sound line is expected, from the object named "wrong".
        Assert.Equal("sound: wrong\n", heard.ToString());
    }

    [Fact]
    public void SceneLoadingAndThePuzzleManagersLoadTheSceneOfThatNumber()
    {
        Play.Scene(1);
        // Each tour's SceneLoading, and then each tour's puzzle manager, loads the scene of the
        // number given.
        Play.Input("click RFCSceneLoading.LoadScene 2");
        Assert.NotNull(Play.Find<HBPuzzleManager>());
        Play.Input("click HBSceneLoading.LoadScene 1");
        Assert.NotNull(Play.Find<RFCPuzzleManager>());
        Play.Input("click RFCPuzzleManager.LoadScene 2", "click HBPuzzleManager.LoadScene 0");
        Assert.NotNull(Play.Find<PuzzleManager>());
        // Ending on scene 0 leaves no HB manager behind.
        Assert.Null(Play.Find<HBPuzzleManager>());
    }
}
