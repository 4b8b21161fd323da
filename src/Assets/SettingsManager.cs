/*
 * Reads the settings menu's sliders and text fields, keeps their numbers within the board size,
 * and turns them into a new game through PuzzleManager.CreateGame. Blocked cells are typed as a
 * list of "(x,y)" pairs, which ParseCSV parses into BoardManager.blockedSpaces. The list is kept
 * in a blockedSpaces.txt file under the app's persistent data path, loaded when the menu opens and
 * written when it closes. Random settings and random blocked cells can be generated, and the same
 * submit path then builds the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class SettingsManager : MonoBehaviour
{
    [SerializeField]
    private GameObject settingsMenu;
    [SerializeField]
    private GameObject hudMenu;
    [SerializeField]
    private Slider rowsSlider;
    [SerializeField]
    private int rowsMax;
    [SerializeField]
    private Slider colsSlider;
    [SerializeField]
    private int colsMax;
    [SerializeField]
    private InputField startXInput;
    [SerializeField]
    private InputField startYInput;
    [SerializeField]
    private InputField endXInput;
    [SerializeField]
    private InputField endYInput;
    [SerializeField]
    private Slider labelSlider;
    
    [SerializeField]
    private Text rowsText;
    [SerializeField]
    private Text colsText;
    [SerializeField]
    private Text labelText;
    [SerializeField]
    private InputField blockedSpacesText;
    [SerializeField]
    private InputField blockedSpacesCount;
    /// <summary>
    /// These are shown only when the submitted game has no blocked cells, which matches
    /// PuzzleManager's path features returning early when blocked cells exist.
    /// </summary>
    [SerializeField]
    private GameObject[] buttons;
    [SerializeField]
    private Text errorText;

    /// <summary>
    /// Opening the menu reloads the blocked-cell list from disk and closing it saves the list, so
    /// every way out of the menu, a submit included, writes the file.
    /// </summary>
    public void ToggleSettingsMenu(bool state)
    {
        // Making Settings Menu Show/Hide
        if (state)
        {
            hudMenu.SetActive(false);
            settingsMenu.SetActive(true);
            LoadFile();
        } else
        {
            hudMenu.SetActive(true);
            settingsMenu.SetActive(false);
            SaveFile();
        }
    }

    public void UpdateUI()
    {
        // Showing slider and toggle text
        rowsText.text = rowsSlider.value + "";
        colsText.text = colsSlider.value + "";
        labelText.text = labelSlider.value + "";

        // TryParse leaves non-numeric text as typed, while numbers are clamped: with 8 columns a
        // start x of 12 becomes 8 and 0 becomes 1. The x fields are bounded by columns and the y
        // fields by rows.
        blockedSpacesCount.text = int.TryParse(blockedSpacesCount.text, out int count) ? Mathf.Clamp(count, 1, 1000) + "" : blockedSpacesCount.text;
        startXInput.text = int.TryParse(startXInput.text, out int startX) ? Mathf.Clamp(startX, 1, (int)colsSlider.value) + "" : startXInput.text;
        startYInput.text = int.TryParse(startYInput.text, out int startY) ? Mathf.Clamp(startY, 1, (int)rowsSlider.value) + "" : startYInput.text;
        endXInput.text = int.TryParse(endXInput.text, out int endX) ? Mathf.Clamp(endX, 1, (int)colsSlider.value) + "" : endXInput.text;
        endYInput.text = int.TryParse(endYInput.text, out int endY) ? Mathf.Clamp(endY, 1, (int)rowsSlider.value) + "" : endYInput.text;
    }

    public void OnSubmitButton()
    {
        PuzzleManager puzzleManager = FindObjectOfType<PuzzleManager>();
        BoardManager boardManager = FindObjectOfType<BoardManager>();
        // Blank or non-numeric coordinates fall back to 1, so the int.Parse calls below cannot
        // throw on them.
        if (!int.TryParse(startXInput.text, out _))
        {
            startXInput.text = "1";
        }
        if (!int.TryParse(startYInput.text, out _))
        {
            startYInput.text = "1";
        }
        if (!int.TryParse(endXInput.text, out _))
        {
            endXInput.text = "1";
        }
        if (!int.TryParse(endYInput.text, out _))
        {
            endYInput.text = "1";
        }
        // Start and goal may share a cell only when the required label is 1; otherwise the game is
        // refused with a message.
        if (int.Parse(startXInput.text) == int.Parse(endXInput.text) && int.Parse(startYInput.text) == int.Parse(endYInput.text) && labelSlider.value != 1)
        {
            errorText.text = "Invalid Start and End.";
            return;
        }
        errorText.text = "";
        // Parsed after the coordinates are settled, because ParseCSV compares each pair against
        // the start and end text fields.
        boardManager.blockedSpaces = ParseCSV(blockedSpacesText.text);

        foreach (GameObject button in buttons)
        {
            button.SetActive(boardManager.blockedSpaces.Count == 0);
        }

        // Rows are passed as m and columns as n.
        puzzleManager.CreateGame((int)rowsSlider.value, (int)colsSlider.value, 
        new Vector2Int(int.Parse(startXInput.text), int.Parse(startYInput.text)), 
        new Vector2Int(int.Parse(endXInput.text), int.Parse(endYInput.text)), (int)labelSlider.value);
        
        ToggleSettingsMenu(false);
        puzzleManager.UpdatePlayerSettings(false);
        puzzleManager.UI.SetActive(true);
    }

    public void CreateRandomGame()
    {

        // Rerolls until start and goal differ, so the submit check cannot reject the result
        // whatever label was drawn.
        do
        {
            Debug.Log("dowhile");
            RandomizeSettings();
        } while (int.Parse(startXInput.text) == int.Parse(endXInput.text) && int.Parse(startYInput.text) == int.Parse(endYInput.text));
        OnSubmitButton();
    }

    public void SaveFile()
    {
        File.WriteAllText(Application.persistentDataPath + "/blockedSpaces.txt", blockedSpacesText.text);
    }

    public void LoadFile()
    {
        string path = Application.persistentDataPath + "/blockedSpaces.txt";
        if (File.Exists(path))
        {
            blockedSpacesText.text = File.ReadAllText(path);
        } else
        {
            blockedSpacesText.text = "";
        }
    }

    /// <summary>
    /// Works as a small state machine: '(' starts a pair, characters before the first comma form x
    /// and those after it form y, and ')' ends the pair. Text outside parentheses is ignored, so
    /// "(2,3),(4,5)" gives (2,3) and (4,5).
    /// </summary>
    public List<Vector2Int> ParseCSV(string csv)
    {
        List<Vector2Int> results = new List<Vector2Int>();
        bool writing = false;
        bool xWrite = true;
        string x = "";
        string y = "";
        foreach (char letter in csv)
        {
            // ')' is handled before the writing check so it never lands in y, and '(' is handled
            // after it so it never lands in x.
            if (letter == ')')
            {
                writing = false;
                xWrite = true;
                // A pair whose x or y does not parse as an int throws here and is skipped with a
                // log message; the loop goes on with the next pair.
                try
                {
                    // Compared as text against the input fields; a pair equal to the start or the
                    // goal is dropped rather than blocking that cell.
                    if (x == startXInput.text && y == startYInput.text)
                    {
                        Debug.Log("Blocked space over start.");
                    } else if (x == endXInput.text && y == endYInput.text)
                    {
                        Debug.Log("Blocked space over end.");
                    } else
                    {
                        results.Add(new Vector2Int(int.Parse(x), int.Parse(y)));
                    }
                } catch (System.Exception)
                {
                    Debug.Log("Invalid string.");
                }
                // Cleared on every ')', valid or not, so a bad pair does not leak into the next
                // one.
                x = "";
                y = "";
            }

            if (writing)
            {
                if (xWrite && letter != ',')
                {
                    x += letter;
                }
                if (letter == ',')
                {
                    xWrite = false;
                }
                if (!xWrite && letter != ',')
                {
                    y += letter;
                }
            }

            if (letter == '(')
            {
                writing = true;
            }
        }
        return results;
    }

    public void RandomizeSettings()
    {
        // Random.Range with ints excludes its max, so the +1 makes rowsMax and colsMax reachable;
        // labels come out from 1 to 6.
        rowsSlider.value = Random.Range(1, rowsMax + 1);
        colsSlider.value = Random.Range(1, colsMax + 1);
        labelSlider.value = Random.Range(1, 7);
        // Coordinates are drawn within the new board size, x from the columns and y from the rows.
        startXInput.text = Random.Range(1, (int)colsSlider.value + 1) + "";
        startYInput.text = Random.Range(1, (int)rowsSlider.value + 1) + "";
        endXInput.text = Random.Range(1, (int)colsSlider.value + 1) + "";
        endYInput.text = Random.Range(1, (int)rowsSlider.value + 1) + "";

        UpdateUI();
    }

    /// <summary>
    /// Writes up to the requested count of distinct random cells as "(x,y)" pairs, never using the
    /// start or the goal; a non-numeric count gives 0 and an empty list.
    /// </summary>
    public void RandomizeCSV()
    {
        int count = int.TryParse(blockedSpacesCount.text, out int number) ? number : 0;
        // Caps attempts at 1000, so on a board with fewer free cells than requested the list ends
        // shorter instead of looping forever.
        int tries = 1000;
        blockedSpacesText.text = "";
        while (count > 0 && tries > 0)
        {
            string newSpace = $"({Random.Range(1, (int)colsSlider.value + 1)},{Random.Range(1, (int)rowsSlider.value + 1)}),";
            // Each pair is stored with its trailing comma, so the Contains check matches whole
            // entries: "(1,2)," does not match inside "(11,2),".
            if (!blockedSpacesText.text.Contains(newSpace) && newSpace != $"({endXInput.text},{endYInput.text})," && newSpace != $"({startXInput.text},{startYInput.text}),")
            {
                blockedSpacesText.text += newSpace;
                count--;
            }
            tries--;
        }
        // Strips the final trailing comma, and is skipped when nothing was added.
        if (blockedSpacesText.text.Length > 0)
        {
            blockedSpacesText.text = blockedSpacesText.text.Remove(blockedSpacesText.text.Length - 1);
        }
    }
}
