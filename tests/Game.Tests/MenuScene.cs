using System;
using System.IO;
using System.Reflection;
using Fenrirex.Steredenn;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Shared builder for menu and input tests. The constructor resets the engine and boots the save (examples/Host's
/// boot scene, on an empty data folder). Load builds a scene as the menu scenes hold it: the input object
/// (InControlManager, InputManagerScript, PlayerManagerScript, kept across loads) and the UI root (UICamera,
/// InControlNGUI), plus what the test adds. Button, Panel and Prompt are called inside Load's build, so that their
/// fields are set before Awake, as a scene's are. Keys are pressed through UnityEngine.Engine.
/// </summary>
public class MenuScene : IDisposable
{
    public readonly string DataPath = Directory.CreateTempSubdirectory("game-data").FullName;

    public InputManagerScript InputScript { get; private set; }

    public GameObject UIRoot { get; private set; }

    public MenuScene()
    {
        Engine.Reset();
        // Statics that outlive a scene (and so a test).
        InControlNGUI.BlockAllInputs = false;
        PlayerManagerScript.LockUpdate = false;
        UICamera.selectedObject = null;
        Boot(DataPath);
    }

    /// <summary>Runs examples/Host's boot scene on the data folder until the save is loaded.</summary>
    public static void Boot(string dataPath)
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);

        bool loaded = false;
        Action onLoad = () => loaded = true;
        GameSaveHandler.OnLoadComplete += onLoad;
        Engine.RegisterScene("Boot", Program.BuildBootScene);
        SceneManager.LoadScene("Boot");
        for (int frame = 0; frame < 60 && !loaded; frame++)
        {
            Engine.Frame(1f / 60f);
        }
        GameSaveHandler.OnLoadComplete -= onLoad;
        Assert.True(loaded);
    }

    /// <summary>The game started again on the same data folder: the engine reset, the save booted anew, a new input object.</summary>
    public void Restart()
    {
        Engine.Reset();
        InputScript = null;
        Boot(DataPath);
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        Directory.Delete(DataPath, true);
    }

    /// <summary>Loads the named scene: the input object (once), the UI root, then what build adds; runs one frame.</summary>
    public void Load(string sceneName, Action build = null)
    {
        Engine.RegisterScene(sceneName, () =>
        {
            if (InputScript == null)
            {
                var input = new GameObject("InControl");
                var manager = input.AddComponent<InControlManager>();
                InputScript = input.AddComponent<InputManagerScript>();
                InputScript.incontrolManager = manager;
                InputScript.touchManager = input.AddComponent<TouchManager>();
            }
            new GameObject("PlayerManager").AddComponent<PlayerManagerScript>();
            UIRoot = new GameObject("UI Root");
            UIRoot.AddComponent<UICamera>();
            UIRoot.AddComponent<InControlNGUI>();
            build?.Invoke();
        });
        SceneManager.LoadScene(sceneName);
        Engine.Frame(1f / 60f);
    }

    /// <summary>A navigable button under the UI root, counting its clicks in clicks[0].</summary>
    public NavigationWidget Button(string name, int[] clicks = null, bool startSelected = false)
    {
        var go = new GameObject(name);
        go.transform.parent = UIRoot.transform;
        var button = go.AddComponent<UIButton>();
        if (clicks != null)
        {
            button.onClick.Add(new EventDelegate(() => clicks[0]++));
        }
        var nav = go.AddComponent<NavigationWidget>();
        nav.startSelected = startSelected;
        return nav;
    }

    /// <summary>
    /// A panel as its prefab holds it: every null public field that is an NGUI widget or a ButtonPadWidget gets a
    /// child object holding one.
    /// </summary>
    public T Panel<T>(string name) where T : MonoBehaviour
    {
        return Panel<T>(name, UIRoot.transform);
    }

    public static T Panel<T>(string name, Transform parent) where T : MonoBehaviour
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        T panel = go.AddComponent<T>();
        foreach (FieldInfo field in typeof(T).GetFields())
        {
            Type type = field.FieldType;
            if (field.GetValue(panel) == null && (typeof(UIRect).IsAssignableFrom(type) || typeof(ButtonPadWidget).IsAssignableFrom(type)))
            {
                var child = new GameObject(field.Name);
                child.transform.parent = go.transform;
                if (!typeof(UIWidget).IsAssignableFrom(type))
                {
                    child.AddComponent<UIWidget>();
                }
                field.SetValue(panel, AddComponent.MakeGenericMethod(type).Invoke(child, null));
            }
        }
        return panel;
    }

    /// <summary>The overlay panels share: three layers fading in and out in 0.3 s.</summary>
    public static OverlayPanel Overlay(Transform parent)
    {
        var overlay = Panel<OverlayPanel>("Overlay", parent);
        UITweener Layer(string name)
        {
            var layer = new GameObject(name);
            layer.transform.parent = overlay.transform;
            layer.AddComponent<UIWidget>();
            var tween = layer.AddComponent<TweenAlpha>();
            tween.duration = 0.3f;
            return tween;
        }
        overlay.blackOverlayTween = Layer("Black");
        overlay.goldenOverlayTween = Layer("Golden");
        overlay.gridOverlayTween = Layer("Grid");
        overlay.blackOverlay = overlay.blackOverlayTween.gameObject;
        overlay.goldenOverlay = overlay.goldenOverlayTween.gameObject;
        overlay.gridOverlay = overlay.gridOverlayTween.gameObject;
        return overlay;
    }

    /// <summary>A score line as the prefabs hold it.</summary>
    public static ScoreLineWidget Line(GameObject parent, string name)
    {
        var line = PlayerScene.Child<ScoreLineWidget>(parent, name);
        line.rank = PlayerScene.Child<UILabel>(line.gameObject, "Rank");
        line.player = PlayerScene.Child<UILabel>(line.gameObject, "Player");
        line.points = PlayerScene.Child<UILabel>(line.gameObject, "Points");
        line.avatar = PlayerScene.Child<UI2DSprite>(line.gameObject, "Avatar");
        line.selector = PlayerScene.Child<UISprite>(line.gameObject, "Selector");
        return line;
    }

    /// <summary>The score panel's prefab, inactive: its pads and labels, a ScoreWidget over a ScoreTableWidget and its line model.</summary>
    public static ScorePanel ScorePanel(Transform parent)
    {
        var panel = Panel<ScorePanel>("Scores", parent);
        panel.tableView.gameObject.AddComponent<TweenPosition>();
        var table = PlayerScene.Child<ScoreTableWidget>(panel.tableView.gameObject, "Table");
        table.spaceBetweenLines = 40;
        table.lineModel = Line(table.gameObject, "Line").gameObject;
        panel.scoreWidget = table.gameObject.AddComponent<ScoreWidget>();
        panel.scoreWidget.lines = table;
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>The daily panel's prefab, inactive: its pads and labels, the line model and the line under the top ten.</summary>
    public static DailyRunPanel DailyPanel(Transform parent)
    {
        var panel = Panel<DailyRunPanel>("Daily", parent);
        panel.tableView.gameObject.AddComponent<TweenPosition>();
        panel.linesContainer = new GameObject("Lines");
        panel.linesContainer.transform.parent = panel.tableView.transform;
        panel.lineModel = Line(panel.linesContainer, "Line").gameObject;
        panel.currentPlayer = Line(panel.tableView.gameObject, "Current player");
        panel.gameObject.SetActive(false);
        return panel;
    }

    static readonly MethodInfo AddComponent = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

    /// <summary>A DynamicButton prompt for the action: a key background sprite with the icon and label models.</summary>
    public DynamicButton Prompt(DynamicButton.ActionButton action, bool useGameMapping)
    {
        var go = new GameObject("Prompt " + action);
        go.transform.parent = UIRoot.transform;
        go.AddComponent<UISprite>();
        var prompt = go.AddComponent<DynamicButton>();
        prompt.action = action;
        prompt.useGameMapping = useGameMapping;
        prompt.spriteModel = Engine.Prefab(new GameObject("Icon")).AddComponent<UISprite>();
        prompt.labelModel = Engine.Prefab(new GameObject("Key")).AddComponent<UILabel>();
        return prompt;
    }

    /// <summary>The first button of a pad (Action1 on PadA, Action2 on PadA + 1, ...).</summary>
    public const KeyCode PadA = (KeyCode)330;

    /// <summary>Attaches a pad of that name; its face buttons are read from the keys PadA to PadA + 3, its bumpers and triggers (left, right) from PadA + 4 to PadA + 7.</summary>
    public static InputDevice AttachPad(string name)
    {
        var pad = new UnityInputDevice(new PadProfile(name));
        InputManager.AttachDevice(pad);
        return pad;
    }

    class PadProfile : CustomInputDeviceProfile
    {
        public PadProfile(string name)
        {
            Name = name;
            ButtonMappings = new[]
            {
                new InputControlMapping { Target = InputControlType.Action1, Source = KeyCodeButton(PadA) },
                new InputControlMapping { Target = InputControlType.Action2, Source = KeyCodeButton(PadA + 1) },
                new InputControlMapping { Target = InputControlType.Action3, Source = KeyCodeButton(PadA + 2) },
                new InputControlMapping { Target = InputControlType.Action4, Source = KeyCodeButton(PadA + 3) },
                new InputControlMapping { Target = InputControlType.LeftBumper, Source = KeyCodeButton(PadA + 4) },
                new InputControlMapping { Target = InputControlType.RightBumper, Source = KeyCodeButton(PadA + 5) },
                new InputControlMapping { Target = InputControlType.LeftTrigger, Source = KeyCodeButton(PadA + 6) },
                new InputControlMapping { Target = InputControlType.RightTrigger, Source = KeyCodeButton(PadA + 7) }
            };
        }
    }

    /// <summary>One frame with the key down, then one with it released.</summary>
    public static void Press(KeyCode key)
    {
        Engine.PressKey(key);
        Engine.Frame(1f / 60f);
        Engine.ReleaseKey(key);
        Engine.Frame(1f / 60f);
    }
}
