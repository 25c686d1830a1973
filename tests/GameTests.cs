// Each test loads the example's scene, as the start does, and plays it with the start's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test begins with start, which resets the static state that scenes and the engine share: the
/// UI culture, the data folder, PlayerPrefs and the accelerometer. It then plays commands through
/// Scene.command, so every step is followed by frames as in the program. Because this state is
/// static and each new Scene destroys the previous one, the tests must not run in parallel, which
/// the assembly attribute ensures.
/// </summary>
public class GameTests
{
    // A start on an English system with no preferences file, items open saved in PlayerPrefs, then
    // the commands.
    static Scene start(int[] open, params string[] commands)
    {
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        // A new empty folder is made each time, so no preferences file exists unless a test writes
        // one.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        PlayerPrefs.DeleteAll();
        foreach (var i in open) PlayerPrefs.SetInt("item" + i, 1);
        Input.acceleration = Vector3.zero;
        return play(new Scene(), commands);
    }

    static Scene play(Scene scene, params string[] commands)
    {
        foreach (var c in commands) scene.command(c);
        return scene;
    }

    [Fact]
    public void startUnlocksFromInspectorPlayerPrefsAndSharedPreferencesUntilDeletePrefs()
    {
        start([0]);
        // The preferences file is written after the first load, so only the second Scene reads it.
        Directory.CreateDirectory(Application.persistentDataPath + "/shared_prefs");
        File.WriteAllText(Application.persistentDataPath + "/shared_prefs/prefs.xml",
            "<map><string name=\"choose2\">1</string><string name=\"choose3\">2</string></map>");
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        var scene = new Scene();
        Assert.Equal([true, true, false, false], scene.game.ui.itemButtonList.Select(b => b.interactable));
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        play(scene, "menu Delete Prefs");
        // After Delete Prefs, a new load loses item 0's PlayerPrefs unlock, while item 1, opened
        // by the file that is still there, stays open.
        Assert.Equal([false, true, false, false], new Scene().game.openItemList);
    }

    [Fact]
    public void aTapChoosesAnOpenItemOnlyAndTheXRayModeShowsIt()
    {
        // Item 2 is locked, so its tap is refused and the chosen item stays 1.
        var scene = start([1], "tap item1", "tap item2", "tap openXRay");
        Assert.StartsWith("item 1 open 1 |", scene.state());
        Assert.Same(scene.gameMode.konturSpriteList[1], scene.gameMode.konturImage.sprite);
        Assert.Contains(scene.gameMode.konturFillImage.sprite, scene.gameMode.konturFillSpriteList[1].spList);
    }

    // A tap at (x, y) of item1, 200 px square; its 50 px sprite at (10, 10), with borders of 10, is
    // opaque only at the pixel (px, py). True when the tap chose item1.
    static bool hits(Scene scene, Image.Type type, float x, float y, int px, int py, bool readable = true)
    {
        var texture = new Texture2D(60, 60) { isReadable = readable };
        for (var i = 0; i < 3600; i++) texture.pixels[i] = new Color(1, 1, 1, i == py * 60 + px ? 1 : 0);
        var image = scene.buttons["item1"].GetComponent<Image>();
        image.sprite = new Sprite { texture = texture, textureRect = new Rect(10, 10, 50, 50), border = new Vector4(10, 10, 10, 10) };
        image.type = type;
        ((RectTransform)image.transform).sizeDelta = new Vector2(200, 200);
        // Centred at (500, 1000), the 200 px button spans 400 to 600 across and 900 to 1100 up, so
        // the tap offsets x and y count from its bottom-left corner.
        image.transform.position = new Vector3(500, 1000, 0);
        scene.game.ui.chooseItem = 0;
        Engine.tap(new Vector2(400 + x, 900 + y));
        return scene.game.ui.chooseItem == 1;
    }

    [Fact]
    public void shapedButtonsTakeTapsOnOpaquePixelsOnly()
    {
        var scene = start([1]);
        // Simple stretches the 50 px sprite over 200 px, so 105 maps to 26.25. Adding the rect's
        // offset of 10 gives pixel 36, so pixel 36 takes the tap and pixel 35 does not.
        Assert.True(hits(scene, Image.Type.Simple, 105, 105, 36, 36) && !hits(scene, Image.Type.Simple, 105, 105, 35, 36));
        // Sliced keeps the 10 px borders: 105 lies 95 px into the 180 px middle, which maps to
        // 15.8 of the sprite's 30 px middle. Adding the border and the offset, 20 in all, gives
        // pixel 35.
        Assert.True(hits(scene, Image.Type.Sliced, 105, 105, 35, 35));
        // Nothing is stretched in the borders: x 5 becomes 5 plus the offset, 15, and y 197, 3 px
        // below the top, becomes 47 plus 10, 57.
        Assert.True(hits(scene, Image.Type.Sliced, 5, 197, 15, 57) && hits(scene, Image.Type.Sliced, 197, 5, 57, 15));

        // Standard error is captured to count the not-readable messages, which must appear once
        // across both taps on unreadable textures.
        var error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        Assert.False(hits(scene, Image.Type.Simple, 105, 105, 36, 36, false));
        Assert.True(hits(scene, Image.Type.Simple, 105, 105, 0, 0, false));
        Console.SetError(error);
        Assert.Single(log.ToString().Split('\n'), l => l.Contains("not readable"));
    }

    [Fact]
    public void xrayShotFreezesAndSweepsThenRestartStartsOverAndLeavingStopsSounds()
    {
        // The two cameras are back and then front, and switch moves to the front one. The tap's
        // click is still listed because sounds here never end by themselves.
        var scene = start([], "cameras 2", "tap openXRay", "wait 0.05", "tap switch");
        Assert.EndsWith("xray buttons shot,switch mask 1280 camera front plays | sounds click", scene.state());
        // Three seconds after the shot, both buttons are hidden, the picture is frozen and xray
        // plays.
        Assert.EndsWith("xray buttons  mask 182.2 camera front frozen | sounds xray,click", play(scene, "tap shot", "wait 3").state());
        Assert.EndsWith("xray buttons restart mask -30 camera front frozen | sounds xray,click", play(scene, "wait 0.58").state());
        Assert.EndsWith("xray buttons shot mask 1280 camera front plays | sounds repeat,click", play(scene, "tap restart").state());

        scene = start([], "tap openXRay");
        // Every source is set playing, and leaving through back must stop all of them but click.
        scene.sounds.ForEach(s => s.Play());
        Assert.EndsWith("| sounds click", play(scene, "tap back").state());
    }

    [Fact]
    public void drinkFillsDrainsOnATiltRefillsOnAShakeAndPushesTheFruit()
    {
        var scene = start([2], "tap item2", "tap openDrink");
        var drink = scene.drinkMode;
        var fruit = drink.fruitBodyList.ToList();
        Assert.Same(drink.fonList[2], drink.fonImage.sprite);
        Assert.Equal(2, fruit.Count(f => f.transform.parent == drink.fonImage.transform));
        var foam = new List<int>();
        for (var i = 0; i < 4; i++)
        {
            // Each 0.15 s wait is 9 frames, and the shown foam sequence goes 0, 1, 2 and back to
            // 0.
            play(scene, "wait 0.15");
            foam.Add(drink.penaMass.FindIndex(m => m.listSprite[2] == drink.penaImage.sprite));
        }
        Assert.Equal([0, 1, 2, 0], foam);
        Assert.Contains("drink fill 0.5 empty False shake hidden", play(scene, "wait 0.63").state());
        Assert.Equal(-827.5f, drink.maskTrans.anchoredPosition.y, 1);
        // A tilt of 0.69 g keeps the glass full, while the 0.7 g tilt on the next command empties
        // it, shows the shake text and plays pour2.
        Assert.Matches("fill 1 .*sounds fill2$", play(scene, "wait 1.25", "tilt 0.69 0 0", "wait 0.2").state());

        Assert.Contains("empty True shake Shake the phone!", play(scene, "tilt 0.7 0 0", "wait 0.3").state());
        Assert.EndsWith("| sounds pour2,fill2", scene.state());
        Assert.True(drink.maskTrans.rotation.z > 0 && Physics2D.gravity.x > 6.8f);
        Assert.True(play(scene, "wait 1.25").drinkMode.textShake.color.a > 0.1f);
        Assert.Contains("drink fill 1 empty False shake hidden", play(scene, "tilt 1.8 0 0", "wait 0.4", "tilt 0 0 0", "wait 2.2").state());

        var pushed = fruit.Select(f => f.velocity.y).ToList();
        play(scene, "tilt 0 1.3 0", "wait 0.1");
        Assert.True(fruit[0].velocity.y > pushed[0] && fruit[1].velocity.y > pushed[1]);
        Assert.EndsWith("| sounds ", play(scene, "tilt 0 0 0", "tap back").state());
        Assert.EndsWith("| sounds fill2", play(scene, "tap openDrink", "wait 1", "tap back", "tap openDrink", "tilt 1 0 0", "wait 1.6").state());
        // Reopening replaces the fruit: the old bodies are destroyed, which Equals(null) shows,
        // and two new ones take their place.
        Assert.True(fruit[0].Equals(null) && fruit[1].Equals(null) && drink.fruitBodyList.Count == 2);
    }

    [Fact]
    public void russianSystemGetsRussianTextOthersEnglish()
    {
        start([]);
        CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
        Assert.Equal("Да", LanguageController.GetString("yes"));
        Assert.Equal("nothing", LanguageController.GetString("nothing"));
        var scene = play(new Scene(), "tap openDrink");
        Assert.Equal("Выбери\nпредмет", scene.title.text);
        Assert.Equal("Потряси телефон!", scene.drinkMode.textShake.text);
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Assert.Equal("Yes", LanguageController.GetString("yes"));
        Assert.Equal("Choose an item", new Scene().title.text);
    }

    [Fact]
    public void utilitiesPickFindLerpAndSave()
    {
        Assert.Null(new List<string>().RandomElement());
        Assert.Equal("a", new[] { "a" }.RandomElement());
        var sources = new List<AudioSource>();
        Assert.Null(sources.GetElementAtName("b") ?? sources.GetEmptySrc() ?? sources.GetNotPlaying());
        sources = new[] { "a", "b" }.Select(n => new GameObject(n).AddComponent<AudioSource>()).ToList();
        sources.ForEach(s => s.clip = new AudioClip(s.name));
        sources[0].Play();
        Assert.True(sources.GetElementAtName("b") == sources[1] && sources.GetNotPlaying() == sources[1]);
        sources[1].clip = null;
        Assert.Same(sources[1], sources.GetEmptySrc());

        var image = new GameObject("image").AddComponent<Image>();
        image.color = new Color(1, 0, 0, 1);
        image.ToGray(0.5f);
        // Half way from red (1, 0, 0) to gray (0.5, 0.5, 0.5) gives (0.75, 0.25, 0.25).
        Assert.Equal(new Color(0.75f, 0.25f, 0.25f, 1), image.color);
        image.ToWhite(0);
        image.ToColor(new Color(0, 0, 1, 1), 0.5f);
        Assert.Equal(new Color(0.5f, 0.5f, 1, 1), image.color);

        PlayerPrefs.DeleteAll();
        Assert.True(!MyUtils.LoadBool("sound") && PlayerPrefs.HasKey("sound"));
        MyUtils.SaveBool("sound", true);
        Assert.True(MyUtils.LoadBool("sound"));
    }
}
