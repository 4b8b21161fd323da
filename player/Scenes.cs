// The build's scenes, made in code as the Unity editor's scene files would hold them (those are not written): one
// GameObject a manager, each serialized field filled as the scene fills it, each UI object named after the field it
// fills. Art is blank; prefabs wait under the inactive "Prefabs" object.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        // The numbers are the build indices that SceneManager.LoadScene takes. The delegate runs
        // anew on every load, so each load builds fresh objects.
        Engine.RegisterScene(0, Puzzle);
        Engine.RegisterScene(1, Tour<RFCBoardManager, RFCDieManager, RFCHUDManager, RFCPuzzleManager, RFCSettingsManager, RFCAudioManager, RFCSceneLoading>);
        Engine.RegisterScene(2, Tour<HBBoardManager, HBDieManager, HBHUDManager, HBPuzzleManager, HBSettingsManager, HBAudioManager, HBSceneLoading>);
    }

    private static void Puzzle()
    {
        (BoardManager board, DieManager die, HUDManager hudManager, GameObject hud) = Common<BoardManager, DieManager, HUDManager>();
        // Program.Screen finds this object by the name "UI" and lists its active children, so with
        // nothing hidden it prints "UI: AnimateGPS, AnimateGPSFromSpot, ColorPath".
        GameObject ui = Make("UI", null, true);
        GameObject[] buttons = { Make("AnimateGPS", ui, true), Make("AnimateGPSFromSpot", ui, true), Make("ColorPath", ui, true) };
        // Made inactive, so neither it nor the texts under it are found by Find or
        // FindObjectsOfType. Screen shows solnText and recText only once something activates it.
        GameObject endScreen = Make("EndScreen", null, false);
        PuzzleManager puzzleManager = Add<PuzzleManager>("PuzzleManager", null);
        // Each name must match an instance field declared on PuzzleManager itself, and each value
        // must be of that field's type; see Fill.
        Fill(puzzleManager, ("dieManager", die), ("boardManager", board), ("hudManager", hudManager), ("endScreen", endScreen), ("UI", ui), ("HUD", hud));
        Fill(puzzleManager, UI<Text>(endScreen, "solnText", "recText"));
        // Rows 10, columns 10, label 4 and a maximum of 20 for both rows and columns; the three
        // GPS buttons go to the settings manager.
        GameObject menu = Settings<SettingsManager>(hud, 10, 10, 4, 20, buttons);
        List<Material> skies = Enumerable.Range(0, 4).Select(i => new Material { name = $"Sky {i}" }).ToList();
        // The dropdown sits under the hidden settings menu, so the player's "type dropdown 2"
        // finds nothing until that menu is active.
        Fill(Add<SkyboxChanger>("SkyboxChanger", null), ("skies", skies), ("dropdown", Add<Dropdown>("dropdown", menu)));
        Add<SceneLoading>("SceneLoading", null);
    }

    // The RFC and HB tours: the same scene with each one's classes.
    private static void Tour<TBoard, TDie, THUD, TPuzzle, TSettings, TAudio, TLoading>()
        where TBoard : Component, new()
        where TDie : Component, new()
        where THUD : Component, new()
        where TPuzzle : Component, new()
        where TSettings : Component, new()
        where TAudio : Component, new()
        where TLoading : Component, new()
    {
        (TBoard board, TDie die, _, GameObject hud) = Common<TBoard, TDie, THUD>();
        GameObject ui = Make("UI", null, true);
        GameObject animateGPS = Make("AnimateGPS", ui, true);
        Make("ResetGame", ui, true);
        GameObject endScreen = Make("EndScreen", null, false);
        // Named after the class, as in RFCPuzzleManager; the player's click finds it by type, not
        // by name.
        TPuzzle puzzleManager = Add<TPuzzle>(typeof(TPuzzle).Name, null);
        // Unlike the puzzle scene, no HUD manager or HUD object is handed to the tours' puzzle
        // managers.
        Fill(puzzleManager, ("dieManager", die), ("boardManager", board), ("endScreen", endScreen), ("UI", ui));
        Fill(puzzleManager, UI<Text>(endScreen, "solnText"));
        // Eight rows, eight columns, label 1 and a maximum of 8. AnimateGPS is the only button
        // handed over; ResetGame is not.
        Settings<TSettings>(hud, 8, 8, 1, 8, new[] { animateGPS });
        // The sound object is named "wrong", so playing it prints "sound: wrong".
        Fill(Add<TAudio>(typeof(TAudio).Name, null), ("wrong", Add<AudioSource>("wrong", null)));
        Add<TLoading>(typeof(TLoading).Name, null);
    }

    // Cameras, prefabs, board, die and HUD, as every scene has them.
    private static (TBoard, TDie, THUD, GameObject) Common<TBoard, TDie, THUD>()
        where TBoard : Component, new()
        where TDie : Component, new()
        where THUD : Component, new()
    {
        Camera main = Add<Camera>("Main Camera", null);
        // Both cameras start enabled. Screen reports the first enabled one in scene order, which
        // is Main Camera unless a script disables it.
        Camera secondary = Add<Camera>("Secondary Camera", null);
        Fill(Add<CameraController>("CameraController", null), ("main", main), ("secondary", secondary), ("offset", new Vector3(0, 5, -5)));
        // Inactive, so the prefabs under it are never updated or shown. Instantiate copies
        // activeSelf, and Space's own flag is true, so a copy made as a root is active.
        GameObject prefabs = Make("Prefabs", null, false);
        GameObject space = Add<Renderer>("Space", prefabs).gameObject;
        // The label starts disabled; Program.Board lists a tile's sprite only while its label is
        // enabled.
        Add<SpriteRenderer>("Label", space).enabled = false;
        // Six sprites named "1" to "6".
        List<Sprite> labelSprites = Enumerable.Range(1, 6).Select(i => new Sprite { name = $"{i}" }).ToList();
        TBoard board = Add<TBoard>(typeof(TBoard).Name, null);
        Fill(board, ("spacePrefab", space), ("borderPrefab", Add<Renderer>("Border", prefabs).gameObject), ("labelSprites", labelSprites), ("blockedSpaces", new List<Vector2Int>()));
        TDie die = Add<TDie>(typeof(TDie).Name, null);
        Fill(die, ("diePrefab", Add<Renderer>("Cube", prefabs).gameObject));
        GameObject hud = Make("HUD", null, true);
        THUD hudManager = Add<THUD>(typeof(THUD).Name, null);
        // These texts sit under the active HUD, so Screen prints each one as its name followed by
        // its text.
        Fill(hudManager, UI<Text>(hud, "currentPosnText", "currentGPSText", "endPosnText", "endLabelText"));
        return (board, die, hudManager, hud);
    }

    // The settings menu, hidden, with the sliders at the scene's values; gives the menu.
    private static GameObject Settings<T>(GameObject hud, int rows, int cols, int label, int max, GameObject[] buttons) where T : Component, new()
    {
        GameObject menu = Make("SettingsMenu", null, false);
        T settings = Add<T>(typeof(T).Name, null);
        // Both maxima take the one value max.
        Fill(settings, ("settingsMenu", menu), ("hudMenu", hud), ("rowsMax", max), ("colsMax", max), ("buttons", buttons));
        Fill(settings, ("rowsSlider", Slider(menu, "rowsSlider", rows)), ("colsSlider", Slider(menu, "colsSlider", cols)), ("labelSlider", Slider(menu, "labelSlider", label)));
        Fill(settings, UI<InputField>(menu, "startXInput", "startYInput", "endXInput", "endYInput", "blockedSpacesText", "blockedSpacesCount"));
        Fill(settings, UI<Text>(menu, "rowsText", "colsText", "labelText", "errorText"));
        return menu;
    }

    private static Slider Slider(GameObject menu, string name, int value)
    {
        Slider slider = Add<Slider>(name, menu);
        // The stub slider keeps the value as given, with no range applied.
        slider.value = value;
        return slider;
    }

    // One object a name under the parent, each with a T; gives them as the fields of that name.
    private static (string, object)[] UI<T>(GameObject parent, params string[] names) where T : Component, new()
    {
        // Each name is both the object's name and the field it fills; the cast to object gives the
        // tuple type that Fill takes.
        return names.Select(name => (name, (object)Add<T>(name, parent))).ToArray();
    }

    private static GameObject Make(string name, GameObject parent, bool active)
    {
        GameObject gameObject = new GameObject(name);
        // A null parent leaves the object a root: the Transform.parent setter takes it out of the
        // roots and puts it back at the end.
        gameObject.transform.parent = parent?.transform;
        gameObject.SetActive(active);
        return gameObject;
    }

    private static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        // Each component gets an active object of its own under the given parent.
        return Make(name, parent, true).AddComponent<T>();
    }

    private static void Fill(Component component, params (string field, object value)[] fields)
    {
        foreach ((string field, object value) in fields)
        {
            // GetField searches the component's runtime type for public and non-public instance
            // fields, so a private field of a base class is not found. A wrong name gives null,
            // and SetValue then throws. A value not assignable to the field's type throws
            // ArgumentException.
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
    }
}
