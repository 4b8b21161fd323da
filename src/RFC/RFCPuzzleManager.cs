/*
 * Runs a round of the puzzle. CreateGame builds the board and die, Update declares a win when the
 * die sits on the goal with the goal label on top, and ColorPath paints the path traced by
 * userGPS. AnimateGPS replays a fixed letter sequence through the player controller's awaitable
 * moves, while ToggleUI and UpdatePlayerSettings switch the HUD and player input.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Threading.Tasks;

public class RFCPuzzleManager : MonoBehaviour
{
    [SerializeField]
    private RFCDieManager dieManager;
    [SerializeField]
    private RFCBoardManager boardManager;

    public bool gameOver = false;
    [SerializeField]
    private Text solnText;
    [SerializeField]
    private GameObject endScreen;

    public GameObject UI;

    public List<Vector2Int> coloredSpaces;
    public bool pathHighlighted = false;
    public Color pathColorRFC = new Color(1, 1, 1);

    private void Start()
    {
        // Default game: an 8 by 8 board, start (1,8), goal (8,8), goal label 1.
        CreateGame(8, 8, new Vector2Int(1, 8), new Vector2Int(8, 8), 1);
    }

    private void Update()
    {
        if(dieManager.currentPosn == boardManager.endPosn && dieManager.topLabel == boardManager.endLabel && !gameOver)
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
        // An empty list means the next ColorPath has no earlier tiles to restore.
        coloredSpaces = new List<Vector2Int>();
        pathHighlighted = false;
    }

    public void ResetGame()
    {
        CreateGame(8, 8, new Vector2Int(1, 8), new Vector2Int(8, 8), 1);
    }

    public async void WinGame()
    {
        // gameOver is set before the delay so Update does not call WinGame again and the player
        // controller stops reading keys.
        gameOver = true;

        solnText.text = GPSManager.FormatGPS(dieManager.userGPS);
        await Task.Delay(1000);
        endScreen.SetActive(true);
   }

    public static void LoadScene(int scene)
    {
        SceneManager.LoadScene(scene);
    }

    public async void AnimateGPS()
    {
        // Playback is skipped when spaces are blocked or while the die is rolling.
        if (boardManager.blockedSpaces.Count > 0)
            return;

        int index = 0;

        RFCPlayerController pc = FindObjectOfType<RFCPlayerController>();

        if (pc.isMoving)
            return;

        dieManager.SpawnDie(boardManager.startPosn);
        // SpawnDie makes a new die, so the controller is fetched again through the camera's die
        // reference.
        pc = FindObjectOfType<CameraController>().dieObject.GetComponent<RFCPlayerController>();

        Debug.Log(RFCDieManager.GetCorrespondingLabel(
                dieManager.topLabel,
                dieManager.eastLabel,
                dieManager.southLabel,
                boardManager.endLabel));

        string convertedGPS = "EEESWSWNWSSSSSSENESENNWWNNESENNESSENESSWWSSENESENNNNNNWSWNWNEEE";

        // isMoving stays true during playback so manual keys are ignored.
        pc.isMoving = true;

        await Task.Delay(1000);

        while (index < convertedGPS.Length)
        {
            // Each step first paints the path including the upcoming letter, then trims userGPS to
            // the letters already taken before making the move.
            dieManager.userGPS = convertedGPS.Substring(0, index + 1);
            ColorPath();
            dieManager.userGPS = convertedGPS.Substring(0, index);
            await pc.HandleKeyASYNC(convertedGPS[index]);

            index++;
        }


        pc.isMoving = false;
    }

    public void ColorPath()
    {
        int currentX = boardManager.startPosn.x;
        int currentY = boardManager.startPosn.y;

        int correctLabel = RFCDieManager.GetCorrespondingLabel(
            dieManager.topLabel, 
            dieManager.eastLabel, 
            dieManager.southLabel, 
            boardManager.endLabel);

        string gps = dieManager.userGPS;

        // Earlier path tiles get their checker colour back; the goal tile is skipped, since it is
        // never painted.
        foreach (Vector2Int coloredSpace in coloredSpaces)
        {
            if (coloredSpace == boardManager.endPosn)
                continue;
            GameObject.Find($"{coloredSpace[0]},{coloredSpace[1]}").GetComponent<Renderer>().material.color =
                (coloredSpace[0] + coloredSpace[1]) % 2 == 0 ? boardManager.darkSpaces : boardManager.lightSpaces;
        }

        coloredSpaces = new List<Vector2Int>();

        if (gps == "")
            return;

        GameObject tile = GameObject.Find($"{currentX},{currentY}");

        // Walks from the start one letter at a time, painting and listing each cell before
        // stepping, with the final cell added after the loop; "ES" from (1,8) lists (1,8), (2,8),
        // (2,7).
        foreach (char c in gps)
        {
            tile = GameObject.Find($"{currentX},{currentY}");
            tile.GetComponent<Renderer>().material.color = pathColorRFC;
            coloredSpaces.Add(new Vector2Int(currentX, currentY));

            if (c == 'N')
            {
                currentY += 1;
            }
            else if (c == 'E')
            {
                currentX += 1;
            }
            else if (c == 'S')
            {
                currentY -= 1;
            }
            else if (c == 'W')
            {
                currentX -= 1;
            }

        }

        if (new Vector2Int(currentX, currentY) != boardManager.endPosn)
            GameObject.Find($"{currentX},{currentY}").GetComponent<Renderer>().material.color = pathColorRFC;
        coloredSpaces.Add(new Vector2Int(currentX, currentY));

        pathHighlighted = true;
    }

    public void UpdatePlayerSettings(bool val)
    {
        FindObjectOfType<RFCPlayerController>().settingsOn = val;
    }

    public void ToggleUI()
    {
        UI.SetActive(!UI.activeInHierarchy);
    }
}
