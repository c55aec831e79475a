// Does Unity's part for Ball Merge: builds the scene in code through the stand-in of stubs/, runs its
// frames, turns typed commands into mouse and button input, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class Game
{
    // The player settings' bundle identifier.
    public const string Identifier = "com.dradevia.ballmerge";
    /// <summary>
    /// Printed after every rejected command. quit is on the list because Program's input loop stops
    /// on it before Do is called; Do itself answers quit as unknown.
    /// </summary>
    public const string Commands = "start, drag X1 Y1 X2 Y2, wait S, watch, skip, adtest, quit";
    /// <summary>
    /// Entry i names colors[i] and matches BallColor.colorIndex i, so Screen can name a colour
    /// either by index or, through Name, by its exact value.
    /// </summary>
    static readonly string[] colorNames = { "red", "green", "blue", "yellow", "purple", "grey", "joker" };
    static readonly Color[] colors =
    {
        new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f), new Color(1f, 1f, 0f),
        new Color(0.5f, 0f, 1f), new Color(0.5f, 0.5f, 0.5f), new Color(1f, 0.5f, 0f)
    };

    // Paces the frames to the clock, as a player does: GameManager times its merges by the clock.
    public bool realTime;
    public readonly GameObject scripts;
    public readonly GameManager game;
    public readonly UImanager ui;
    public readonly TouchManager touch;
    public readonly adController ads;

    public Game(string dataPath)
    {
        // Resets the shared engine first, because every GameObject created below adds itself to
        // Engine.scene. Without this, a second Game would share the first one's objects and
        // coroutines.
        Engine.Clear();
        // Set before any script is added, because AddComponent on an object in the scene runs that
        // script's Awake at once, and Awake must already see these values.
        Application.identifier = Identifier;
        Application.persistentDataPath = dataPath;

        // 400 x 600 pixels over the board, 100 pixels a unit, centred on (x 0, z 1.5).
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 10f, 1.5f);
        // With pixelHeight 600 this gives 2 * 3 / 600 = 0.01 units a pixel, so screen point (300,
        // 560) reaches x 1, z 4.1.
        camera.AddComponent<Camera>().orthographicSize = 3f;
        // Layer 8 is the bit 1 << 8 = 256 that touch.lm selects. Physics.Raycast treats this
        // object as level ground at its y of 0.
        new GameObject("Ground") { layer = 8 };

        scripts = new GameObject("Scripts");
        // Each AddComponent runs the script's Awake at once, before the fields below are filled
        // in. Start runs only in the first Frame, after all of them are set.
        game = scripts.AddComponent<GameManager>();
        touch = scripts.AddComponent<TouchManager>();
        ui = scripts.AddComponent<UImanager>();
        scripts.AddComponent<BallPatternManager>();
        ads = scripts.AddComponent<adController>();
        SecurityManager security = new GameObject("Security").AddComponent<SecurityManager>();
        security.appIdentifier = Identifier;
        security.scriptsGameObject = scripts;

        float[] sizes = { 0.3f, 0.4f, 0.5f, 0.6f, 0.7f };
        // Sizes are diameters: the physics takes half of localScale.x as the radius, e.g. 0.15 for
        // 0.3. The joker ball is appended at index 5 with the smallest size.
        game.ballPrefabs = sizes.Select(size => BallPrefab("Ball " + size, size)).ToList();
        game.ballPrefabs.Add(BallPrefab("Joker Ball", sizes[0]));
        game.nonMergedBallPrefabs = BallPrefab("Grey Ball", sizes[0]);
        game.ballPositionsY = sizes.Select(size => size / 2f).ToList();
        game.BallColors = colors.Select((color, i) => new BallColor { colorIndex = i, color = color }).ToList();
        game.activeBalls = new List<Ball>();
        game.myMovesColors = new List<int>();
        game.firePointMaterial = new Material();
        game.mergeParticles = Enumerable.Range(0, 3).Select(i => new GameObject("Merge Particle").AddComponent<MergeParticle>()).ToList();

        touch.lm = new LayerMask { value = 1 << 8 };
        touch.fireTransform = new GameObject("Fire Point").transform;
        touch.fireTransform.position = new Vector3(0f, sizes[0] / 2f, -0.5f);
        touch.starterBall = new GameObject("Starter Ball").transform;
        touch.endBall = new GameObject("End Ball");
        touch.scaler = new GameObject("Aim Scaler").transform;

        ui.mainMenuPanel = new GameObject("Main Menu Panel");
        ui.extraBallPanel = new GameObject("Extra Ball Panel");
        ui.extraBallPanel.SetActive(false);
        ui.scoreTxt = Ui<Text>("Score");
        ui.scoreTxt.gameObject.AddComponent<Animation>();
        ui.myBallCOuntTxt = Ui<Text>("Ball Count");
        ui.bestScoreTxt = Ui<Text>("Best Score");
        ui.bestScoreTxt.transform.parent = new GameObject("Best Score Panel").transform;
        // Nesting the best score under the main menu panel makes its activeInHierarchy follow the
        // menu, and Screen reports that as shown or hidden.
        ui.bestScoreTxt.transform.parent.parent = ui.mainMenuPanel.transform;
        ui.bonuses = Enumerable.Range(0, 2).Select(i => Ui<Animation>("Bonus", false)).ToList();
        ui.bonuseBalls = Enumerable.Range(0, 2).Select(i => Ui<Animation>("Bonus Balls", false)).ToList();
        ui.audioSource = scripts.AddComponent<AudioSource>();
        ui.popSound = new AudioClip();
        ui.uiBalls = Enumerable.Range(0, 4).Select(i => Ui<Image>("UI Ball")).ToList();
        for (int i = 0; i < 4; i++)
            ui.uiBalls[i].transform.position = new Vector3(300f - 40f * i, 560f, 0f);
        ui.multimergeTextVal = Ui<Text>("Multimerge Value", false);
        ui.multimergeTextFixed = Ui<Text>("Multimerge", false);
    }

    static GameObject BallPrefab(string name, float size)
    {
        // Built as a prefab, so it stays out of the scene and gets no messages or physics.
        // Instantiate puts copies into the scene.
        GameObject ball = new GameObject(name, true) { tag = "balls" };
        ball.transform.localScale = Vector3.one * size;
        ball.AddComponent<MeshRenderer>();
        Rigidbody body = ball.AddComponent<Rigidbody>();
        // Physics.Step skips kinematic bodies until a script clears this flag. With drag 3, each
        // 0.005 s sub-step keeps 1 - 3 * 0.005 = 98.5% of the velocity.
        body.isKinematic = true;
        body.drag = 3f;
        ball.AddComponent<Ball>();
        return ball;
    }

    static T Ui<T>(string name, bool active = true) where T : Component, new()
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    public void Frame()
    {
        Engine.Frame();
        // The sleep is a full frame length added on top of the time the frame itself took.
        if (realTime)
            Thread.Sleep((int)(Time.deltaTime * 1000f));
    }

    public void Wait(float seconds)
    {
        // The frame count is seconds / 0.02, rounded to nearest with ties to even: 1.5 s gives 75
        // frames and 0.01 s gives 0. The loop stops early once the application quits.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Engine.quitting; i++)
            Frame();
    }

    // Pressed at one screen point, moved to the other over ten frames, released.
    public void Drag(float x1, float y1, float x2, float y2)
    {
        // The first held frame is at (x1, y1), which makes GetMouseButtonDown true. Eleven held
        // frames each step a tenth of the way, ending at (x2, y2).
        Input.mouseHeld = true;
        for (int i = 0; i <= 10; i++)
        {
            Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / 10f, y1 + (y2 - y1) * i / 10f, 0f);
            Frame();
        }
        // The release frame keeps the last position, so GetMouseButtonUp is seen at (x2, y2).
        Input.mouseHeld = false;
        Frame();
    }

    // Runs one typed command and answers with the screen, or says what is wrong and changes nothing.
    public string Do(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        List<float> numbers = new List<float>();
        foreach (string word in words.Skip(1))
            if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
                numbers.Add(number);
        // A command counts only when every later word parses as an invariant-culture number, with
        // '.' as the decimal point. So 'drag 1 2 x 4', 'start now' and an empty line all get the
        // unknown-command reply.
        string command = words.Length > 0 && numbers.Count == words.Length - 1 ? words[0] : "";
        if (command == "start" && numbers.Count == 0)
            return Press(ui.mainMenuPanel, ui.StartGame);
        if (command == "watch" && numbers.Count == 0)
            return Press(ui.extraBallPanel, ads.ShowIncentivizedAdForExtraBalls);
        if (command == "skip" && numbers.Count == 0)
            return Press(ui.extraBallPanel, ui.skipButtonPressed);
        if (command == "adtest" && numbers.Count == 0)
            return Press(ui.mainMenuPanel, ads.TestHeyzap);
        if (command == "drag" && numbers.Count == 4)
            Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
        else if (command == "wait" && numbers.Count == 1 && numbers[0] >= 0f)
            Wait(numbers[0]);
        else
            return "unknown command '" + line + "': " + Commands;
        return Screen();
    }

    string Press(GameObject panel, Action button)
    {
        // activeInHierarchy also treats a panel as hidden when a parent is inactive; the button's
        // method is then not called.
        if (!panel.activeInHierarchy)
            return "that button is not on the screen";
        button();
        return Screen();
    }

    string Name(Color color)
    {
        int index = Array.IndexOf(colors, color);
        return index < 0 ? "-" : colorNames[index];
    }

    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // The extra-ball panel takes precedence over the menu; with neither active, the screen is
        // the game.
        string panel = ui.extraBallPanel.activeInHierarchy ? "extra balls" : ui.mainMenuPanel.activeInHierarchy ? "menu" : "game";
        string best = ui.bestScoreTxt.gameObject.activeInHierarchy ? "shown" : "hidden";
        string multimerge = ui.multimergeTextVal.gameObject.activeSelf ? " " + ui.multimergeTextVal.text : "";
        string bonus = ui.bonuses.Any(anim => anim.gameObject.activeSelf) ? " bonus!" : "";
        screen.AppendLine("[" + panel + "] score " + ui.scoreTxt.text + multimerge + bonus + " | best " + ui.bestScoreTxt.text + " (" + best + ")");
        // Shows '-' when the fire point is inactive or its colour is none of the seven in colors.
        string fire = touch.fireTransform.gameObject.activeSelf ? Name(game.firePointMaterial.color) : "-";
        string next = string.Join(" ", ui.uiBalls.Where(image => image.enabled).Select(image => Name(image.color)));
        screen.AppendLine("fire " + fire + " | next " + next + " " + ui.myBallCOuntTxt.text);
        // Each ball's colorIndex must lie within the seven colorNames. Positions are printed as x
        // and z, the board plane seen by the top-down camera.
        foreach (Ball ball in game.activeBalls)
            screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "ball {0} {1} at ({2:0.00}, {3:0.00})",
                colorNames[ball._ballColor.colorIndex], ball._value, ball.transform.position.x, ball.transform.position.z));
        return screen.ToString().TrimEnd();
    }
}
