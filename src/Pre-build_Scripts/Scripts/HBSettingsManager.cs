/*
 * Validates the settings form and starts a new game through HBPuzzleManager. Unreadable start or
 * goal fields are replaced, and a shared start and goal is rejected unless the label is 1. It also
 * swaps the settings panel with the HUD.
 */
using UnityEngine;
using UnityEngine.UI;

public class HBSettingsManager : MonoBehaviour
{
    [SerializeField]
    private GameObject settingsMenu;

    [SerializeField]
    private GameObject hudMenu;

    #region Input_Section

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

    #endregion


    #region Text_Manipulation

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

    #endregion


    #region Canvas

    [SerializeField]
    private GameObject[] buttons;

    [SerializeField]
    private Text errorText;

    #endregion

    public void ToggleSettingsMenu(bool state)
    {
        // false shows the HUD and hides settings; true does the reverse.
        if (!state)
        {
            hudMenu.SetActive(true);
            settingsMenu.SetActive(false);
        }
        else
        {
            hudMenu.SetActive(false);
            settingsMenu.SetActive(true);
        }
    }

    public void OnSubmitButton()
    {
        HBPuzzleManager puzzleManager = FindObjectOfType<HBPuzzleManager>();
        HBBoardManager boardManager = FindObjectOfType<HBBoardManager>();
        // A field that is not a whole number becomes "1" in the form itself, so the user sees the
        // value that is used.
        if (!int.TryParse(startXInput.text, out _)) startXInput.text = "1";
        if (!int.TryParse(startYInput.text, out _)) startYInput.text = "1";
        if (!int.TryParse(endXInput.text, out _)) endXInput.text = "1";
        if (!int.TryParse(endYInput.text, out _)) endYInput.text = "1";

        // Check Invalid Start Ending Input
        if (int.Parse(startXInput.text) == int.Parse(endXInput.text) && int.Parse(startYInput.text) == int.Parse(endYInput.text) && labelSlider.value != 1)
        {
            // A shared start and goal is allowed only with label 1, the top label of a freshly
            // spawned die.
            errorText.text = "Invalid Start and End.";
            return;
        }
        else
        {
            errorText.text = "";
        }

        foreach (GameObject button in buttons)
        {
            // These buttons show only when no spaces are blocked, the same case in which
            // AnimateGPS agrees to run.
            button.SetActive(boardManager.blockedSpaces.Count == 0);
        }

        // The rows slider becomes m, the board height, and the columns slider becomes n, the
        // width.
        puzzleManager.CreateGame((int) rowsSlider.value, (int) colsSlider.value, new Vector2Int(int.Parse(startXInput.text), int.Parse(startYInput.text)), new Vector2Int(int.Parse(endXInput.text), int.Parse(endYInput.text)), (int) labelSlider.value);
        
        ToggleSettingsMenu(false);
        // Clearing settingsOn lets the controller take keys again before the UI is shown.
        puzzleManager.UpdatePlayerSettings(false);
        puzzleManager.UI.SetActive(true);
    }

}
