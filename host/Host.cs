// Plays Unity's part: registers the scenes, loads the Garage, and runs frames for the commands
// that a player's touches, keys and button clicks would give (see README).
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start has to run before any Run call: it resets the engine, makes the save folder, points the
/// save path at it and loads scene 0 with two frames. Each Run then turns one command line into
/// held input, a reflection call on a script or a count of frames, runs those frames and returns
/// what was written to a fresh StringWriter. Call and Show reach objects through GameObject.Find,
/// so only active ones, and every printed value goes through Format and Items.
/// </summary>
public static class Host
{
    public static void Start(string saveFolder)
    {
        Engine.Reset();
        Directory.CreateDirectory(saveFolder);
        // Set before LoadLevel, so scripts of the first scene that read the save path already see
        // this folder.
        Application.persistentDataPath = saveFolder;
        Scenes.Register();
        Application.LoadLevel(0);
        Engine.Frame();
        Engine.Frame();
    }

    /// <summary>Runs one command and at least one frame; gives what it prints.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        StringWriter output = new StringWriter();
        // A blank or all-space line returns here, so it prints nothing and runs no frame.
        if (words.Length == 0) return "";
        int frames = 1;
        try
        {
            switch (words[0])
            {
                case "call": Call(words.Skip(1).ToArray(), output); break;
                case "touch":
                    if (words.Length > 1) Input.Hold(new Vector2(Number(words[1]), Screen.height / 2));
                    else Input.Lift();
                    break;
                case "key": Input.Press(Enum.Parse<KeyCode>(words[1])); break;
                // Seconds at 60 frames each, rounded: wait 0.5 runs 30 frames, while wait 0 or a
                // negative time still runs 1.
                case "wait": frames = Math.Max(1, (int)Math.Round(Number(words[1]) * 60)); break;
                case "show": break;
                default: output.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            // A number that does not parse, an unknown key name or a missing argument word ends up
            // here as printed text; any other exception leaves Run.
            output.WriteLine("error: " + e.Message);
        }
        // Frames run even after an error was printed, and stop early once the engine has quit.
        for (int i = 0; i < frames && !Engine.quit; i++) Engine.Frame();
        if (words[0] == "show") Show(string.Join(" ", words.Skip(1)), output);
        return output.ToString();
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>OBJECT METHOD [ARG]; an object's name may hold spaces.</summary>
    static void Call(string[] words, TextWriter output)
    {
        // Names are tried shortest first: for the words A B M 3, A alone is looked up, then A B;
        // at the first active match M is the method and 3 the argument, so a single word is never
        // looked up.
        for (int n = 1; n < words.Length; n++)
        {
            GameObject target = GameObject.Find(string.Join(" ", words.Take(n)));
            if (target == null) continue;
            string argument = string.Join(" ", words.Skip(n + 1));
            foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = script.GetType().GetMethod(words[n], BindingFlags.Public | BindingFlags.Instance);
                if (method == null) continue;
                // Every parameter gets the whole argument, converted to its own type; a method
                // without parameters ignores it.
                object[] arguments = method.GetParameters().Select(p => Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                try
                {
                    method.Invoke(script, arguments);
                }
                catch (TargetInvocationException e)
                {
                    // The exception thrown inside the script is unwrapped from the reflection
                    // wrapper, logged and printed, and the command still counts as done.
                    Engine.Log(e.InnerException);
                    output.WriteLine("error: " + e.InnerException.Message);
                }
                // Only the first script on the object with a public method of that name is called.
                return;
            }
            // Once a name matches, longer names are not tried, even though this one lacks the
            // method.
            output.WriteLine($"no script on {target.name} has {words[n]}");
            return;
        }
        output.WriteLine("no such active object: " + string.Join(" ", words));
    }

    static void Show(string name, TextWriter output)
    {
        if (name == "")
        {
            output.WriteLine("level: " + Application.loadedLevelName);
            foreach (Behaviour ui in UnityEngine.Object.FindObjectsOfType<Behaviour>())
            {
                // Only the direct parent's name is used, so paths can repeat: each upgrade row
                // gives its own Buy/Text line.
                string path = ui.transform.parent == null ? ui.name : ui.transform.parent.name + "/" + ui.name;
                if (ui is Text text) output.WriteLine($"{path}: {Format(text.text)}");
                if (ui is Slider slider) output.WriteLine($"{path}: {Format(slider.value)} of {Format(slider.maxValue)}");
                if (ui is Button button) output.WriteLine($"{path}: {(button.interactable ? "button" : "button, disabled")}");
            }
            foreach (string label in Engine.labels) output.WriteLine("label: " + label);
            return;
        }
        GameObject target = GameObject.Find(name);
        if (target == null)
        {
            output.WriteLine("no such active object: " + name);
            return;
        }
        output.WriteLine($"{name}: position {target.transform.position}, rotation {target.transform.rotation}");
        // Transform is skipped because its position and rotation were printed on the line above.
        foreach (Component component in target.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            Type type = component.GetType();
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => (f.Name, f.GetValue(component)));
            // Reading Renderer.material would give the renderer its own copy: sharedMaterial shows it.
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.DeclaringType != typeof(Component) && p.DeclaringType != typeof(UnityEngine.Object) && p.Name != "material")
                .Select(p => (p.Name, p.GetValue(component)));
            output.WriteLine($"  {type.Name}: " + string.Join(", ", fields.Concat(properties).Select(v => v.Name + " " + Format(v.Item2))));
        }
    }

    /// <summary>
    /// Cases are tried in order: a string matches before IEnumerable, so text is quoted rather than
    /// listed as characters; floats keep up to two decimals, so 2.5f prints 2.5 and 3f prints 3.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "none",
        string text => "\"" + text.Replace("\n", "\\n") + "\"",
        float number => number.ToString("0.##", CultureInfo.InvariantCulture),
        JointMotor2D motor => "motorSpeed " + Format(motor.motorSpeed),
        IEnumerable list => Items(list.Cast<object>().ToArray()),
        _ => value.ToString(),
    };

    /// <summary>
    /// A list longer than six is cut to its count, first three and last: ten items 0 to 9 give [10:
    /// 0, 1, 2 ... 9].
    /// </summary>
    static string Items(object[] items) => items.Length > 6
        ? $"[{items.Length}: {string.Join(", ", items.Take(3).Select(Format))} ... {Format(items[^1])}]"
        : "[" + string.Join(", ", items.Select(Format)) + "]";
}
