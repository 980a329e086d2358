/*
 * Each input line becomes one step of the running game. Run sends touch, lift, click and type to
 * the engine or to the scene's own scripts and then advances one frame; wait hands a span of time
 * to the engine, and show prints what is visible. Click and Type look only at active objects, in
 * Engine.Objects order, and act on the first match. A number that will not parse or a missing
 * argument prints the usage line, and the loop goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: registers the scenes, seeds the phone's Java side, loads MainMenu, then reads
/// commands from standard input, one a line, running frames, until the input ends.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed at start, after a malformed command and for an unknown one, so it should list every
    /// word Run accepts.
    /// </summary>
    const string Usage = "commands: wait S | touch F X Y | lift F | click NAME [N] | type TEXT | show";

    /// <summary>
    /// Can be called without Main, so a caller can reach the same opening state and then drive the
    /// engine itself.
    /// </summary>
    public static void Boot()
    {
        SceneBuilder.RegisterAll();
        // Each key is the Java class name, a dot, then the field name, matching the names
        // AndroidDevice and AndroidVersion ask for.
        AndroidJavaObject.Fields["android.os.Build.MODEL"] = "Stand-in Phone";
        AndroidJavaObject.Fields["android.os.Build.MANUFACTURER"] = "Stand-in";
        AndroidJavaObject.Fields["android.os.Build$VERSION.RELEASE"] = "14";
        AndroidJavaObject.Fields["tr.com.apps.installreferrer.Referrer.responseCode"] = 0;
        AndroidJavaObject.Fields["tr.com.apps.installreferrer.Referrer.referrer"] = "utm_source=google-play&utm_medium=organic";
        // The name must be one that SceneBuilder.RegisterAll has registered, which is why
        // registration comes first.
        Engine.LoadFirstScene("MainMenu");
        // One frame, so the newly loaded scene has been stepped once before the first command is
        // read.
        Engine.Frame();
    }

    static void Main()
    {
        Boot();
        Console.WriteLine(Usage);
        string line;
        // ReadLine gives null only when standard input ends, and that is the loop's only exit.
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces collapse, so "touch 0  10 20" still gives four words; a blank line
            // gives none and is skipped.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // The trimmed line goes along so that type keeps its inner spaces. FormatException (a
            // word that is not a number) and IndexOutOfRangeException (too few words) are caught;
            // any other exception leaves Main.
            try { Run(words[0], words.Skip(1).ToArray(), line.Trim()); }
            catch (FormatException) { Console.WriteLine(Usage); }
            catch (IndexOutOfRangeException) { Console.WriteLine(Usage); }
        }
        // Reached only after input ends, so the preferences changed during the session are saved
        // once, here.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Invariant culture, so a dot is the decimal point whatever the host's locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Run(string command, string[] args, string line)
    {
        switch (command)
        {
            // wait and show return before the trailing Frame; "wait 1.5" passes 1.5 seconds to
            // Engine.Run.
            case "wait": Engine.Run(Number(args[0])); return;
            // The finger id is truncated, so "touch 1.9 100 200" acts as finger 1.
            case "touch": Engine.Touch((int)Number(args[0]), Number(args[1]), Number(args[2])); break;
            case "lift": Engine.Lift((int)Number(args[0])); break;
            // "click Buy 3" looks for Buy(int) and "click Buy" for a Buy with no parameters; a
            // second word that is not an integer throws FormatException.
            case "click": Click(args[0], args.Length > 1 ? (int?)int.Parse(args[1]) : null); break;
            // Everything after "type " is kept, so "type hello world" enters "hello world", and a
            // bare "type" enters an empty string.
            case "type": Type(line.Length > 5 ? line.Substring(5) : ""); break;
            case "show": Show(); return;
            default: Console.WriteLine(Usage); return;
        }
        // touch, lift, click and type are each followed by one frame, so their effect is processed
        // before the next command.
        Engine.Frame();
    }

    /// <summary>Calls the public method on the scene's component that has it, as a button's click does.</summary>
    public static void Click(string method, int? argument = null)
    {
        // Components on inactive objects are never considered, so a method on a hidden dialog
        // cannot be clicked.
        foreach (var component in Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()))
        {
            // GetMethods without flags lists only public methods. A match must be an instance
            // method declared by a type in Program's assembly. A null argument requires exactly
            // zero parameters, and otherwise exactly one int parameter.
            var target = component.GetType().GetMethods().FirstOrDefault(m => m.Name == method && !m.IsStatic && m.DeclaringType.Assembly == typeof(Program).Assembly
                && (argument == null ? m.GetParameters().Length == 0 : m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(int) })));
            if (target == null) continue;
            // An exception inside the called method is unwrapped and logged, so it does not reach
            // Main's usage handling.
            try { target.Invoke(component, argument == null ? null : new object[] { argument.Value }); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            // Stops after the first component that has the method, even if the call threw.
            return;
        }
        Console.WriteLine("no component here has " + method);
    }

    public static void Type(string text)
    {
        // Only the first active object carrying an InputField is written to; any other fields are
        // left untouched.
        var field = Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<InputField>()).FirstOrDefault(f => f != null);
        if (field != null) field.text = text;
        else Console.WriteLine("no input field here");
    }

    static void Show()
    {
        Console.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        foreach (var o in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            // Each of these three checks needs the component enabled as well as its object active,
            // so a disabled Text on an active object is not listed.
            if (o.GetComponent<Text>() is Text text && text.enabled) Console.WriteLine("text " + o.name + ": " + text.text);
            if (o.GetComponent<InputField>() is InputField input && input.enabled) Console.WriteLine("input " + o.name + ": " + input.text);
            if (o.GetComponent<Image>() is Image image && image.enabled) Console.WriteLine("image " + o.name + ": " + (image.sprite == null ? "none" : image.sprite.name));
            // Discs are found by their tag, projected through the main camera and printed rounded
            // to whole screen units; with no main camera they are skipped.
            if ((o.tag == "disk" || o.tag == "diskBot") && Camera.main != null)
            {
                var p = Camera.main.WorldToScreenPoint(o.transform.position);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "disc {0}: {1:F0} {2:F0}", o.name, p.x, p.y));
            }
        }
        // Sorted by key, so the listing keeps the same order from run to run.
        foreach (var pref in PlayerPrefs.All.OrderBy(p => p.Key)) Console.WriteLine("pref " + pref.Key + " = " + pref.Value);
    }
}
