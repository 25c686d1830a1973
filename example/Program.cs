// The start does the engine's part: Scene builds the game's scene, wired as the inspector does,
// with blank placeholder sprites and sounds; then commands, one a line, each with a frame after it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// Prints the state of the loaded scene, then reads standard input to its end, running each line as
// one command and printing the state after it. A command that throws, such as an unknown first
// word, a button name that was never built or a missing number, only has its message written to
// standard error, and the state is still printed. Scene holds the built objects, so command can
// tap buttons by name and state can read the modes' fields directly.
var scene = new Scene();
Console.WriteLine(scene.state());
for (string line; (line = Console.ReadLine()) != null;)
{
    try
    {
        scene.command(line);
    }
    catch (Exception e)
    {
        Console.Error.WriteLine(e.Message);
    }
    Console.WriteLine(scene.state());
}

public class Scene
{
    public Game game;
    public GameMode gameMode;
    public DrinkMode drinkMode;
    public Text title;
    public readonly Dictionary<string, Button> buttons = new();
    public readonly List<AudioSource> sounds = new();

    // Loads the scene in place of the previous one and runs its first frame. Numbers are read and
    // written the same whatever the system's language.
    public Scene()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.load(build);
        // Engine.load leaves every new component waiting for Start, and this first frame of 1/60 s
        // runs them, so the first printed state already shows the started scene. Each new Scene
        // also destroys the previous scene's root objects, which the tests rely on when they load
        // again.
        Engine.frame(1 / 60f);
    }

    void build()
    {
        var root = child("Game", null);
        game = root.gameObject.AddComponent<Game>();
        game.ui = root.gameObject.AddComponent<UI>();
        game.preferences = root.gameObject.AddComponent<VSharedPreferences>();
        game.rxPopup = root.gameObject.AddComponent<RxPopup>();
        game.openItemList = new() { false, false, false, false };
        // The order fixes the indexes taken below: 0 xray and 1 repeat go to VSound, 2 click goes
        // to the x-ray mode, 3 to 6 (pour0 to pour3) and 7 to 10 (fill0 to fill3) go to the drink
        // mode. Each clip is named like its object, so a lookup by clip name agrees with state's
        // list of playing sources by object name.
        foreach (var name in "xray repeat click pour0 pour1 pour2 pour3 fill0 fill1 fill2 fill3".Split(' '))
        {
            var source = add<AudioSource>(name, root);
            source.clip = new AudioClip(name);
            sounds.Add(source);
        }
        root.gameObject.AddComponent<VSound>().soundList = sounds.GetRange(0, 2);

        title = add<Text>("title", root);
        title.text = "Choose an item";
        title.gameObject.AddComponent<LocalizeText>().text_ru = "ВыбериNEWLINEпредмет";
        game.ui.itemButtonList = Enumerable.Range(0, 4).Select(i => button("item" + i, root)).ToList();
        // The shaped-button test relies on this component to refuse taps over transparent pixels
        // of an item's sprite.
        game.ui.itemButtonList.ForEach(b => b.gameObject.AddComponent<CustomShapeButton>());
        var xray = child("XRay", root).gameObject;
        var drink = child("Drink", root).gameObject;
        // Activating a mode's object after the load runs its components' OnEnable, and back runs
        // their OnDisable.
        button("openXRay", root).onClick.AddListener(() => xray.SetActive(true));
        button("openDrink", root).onClick.AddListener(() => drink.SetActive(true));

        gameMode = game.gameMode = xray.AddComponent<GameMode>();
        gameMode.game = game;
        gameMode.shotBtn = button("shot", xray.transform);
        gameMode.switchBtn = button("switch", xray.transform);
        gameMode.restartBtn = button("restart", xray.transform);
        gameMode.konturSpriteList = sprites(4);
        gameMode.konturFillSpriteList = Enumerable.Range(0, 4).Select(_ => new itemOnSP { spList = sprites(2) }).ToList();
        gameMode.konturImage = add<Image>("kontur", xray.transform);
        gameMode.maskRect = (RectTransform)child("mask", xray.transform);
        gameMode.konturFillImage = add<Image>("konturFill", gameMode.maskRect);
        gameMode.webCamera = add<WebCamera>("camera", xray.transform);
        gameMode.webCamera.rawImage = gameMode.webCamera.gameObject.AddComponent<RawImage>();
        gameMode.clickSnd = sounds[2];
        // The object is deactivated while loading, so no OnDisable runs, and the mode's components
        // first awake when its button is tapped.
        xray.SetActive(false);

        drinkMode = drink.AddComponent<DrinkMode>();
        drinkMode.game = game;
        drinkMode.outSoundList = sounds.GetRange(3, 4);
        drinkMode.inSoundList = sounds.GetRange(7, 4);
        drinkMode.fonList = sprites(4);
        drinkMode.penaMass = Enumerable.Range(0, 3).Select(_ => new DrinkMode.SpriteMass { listSprite = sprites(4) }).ToList();
        drinkMode.fonImage = add<Image>("fon", drink.transform);
        drinkMode.maskTrans = (RectTransform)child("glass", drink.transform);
        drinkMode.penaImage = add<Image>("pena", drinkMode.maskTrans);
        drinkMode.textShake = add<Text>("shake", drink.transform);
        drinkMode.textShake.text = "Shake the phone!";
        drinkMode.fruitBodyList = new();
        // Prefabs are assets: kept under an inactive holder, out of the scene's reach.
        var prefabs = child("prefabs", null);
        prefabs.gameObject.SetActive(false);
        drinkMode.fruitList = Enumerable.Range(0, 4).Select(i => new DrinkMode.FruitM
        {
            frutList = Enumerable.Range(0, 2).Select(k => add<Rigidbody2D>("fruit" + i + k, prefabs).gameObject).ToList()
        }).ToList();
        drinkMode.accelV3 = new Vector3ReactiveProperty();
        drinkMode.fillValue = new FloatReactiveProperty();
        drinkMode.isEmpty = new BoolReactiveProperty();
        drink.SetActive(false);

        button("back", root).onClick.AddListener(() => { xray.SetActive(false); drink.SetActive(false); });
    }

    static Transform child(string name, Transform parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        return g.transform;
    }

    static T add<T>(string name, Transform parent) where T : Component, new() => child(name, parent).gameObject.AddComponent<T>();

    static List<Sprite> sprites(int count) =>
        Enumerable.Range(0, count).Select(_ => new Sprite { texture = new Texture2D(4, 4), textureRect = new Rect(0, 0, 4, 4) }).ToList();

    Button button(string name, Transform parent)
    {
        var b = add<Button>(name, parent);
        b.gameObject.AddComponent<Image>().sprite = sprites(1)[0];
        // Buttons are laid out five to a row, 140 px apart from (60, 60), in the order they are
        // made. For example, the seventh button, shot, is placed when Count is 6 and sits at (200,
        // 200). Each button is 100 px square around its point, so neighbours never overlap, and a
        // tap at a button's position can only hit that button.
        b.transform.position = new Vector3(60 + buttons.Count % 5 * 140, 60 + buttons.Count / 5 * 140, 0);
        return buttons[name] = b;
    }

    public void command(string line)
    {
        var words = line.Trim().Split(' ');
        // rest is everything after the first word, so "menu Delete Prefs" gives "Delete Prefs" and
        // "tap item1" gives "item1".
        var rest = line.Trim().Substring(words[0].Length).Trim();
        Func<int, float> number = i => float.Parse(words[i]);
        var frames = 1;
        switch (words[0])
        {
            case "tap":
                // Taps the centre of the named button through Engine.tap, so a locked, inactive or
                // covered button takes no click.
                Engine.tap(buttons[rest].transform.position);
                break;
            case "tilt":
                Input.acceleration = new Vector3(number(1), number(2), number(3));
                break;
            case "wait":
                // Seconds become frames at 60 a second, rounded: "wait 0.05" gives 3 frames, "wait
                // 0.58" gives 35 and "wait 0" gives none.
                frames = (int)Math.Round(number(1) * 60);
                break;
            case "cameras":
                // "cameras n" makes n cameras where only the second faces front: "cameras 1"
                // leaves a single back camera and "cameras 0" leaves none.
                WebCamTexture.devices = Enumerable.Range(0, (int)number(1))
                    .Select(i => new WebCamDevice { name = i == 1 ? "front" : "back", isFrontFacing = i == 1 }).ToArray();
                break;
            case "menu":
                // Runs the Game method, public or not, whose ContextMenu item equals rest; Single
                // throws when no method or more than one method matches.
                typeof(Game).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Single(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == rest).Invoke(game, null);
                break;
            default:
                throw new ArgumentException("unknown command: " + line);
        }
        for (var i = 0; i < frames; i++) Engine.frame(1 / 60f);
    }

    public string state()
    {
        // Line breaks in the title are written as a backslash and n, so each state stays on one
        // output line.
        var s = $"item {game.ui.chooseItem} open {string.Join(",", Enumerable.Range(0, 4).Where(i => game.openItemList[i]))} | {title.text.Replace("\n", "\\n")}";
        if (gameMode.gameObject.activeSelf)
        {
            // With no button shown the list is empty, which leaves two spaces before "mask", as
            // the x-ray test expects.
            var shown = new[] { gameMode.shotBtn, gameMode.switchBtn, gameMode.restartBtn }.Where(b => b.gameObject.activeSelf).Select(b => b.name);
            var cam = (WebCamTexture)gameMode.webCamera.rawImage.texture;
            s += $" | xray buttons {string.Join(",", shown)} mask {gameMode.maskRect.offsetMin.y:0.#} camera {cam.deviceName} {(cam.isPlaying ? "plays" : "frozen")}";
        }
        if (drinkMode.gameObject.activeSelf)
        {
            var shake = drinkMode.textShake.gameObject.activeSelf ? drinkMode.textShake.text : "hidden";
            s += $" | drink fill {drinkMode.fillValue.Value:0.##} empty {drinkMode.isEmpty.Value} shake {shake} fruit {string.Join(" ", drinkMode.fruitBodyList.Select(b => b.velocity))}";
        }
        return s + " | sounds " + string.Join(",", sounds.Where(a => a.isPlaying).Select(a => a.name));
    }
}
