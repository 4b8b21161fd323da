/*
 * Runs one puzzle round: it builds a board and die through the board and die managers, watches
 * every frame for the die reaching the goal cell with the required top label, and then fills the
 * result texts and shows the end screen. It also asks GPSManager for a route from the die's
 * position to the goal and either plays that route as key presses on the die's PlayerController or
 * paints the route's cells on the board. The coloredSpaces list carries painted cells between
 * ColorPath calls so they can be restored, and pathHighlighted makes ColorPath alternate between
 * painting and clearing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Threading.Tasks;

public class PuzzleManager : MonoBehaviour
{
    [SerializeField]
    private DieManager dieManager;
    [SerializeField]
    private BoardManager boardManager;
    [SerializeField]
    private HUDManager hudManager;
    /// <summary>
    /// Set by CreateGame and WinGame; once true, Update stops calling WinGame, so the win handling
    /// runs once per round even though the die stays on the goal in later frames.
    /// </summary>
    public bool gameOver;
    [SerializeField]
    private Text solnText;
    [SerializeField]
    private Text recText;
    [SerializeField]
    private GameObject endScreen;

    public GameObject UI;
    public GameObject HUD;

    /// <summary>
    /// Cells that ColorPath has painted with pathColor, kept so the next call can give them back
    /// their checkerboard colour; replaced by an empty list on each new game.
    /// </summary>
    List<Vector2Int> coloredSpaces;

    /// <summary>
    /// True while a route is painted; ColorPath flips it on each call that finds a route.
    /// </summary>
    public bool pathHighlighted = false;

    /// <summary>
    /// Starts a 10 by 10 board from (1,1) to (5,5) that needs label 4 on top, before any settings
    /// are submitted.
    /// </summary>
    void Start()
    {
        // Default Game
        CreateGame(10, 10, new Vector2Int(1, 1), new Vector2Int(5, 5), 4);
    }

    void Update()
    {
        // The goal needs both the cell and the top label to match; reaching (5,5) with another
        // label on top does not end the round.
        if (dieManager.currentPosn == boardManager.endPosn && dieManager.topLabel == boardManager.endLabel && !gameOver)
        {
            WinGame();
        }
    }

    // Quit the game when exiting
    public void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// m and n are passed to BoardManager.SpawnBoard in that order, and SettingsManager passes rows
    /// then columns. Clears the texts WinGame filled, spawns the board before placing the die on
    /// the start cell, and resets the highlight state.
    /// </summary>
    public void CreateGame(int m, int n, Vector2Int startPosn, Vector2Int endPosn, int endLabel)
    {
        gameOver = false;
        solnText.text = "";
        recText.text = "";

        boardManager.SpawnBoard(m, n, startPosn, endPosn, endLabel);
        dieManager.SpawnDie(startPosn);

        hudManager.currentPosnText.text = $"Current Posn: ({startPosn.x},{startPosn.y})";
        hudManager.endPosnText.text = $"End Posn: ({endPosn.x},{endPosn.y})";
        hudManager.endLabelText.text = $"End Label: {endLabel}";

        coloredSpaces = new List<Vector2Int>();

        pathHighlighted = false;
    }

    public async void WinGame()
    {
        gameOver = true;
        // The player's own moves, formatted by FormatGPS, are shown only if the result is at most
        // 56 characters long; longer routes get a fixed message instead.
        solnText.text = (GPSManager.FormatGPS(dieManager.userGPS).Length <= 56) ? GPSManager.FormatGPS(dieManager.userGPS) : "Your solution is too long to display. :(" ;
        // The recommended route is solved from the board's start cell, not from the die's
        // position, and the absolute x and y distances between start and goal are passed to
        // InterpretGPS.
        recText.text = GPSManager.FormatGPS(
            GPSManager.InterpretGPS(
                GPSManager.SRC(
                    boardManager.boardHeight, 
                    boardManager.boardWidth, 
                    boardManager.startPosn.x, boardManager.startPosn.y, 
                    boardManager.endPosn.x, boardManager.endPosn.y, 
                    boardManager.endLabel),
                Mathf.Abs(boardManager.endPosn.x - boardManager.startPosn.x),
                Mathf.Abs(boardManager.endPosn.y - boardManager.startPosn.y)
                )
            );
        // Waits one second without blocking the frame loop before the end screen appears; because
        // the method is async void, callers cannot await it.
        await Task.Delay(1000);
        endScreen.SetActive(true);
    }

    public static void LoadScene(int scene)
    {
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Replays a solved route from the board's start: it resets the die, solves, then feeds each
    /// move to PlayerController one at a time. It does nothing when the board has blocked cells or
    /// when a die is already moving.
    /// </summary>
    public async void AnimateGPS()
    {   
        if (boardManager.blockedSpaces.Count > 0)
        {
            return;
        }
        
        int i = 0;
        
        PlayerController pc = FindObjectOfType<PlayerController>();
        if (pc.isMoving)
        {
            return;
        }

        // Reset Die.
        dieManager.SpawnDie(boardManager.startPosn);
        // Takes the controller from the camera's dieObject after the respawn, so the moves go to
        // that die.
        pc = FindObjectOfType<CameraController>().dieObject.GetComponent<PlayerController>();

        // Converts the goal's label into the label expected for the die's current top, east and
        // south faces before it is passed to the solver.
        int endLabel = DieManager.GetCorrespondingLabel(dieManager.topLabel, dieManager.eastLabel, dieManager.southLabel, boardManager.endLabel);
        Debug.Log(endLabel);
        string gps = GPSManager.SRC(
            boardManager.boardHeight, 
            boardManager.boardWidth, 
            dieManager.currentPosn.x,
            dieManager.currentPosn.y,
            boardManager.endPosn.x, boardManager.endPosn.y, 
            endLabel);
        Debug.Log(gps);
        // SRC returning "F" or an empty string is treated as having no route, and nothing moves.
        if (gps == "F" || gps == "")
        {
            Debug.Log("No Path?");
            return;
        }

        string convertedGPS = GPSManager.InterpretGPS(
                gps,
                Mathf.Abs(boardManager.startPosn.x - boardManager.endPosn.x),
                Mathf.Abs(boardManager.startPosn.y - boardManager.endPosn.y)
                ).ToUpper();

        // isMoving stays set for the whole replay, so the other path methods and a second call
        // return early; it is cleared only after the last move finishes.
        pc.isMoving = true;
        Debug.Log("Start Moving");

        await Task.Delay(1000);

        while (i < convertedGPS.Length)
        {
            // Each move is awaited, so one roll completes before the next letter is sent.
            await pc.HandleKeyASYNC(convertedGPS[i]);
            i++;
        }

        Debug.Log("Ended Moving");

        pc.isMoving = false;
    }

    /// <summary>
    /// Works like AnimateGPS but leaves the die where it is and solves from its current cell, so
    /// the distances given to InterpretGPS are measured from that cell.
    /// </summary>
    public async void AnimateGPSFromSpot()
    {   
        if (boardManager.blockedSpaces.Count > 0)
        {
            return;
        }
        int i = 0;
        
        PlayerController pc = FindObjectOfType<PlayerController>();
        if (pc.isMoving)
        {
            return;
        }

        int endLabel = DieManager.GetCorrespondingLabel(dieManager.topLabel, dieManager.eastLabel, dieManager.southLabel, boardManager.endLabel);
        Debug.Log(endLabel);
        string gps = GPSManager.SRC(
            boardManager.boardHeight, 
            boardManager.boardWidth, 
            dieManager.currentPosn.x, 
            dieManager.currentPosn.y,
            boardManager.endPosn.x, boardManager.endPosn.y, 
            endLabel);
        Debug.Log(gps);
        if (gps == "F" || gps == "")
        {
            Debug.Log("No Path?");
            return;
        }

        string convertedGPS = GPSManager.InterpretGPS(
                gps,
                Mathf.Abs(dieManager.currentPosn.x - boardManager.endPosn.x),
                Mathf.Abs(dieManager.currentPosn.y - boardManager.endPosn.y)
                ).ToUpper();

        pc.isMoving = true;
        Debug.Log("Start Moving");

        await Task.Delay(1000);

        while (i < convertedGPS.Length)
        {
            await pc.HandleKeyASYNC(convertedGPS[i]);
            i++;
        }

        Debug.Log("Ended Moving");

        pc.isMoving = false;
    }

    public Color pathColor = new Color(0.9f, 0.58f, 0.08f);

    /// <summary>
    /// Paints or clears the solved route from the die's current cell. Each call first restores
    /// earlier painted cells to the board's dark colour when x + y is even and to the light colour
    /// otherwise; if a route was showing, that is all the call does.
    /// </summary>
    public void ColorPath()
    {
        if (boardManager.blockedSpaces.Count > 0)
        {
            return;
        }
        if (FindObjectOfType<PlayerController>().isMoving)
        {
            return;
        }

        int currentX = dieManager.currentPosn.x;
        int currentY = dieManager.currentPosn.y;

        int endLabel = DieManager.GetCorrespondingLabel(dieManager.topLabel, dieManager.eastLabel, dieManager.southLabel, boardManager.endLabel);
        string gps = GPSManager.SRC(
            boardManager.boardHeight, 
            boardManager.boardWidth, 
            dieManager.currentPosn.x,
            dieManager.currentPosn.y,
            boardManager.endPosn.x, boardManager.endPosn.y, 
            endLabel);
        if (gps == "F" || gps == "")
        {
            Debug.Log("No Path?");
            return;
        }

        string convertedGPS = GPSManager.InterpretGPS(gps,
                Mathf.Abs(dieManager.currentPosn.x - boardManager.endPosn.x),
                Mathf.Abs(dieManager.currentPosn.y - boardManager.endPosn.y)
                ).ToUpper();

        foreach (Vector2Int space in coloredSpaces)
        {
            GameObject.Find($"{space[0]},{space[1]}").GetComponent<Renderer>().material.color = 
                    ((space[0] + space[1])%2 == 0) ? boardManager.darkSpaces : boardManager.lightSpaces;
        }
        coloredSpaces = new List<Vector2Int>();

        // Unhighlight
        if (pathHighlighted)
        {
            pathHighlighted = false;
            return;
        }

        // Highlight
        GameObject.Find($"{currentX},{currentY}").GetComponent<Renderer>().material.color = pathColor;
        coloredSpaces.Add(new Vector2Int(currentX, currentY));
        // Walks the route letter by letter: N adds 1 to y, E adds 1 to x, S subtracts 1 from y and
        // W subtracts 1 from x. From (1,1), "NE" paints (1,1), (1,2) and (2,2). Board cells are
        // looked up by the object name "x,y".
        foreach (char move in convertedGPS)
        {
            if (move == 'N')
            {
                currentY += 1;
            }
            else if (move == 'E')
            {
                currentX += 1;
            }
            else if (move == 'S')
            {
                currentY -= 1;
            }
            else if (move == 'W')
            {
                currentX -= 1;
            }
            GameObject.Find($"{currentX},{currentY}").GetComponent<Renderer>().material.color = pathColor;
            coloredSpaces.Add(new Vector2Int(currentX, currentY));
        }
        pathHighlighted = true;
    }

    public void UpdatePlayerSettings(bool val)
    {
        // Forwards the flag to whichever PlayerController FindObjectOfType returns;
        // SettingsManager passes false after a game is submitted.
        FindObjectOfType<PlayerController>().settingsOn = val;
    }

    // For Phones! :D
    public void ToggleUI()
    {
        // Each object is flipped on its own, so if only one of them was showing, the two stay
        // opposite after the toggle.
        UI.SetActive(!UI.activeInHierarchy);
        HUD.SetActive(!HUD.activeInHierarchy);
    }
}
