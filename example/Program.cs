// The start: plays the Unity engine's part for one level. It builds the scene that the editor
// would have held, runs its frames and hands it typed keys, button clicks and game events.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs one level of the game from the console. Main loads the level given as the first argument,
/// or level 1, then reads one command per line and prints a line of what is visible. Load registers
/// Scene as the engine's builder, so each level load, including one a script asks for, rebuilds the
/// objects and resets the static master and screen fields that Command, Show and the tests read.
/// Command turns a line into elapsed time, a key press, a script message or an int setting. The
/// loop ends on quit, at end of input, or when a level without a scene here loads.
/// </summary>
public static class Program
{
    /// <summary>
    /// Frame length in seconds. Command turns typed seconds into whole frames of this size.
    /// </summary>
    const float Step = 1f / 30;
    public static GameMaster master;
    public static FunctionScript screen;
    static GameObject[] shown;

    public static void Main(string[] args)
    {
        Load(args.Length > 0 ? int.Parse(args[0]) : 1);
        // One frame runs before the first Show, so the first line reflects the level after its
        // scripts have run once.
        Engine.Frame(Step);
        Show();
        for (string line; !Application.quitting && (line = Console.ReadLine()) != null;)
        {
            Command(line.Trim());
            // Scene builds nothing outside levels 1 to 4, so there would be no current objects to
            // show.
            if (Application.loadedLevel < 1 || Application.loadedLevel > 4)
            {
                Console.WriteLine(Application.loadedLevelName + " loaded: its scripts are not part of this project");
                return;
            }
            Show();
        }
    }

    // Loads a level of the build's scene list, as the engine does at start.
    public static void Load(int level)
    {
        // Index 0 is the menu and index 5 is the description page. Scene builds only indices 1 to
        // 4.
        Application.scenes = new[] { "MainMenu", "Level1", "Level2", "Level3", "Level4", "LevelDescription" };
        Engine.Build = Scene;
        Engine.Load(level);
    }

    // The level's scene, with just the objects, tags and links that the scripts use.
    static void Scene(int level)
    {
        if (level < 1 || level > 4) return;
        var gameMaster = new GameObject("GameMaster") { tag = "GameMaster" };
        gameMaster.AddComponent<AudioSource>();
        master = gameMaster.AddComponent<GameMaster>();
        master.blood = Hidden("Blood");
        master.blood.tag = "Blood";
        // Each AudioClip field gets a clip named after the field, so a played sound shows in the
        // output under that name, such as playerDeathSound.
        foreach (var clip in typeof(GameMaster).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            clip.SetValue(master, new AudioClip { name = clip.Name });
        new GameObject("TruckSpawnPoint1") { tag = "TruckSpawnPoint1" }.transform.position = new Vector3(-4, 0, 30);
        var spawnPoint2 = new GameObject("TruckSpawnPoint2") { tag = "TruckSpawnPoint2" }.transform;
        spawnPoint2.position = new Vector3(4, 0, 30);
        // The quaternion (0, 1, 0, 0) is a half turn about the y axis, so the second spawn point
        // faces opposite to the first.
        spawnPoint2.rotation = new Quaternion(0, 1, 0, 0);

        screen = new GameObject("UI Root").AddComponent<FunctionScript>();
        screen.gamePanel = new GameObject("gamePanel");
        screen.pausePanel = Hidden("pausePanel");
        screen.completePanel = Hidden("completePanel");
        screen.failPanel = Hidden("failPanel");
        screen.controls = new GameObject("controls");
        screen.next = new GameObject("next");
        screen.TimeLabel = new GameObject("TimeLabel");
        screen.TimeLabel.AddComponent<UILabel>();
        screen.healthBar = new GameObject("healthBar");
        screen.healthBar.AddComponent<UISprite>();
        // Show lists these objects in this order while they are active.
        shown = new[] { screen.gamePanel, screen.pausePanel, screen.completePanel, screen.failPanel, screen.controls, screen.next, master.blood };
    }

    static GameObject Hidden(string name)
    {
        var hidden = new GameObject(name);
        hidden.SetActive(false);
        return hidden;
    }

    static void Command(string line)
    {
        string[] pair = line.Split('=');
        // Only a parameterless method declared on the script's own class matches, not one
        // inherited from a base class. The screen is tried first, so a name that both declare goes
        // to the screen.
        var script = new MonoBehaviour[] { screen, master }.FirstOrDefault(b =>
            b.GetType().GetMethod(line, Type.EmptyTypes)?.DeclaringType == b.GetType());
        if (float.TryParse(line, out float seconds))
        {
            for (int frame = (int)Math.Round(seconds / Step); frame > 0; frame--) Engine.Frame(Step);
            return;
        }
        if (Enum.TryParse(line, out KeyCode key))
            Input.Press(key);
        else if (script != null)
            Engine.Send(script, line);
        else if (pair.Length == 2 && int.TryParse(pair[1], out int value))
        {
            var field = typeof(GameMaster).GetField(pair[0]);
            if (field != null && field.FieldType == typeof(int)) field.SetValue(master, value);
            else PlayerPrefs.SetInt(pair[0], value);
        }
        else
        {
            Console.WriteLine("No such key, button or event: " + line);
            // An unknown line advances no frame.
            return;
        }
        // Each accepted command is followed by one frame, so the scripts react before Show runs.
        Engine.Frame(Step);
    }

    // One line of what the screen shows.
    static void Show()
    {
        // Spawned objects are found by their (Clone) suffix and printed with their position. Fixed
        // objects print only their name, and inactive ones are left out.
        var objects = shown.Concat(Engine.scene.Where(g => g.name.EndsWith("(Clone)"))).Where(g => g.activeSelf)
            .Select(g => g.name.EndsWith("(Clone)") ? g.name + " at " + g.transform.position : g.name);
        Console.WriteLine("time " + screen.TimeLabel.GetComponent<UILabel>().text + " | health " + screen.healthBar.GetComponent<UISprite>().width
            + " | timeScale " + Time.timeScale + " | " + string.Join(", ", objects));
    }
}
