/*
 * Registers the four scene builders by name with the engine and provides the helpers they all use:
 * Obj and Hidden create objects, Blanks and HiddenSet make numbered runs, and Set and Fill wire
 * script fields by reflection. A script first gets its specific objects through Set or direct
 * assignment and is then passed to Fill, which fills only what is still empty, so that order
 * matters. MainMenu is the one scene built here.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the engine's editor would hold for each scene, built in code with blank placeholder art:
/// the objects, their components and the wiring of the scripts' public fields.
/// </summary>
public static partial class SceneBuilder
{
    public static void RegisterAll()
    {
        // The builders are passed as delegates, not called here.
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("GameScene", GameScene);
        Engine.RegisterScene("PracticeScene", PracticeScene);
        Engine.RegisterScene("TutorialScene", TutorialScene);
    }

    static GameObject Obj(string name, params Type[] components) => new GameObject(name, components);

    static GameObject Hidden(string name, params Type[] components)
    {
        var go = Obj(name, components);
        // Deactivated right after creation, so its components exist but the object is inactive in
        // the hierarchy.
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Numbering starts at 1: Blanks&lt;Sprite&gt;("avatar", 4) gives avatar1 to avatar4.
    /// </summary>
    static T[] Blanks<T>(string name, int count) where T : UnityEngine.Object, new() =>
        Enumerable.Range(1, count).Select(i => new T { name = name + i }).ToArray();

    /// <summary>
    /// HiddenSet("coin", 10) gives coin1 to coin10, all inactive and with no components.
    /// </summary>
    static GameObject[] HiddenSet(string name, int count) => Enumerable.Range(1, count).Select(i => Hidden(name + i)).ToArray();

    /// <summary>The main camera with the given components, before any script is wired.</summary>
    static GameObject MainCamera(params Type[] scripts)
    {
        var cam = Obj("Main Camera", typeof(Camera), typeof(AudioSource));
        // Camera.main finds the camera by this tag, and Program.Show relies on that.
        cam.tag = "MainCamera";
        foreach (var script in scripts) cam.AddComponent(script);
        return cam;
    }

    /// <summary>
    /// Fills each public field of the script that is still unassigned with a blank named after it:
    /// an object, an object holding the field's component, or an empty asset.
    /// </summary>
    static void Fill(Component script)
    {
        foreach (var field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Any object already assigned is kept, so fields set before Fill survive.
            if (field.GetValue(script) is UnityEngine.Object existing && existing != null) continue;
            var type = field.FieldType;
            // For example, a field of type Text named score gets a new object named score carrying
            // a Text. Other engine assets are made through their parameterless constructor.
            // Strings, numbers, arrays and lists stay as they are, because none of these branches
            // matches them.
            object blank = type == typeof(GameObject) ? Obj(field.Name)
                : typeof(Component).IsAssignableFrom(type) ? Obj(field.Name).AddComponent(type)
                : typeof(UnityEngine.Object).IsAssignableFrom(type) ? Activator.CreateInstance(type)
                : null;
            // Only assets are renamed, because component blanks already sit on an object named
            // after the field.
            if (blank is UnityEngine.Object asset && !(blank is Component) && !(blank is GameObject)) asset.name = field.Name;
            if (blank != null) field.SetValue(script, blank);
        }
    }

    /// <summary>
    /// GetField(string) finds only public fields, and a name with no such field makes GetField
    /// return null and SetValue throw NullReferenceException, so every name passed must exist on
    /// the script.
    /// </summary>
    static void Set(Component script, string field, object value) => script.GetType().GetField(field).SetValue(script, value);

    static void MainMenu()
    {
        // The service scripts sit on their own object, not on the camera.
        var services = Obj("Services", typeof(Logger), typeof(PrismaTrackerManager), typeof(PlayerPrefsInitializer));
        var cam = MainCamera(typeof(SoundController), typeof(MenuButtonHandler), typeof(Purchaser));

        cam.GetComponent<SoundController>().bgMusicHolder = Obj("bgMusicHolder", typeof(AudioSource));
        Fill(cam.GetComponent<SoundController>());

        var menu = cam.GetComponent<MenuButtonHandler>();
        foreach (var dialog in new[] { "profileDialog", "settingsDialog", "shopDialog", "templeDialog", "chestDialog", "goldRewardDialog" })
        {
            var go = Hidden(dialog);
            // Each dialog starts hidden and 1500 units below its local origin.
            go.transform.localPosition = new Vector3(0, -1500);
            Set(menu, dialog, go);
        }
        foreach (var overlay in new[] { "goldRewardOverlay", "TutoBGOverlay", "TextBg" })
            Set(menu, overlay, Hidden(overlay, typeof(Image)));
        foreach (var hidden in new[] { "tutorialProfile", "tutorialShop", "tutorialTemple", "tutorialSettings", "tutorialChest", "tutorialAmateur", "tutorialPro", "tutorialPractice",
            "vd1", "vd2", "vd3", "vi1", "vi2", "vi3", "sd1", "sd2", "sd3", "si1", "si2", "si3", "ad1", "ad2", "ad3", "ai1", "ai2", "ai3" })
            Set(menu, hidden, Hidden(hidden));
        // Created active with a Button, unlike the hidden tutorial objects.
        menu.chestOpenBtn = Obj("chestOpenBtn", typeof(Button));
        menu.spartanTeacher = Obj("spartanTeacher");
        // The teacher starts active, 1500 units to the side.
        menu.spartanTeacher.transform.localPosition = new Vector3(1500, 0);
        menu.avatars = Blanks<Sprite>("avatar", 4);
        Fill(menu);
    }
}
