/*
 * Runs the game flow. It starts a default 8 by 8 game, detects the win, shows the formatted route
 * and recolours the die's route by walking userGPS from the start cell. It also replays a fixed
 * route through the controller's async moves and relays the settings flag and UI toggles to other
 * objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class HBPuzzleManager : MonoBehaviour
{
    public Color pathColorRFC = new Color (1f, 1f, 1f);
    
    [SerializeField]
    private HBDieManager dieManager;
    
    [SerializeField]
    private HBBoardManager boardManager;

    public bool gameOver;

    [SerializeField]
    private Text solnText;

    [SerializeField]
    private GameObject endScreen;

    public GameObject UI;

    public List<Vector2Int> coloredSpaces;
    public bool pathHighlighted;

    private void Start()
    {
        CreateGame(8, 8, new Vector2Int(1,8), new Vector2Int(8,8), 1);
    }

    private void Update()
    {
        // Default Win condition
        if (dieManager.currentPosn == boardManager.endPosn && dieManager.topLabel == boardManager.endLabel && !gameOver)
        {
            WinGame();
        }
    }

    public void CreateGame(int m, int n, Vector2Int startPosn, Vector2Int endPosn, int endLabel)
    {
        gameOver = false;
        solnText.text = "";
        boardManager.SpawnBoard(m, n, startPosn, endPosn, endLabel);
        dieManager.SpawnDie(startPosn);
        // Emptying coloredSpaces keeps the next ColorPath from restoring tiles of the previous
        // path.
        coloredSpaces = new List<Vector2Int>();
        pathHighlighted = false;
    }

    public void ResetGame()
    {
        CreateGame(8, 8, new Vector2Int(1,8), new Vector2Int(8,8), 1);
    }

    public async void WinGame()
    {
        // gameOver is set first so that input and the win check stop at once. The end screen
        // appears one second after the route text.
        gameOver = true;
        solnText.text = GPSManager.FormatGPS(dieManager.userGPS);
        await Task.Delay(1000);
        endScreen.SetActive(true);
    }

    public static void LoadScene(int scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    }

    public async void AnimateGPS() {
        // Replay runs only on boards with no blocked spaces and never during a roll.
        if (boardManager.blockedSpaces.Count > 0) {
            return;
        }
        int index = 0;
        HBPlayerController pc = FindObjectOfType<HBPlayerController>();
        // If busy, then don't allow any movement
        if (pc.isMoving) {
            return;
        }
        dieManager.SpawnDie(boardManager.startPosn);
        // The new controller is read from the reference SpawnDie just stored, because Destroy on
        // the old die waits until the end of the frame.
        pc = FindObjectOfType<CameraController>().dieObject.GetComponent<HBPlayerController>();
        
        Debug.Log(HBDieManager.GetCorrespondingLabel(dieManager.topLabel, dieManager.eastLabel, dieManager.southLabel, boardManager.endLabel));
        string convertedGPS = "EEESWSWNWSSSSSSENESENNWWNNESENNESSENESSWWSSENESENNNNNNWSWNWNEEE";
        // Setting isMoving blocks keyboard moves for the whole replay.
        pc.isMoving = true;
        await Task.Delay(1000);
        while (index < convertedGPS.Length) {
            // userGPS briefly includes the coming move so the path is painted ahead of the die. It
            // is then cut back so that UpdateDie appends that move itself rather than doubling it.
            dieManager.userGPS = convertedGPS.Substring(0, index+1);
            ColorPath();
            dieManager.userGPS = convertedGPS.Substring(0, index);
            await pc.HandleKeyASYNC(convertedGPS[index]);
            index += 1;
        }
        pc.isMoving = false;
    }

    /// <summary>
    /// The list ends up with the start cell first and the current cell last, one entry per move
    /// plus one. For example, start (1,8) with route "ES" gives (1,8), (2,8), (2,7). The goal tile
    /// keeps its own colour, and an empty route leaves the list empty.
    /// </summary>
    public void ColorPath()
    {
        
        int posnX = boardManager.startPosn.x;
        int posnY = boardManager.startPosn.y;

        int dieTopLabel = HBDieManager.GetCorrespondingLabel(dieManager.topLabel, dieManager.eastLabel, dieManager.southLabel, boardManager.endLabel);
        string gps = dieManager.userGPS;

        GameObject tile;

        // Reset Last Path
        foreach (Vector2Int coloredSpace in coloredSpaces)
        {
            if (coloredSpace != boardManager.endPosn) 
            {
                GameObject.Find($"{coloredSpace[0]},{coloredSpace[1]}").GetComponent<Renderer>().material.color = (coloredSpace[0] + coloredSpace[1]) % 2 == 0 ? boardManager.darkSpaces : boardManager.lightSpaces;
            }
        }
        coloredSpaces = new List<Vector2Int>();
        
        if (gps == "") 
        {
            return;
        }

        // Set Colored Spaces to Start Pos
        tile = GameObject.Find($"{posnX},{posnY}");

        // Color Path
        foreach (char move in gps)
        {
            tile = GameObject.Find($"{posnX},{posnY}");
            tile.GetComponent<Renderer>().material.color = pathColorRFC;
            coloredSpaces.Add(new Vector2Int(posnX, posnY));
            switch (move)
            {
                case 'N':
                    posnY += 1;
                    break;
                case 'E':
                    posnX += 1;
                    break;
                case 'S':
                    posnY -= 1;
                    break;
                case 'W':
                    posnX -= 1;
                    break;
            }
        }
        if (new Vector2Int(posnX, posnY) != boardManager.endPosn)
        {
            GameObject.Find($"{posnX},{posnY}").GetComponent<Renderer>().material.color = pathColorRFC;
        }
        coloredSpaces.Add(new Vector2Int(posnX, posnY));

        pathHighlighted = true;
    }

    public void UpdatePlayerSettings(bool val)
    {
        // settingsOn stops the controller from taking moves and the H toggle.
        FindObjectOfType<HBPlayerController>().settingsOn = val;
    }

    public void ToggleUI()
    {
        UI.SetActive(!UI.activeInHierarchy);
    }
}
