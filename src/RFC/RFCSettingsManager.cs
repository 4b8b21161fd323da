/*
 * Applies the settings menu to a new game. OnSubmitButton reads board size, start, goal and goal
 * label from the menu widgets, checks them and starts the game through RFCPuzzleManager. It then
 * hides the menu and restores the HUD and player input. ToggleSettingsMenu shows either the HUD or
 * the settings menu, not both.
 */
using UnityEngine;
using UnityEngine.UI;

public class RFCSettingsManager : MonoBehaviour
{
    [SerializeField] private GameObject settingsMenu;
    [SerializeField] private GameObject hudMenu;

    [SerializeField] private Slider rowsSlider;
    [SerializeField] private int rowsMax;

    [SerializeField] private Slider colsSlider;
    [SerializeField] private int colsMax;

    [SerializeField] private InputField startXInput;
    [SerializeField] private InputField startYInput;

    [SerializeField] private InputField endXInput;
    [SerializeField] private InputField endYInput;

    [SerializeField] private Slider labelSlider;

    [SerializeField] private Text rowsText;
    [SerializeField] private Text colsText;
    [SerializeField] private Text labelText;

    [SerializeField]
    private InputField blockedSpacesText;
    [SerializeField]
    private InputField blockedSpacesCount;

    [SerializeField]
    GameObject[] buttons;

    [SerializeField]
    private Text errorText;


    public void ToggleSettingsMenu(bool state)
    {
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
        RFCPuzzleManager pm = FindObjectOfType<RFCPuzzleManager>();
        RFCBoardManager bm = FindObjectOfType<RFCBoardManager>();

        // Any coordinate that is not an integer becomes 1 before use.
        if (!int.TryParse(startXInput.text, out _))
            startXInput.text = "1";

        if (!int.TryParse(startYInput.text, out _))
            startYInput.text = "1";

        if (!int.TryParse(endXInput.text, out _))
            endXInput.text = "1";

        if (!int.TryParse(endYInput.text, out _))
            endYInput.text = "1";

        // Start and goal may coincide only with goal label 1; otherwise the error is shown and no
        // game starts.
        if(int.Parse(startXInput.text) == int.Parse(endXInput.text)
            && int.Parse(startYInput.text) == int.Parse(endYInput.text)
            && labelSlider.value != 1)
        {
            errorText.text = "Invalid Start and End.";
            return;
        }
        else
        {
            errorText.text = "";
        }

        // These buttons stay visible only while no spaces are blocked, matching AnimateGPS
        // refusing to run with blocked spaces.
        foreach (GameObject button in buttons)
        {
            button.SetActive(bm.blockedSpaces.Count == 0);
        }

        // The rows slider gives m (board height) and the columns slider gives n (width); slider
        // values are truncated to int.
        pm.CreateGame(
            (int)rowsSlider.value,
            (int)colsSlider.value,
            new Vector2Int(int.Parse(startXInput.text), int.Parse(startYInput.text)),
            new Vector2Int(int.Parse(endXInput.text), int.Parse(endYInput.text)),
            (int)labelSlider.value);
        ToggleSettingsMenu(false);
        pm.UpdatePlayerSettings(false);
        pm.UI.SetActive(true);

    }
}
