// Example that plays the engine player's part: starts the game at "Splash", runs frames at real time and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Commands, one a line: "Target.Method args" (Target: a component type name or the end of an object path as
/// show prints it; "Target.get_Name" reads a property),
/// "type Target.field text", "toggle Target.field on|off", back, open/close Name, push key=value...,
/// offline, online, pause on|off, wait seconds, show, quit.
/// </summary>
public static class Program
{
    /// <summary>
    /// Lines typed on the console thread wait here for the frame loop on the main thread; the
    /// concurrent queue lets both threads use it without a lock.
    /// </summary>
    static readonly ConcurrentQueue<string> input = new ConcurrentQueue<string>();
    /// <summary>
    /// Game time (Time.time) before which no more queued commands run; "wait" sets it, and frames
    /// keep advancing meanwhile.
    /// </summary>
    static double waitUntil;
    static bool quit;

    public static int Main()
    {
        // Scenes are registered before Engine.Start so that "Splash" and the scenes it loads by
        // name can be found.
        Scenes.Register();
        // A background thread, so that a ReadLine still blocked does not keep the process alive
        // after Main returns; it stops reading at end of input, when ReadLine gives null.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                input.Enqueue(line);
        }) { IsBackground = true }.Start();
        Engine.Start("Splash");
        var clock = Stopwatch.StartNew();
        for (long frame = 1; !quit && !Engine.QuitRequested; frame++)
        {
            // Commands run before the frame, as many per frame as are queued, until a "wait" moves
            // waitUntil past Time.time; for example, "wait 1.5" at 3 s holds the rest of the queue
            // until 4.5 s.
            while (Time.time >= waitUntil && input.TryDequeue(out string line))
                Run(line.Trim());
            Engine.Frame();
            // Frame N should end at N × 20 ms of wall time (50 frames a second); for example,
            // frame 10 with 180 ms elapsed sleeps 20 ms. A late frame gets no sleep, so frames run
            // back to back until they catch up, and none are skipped.
            int ahead = (int)(frame * 20 - clock.ElapsedMilliseconds);
            if (ahead > 0)
                Thread.Sleep(ahead);
        }
        return 0;
    }

    static void Run(string line)
    {
        // The caller has already trimmed the line, so a "#" after leading spaces still marks a
        // comment.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || line.StartsWith("#"))
            return;
        // The echo with "> " pairs each command with its output lines: "= " for a returned value
        // and "! " for an error.
        Console.WriteLine("> " + line);
        string arg = words.Length > 1 ? words[1] : "";
        try
        {
            switch (words[0])
            {
                case "quit": quit = true; break;
                // A missing or malformed number throws and is reported below; the number is parsed
                // in the invariant culture, so the decimal point is always ".".
                case "wait": waitUntil = Time.time + float.Parse(arg, CultureInfo.InvariantCulture); break;
                case "show": Show(); break;
                case "back": Engine.PressKey(KeyCode.Escape); break;
                case "offline": Engine.Reachability = NetworkReachability.NotReachable; break;
                case "online": Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
                // Any argument other than "off" pauses, including no argument.
                case "pause": Engine.Pause(arg != "off"); break;
                case "push":
                    // Each word splits at its first '=' only, so "a=b=c" gives key a and value
                    // "b=c"; a word with no '=' maps to "". A repeated key makes ToDictionary
                    // throw, and that is reported as an error.
                    OneSignal.Deliver(words.Skip(1).Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => (object)(p.Length > 1 ? p[1] : "")));
                    break;
                case "open":
                case "close":
                    // "open" calls a parameterless Show. "close" calls Hide, or else OnBtnCancel.
                    // When neither exists, the object is only activated or deactivated.
                    var panel = First(arg);
                    var method = panel.GetType().GetMethod(words[0] == "open" ? "Show" : "Hide", Type.EmptyTypes)
                        ?? (words[0] == "open" ? null : panel.GetType().GetMethod("OnBtnCancel", Type.EmptyTypes));
                    if (method != null)
                        method.Invoke(panel, null);
                    else
                        panel.gameObject.SetActive(words[0] == "open");
                    break;
                case "type":
                    var field = Ui<InputField>(arg);
                    // The words after the spec are joined with single spaces, so runs of spaces
                    // collapse; onEndEdit then runs its listeners as if the user had finished
                    // typing.
                    field.text = string.Join(" ", words.Skip(2));
                    field.onEndEdit.Invoke(field.text);
                    break;
                // Any third word except "on", including none, turns the toggle off.
                case "toggle": Ui<Toggle>(arg).isOn = words.Length > 2 && words[2] == "on"; break;
                default: Call(words[0], words.Skip(1).ToArray()); break;
            }
        }
        catch (Exception e)
        {
            // Exceptions from reflected calls arrive wrapped in TargetInvocationException, so the
            // inner message is printed; the loop carries on with the next command.
            Console.WriteLine("! " + ((e as TargetInvocationException)?.InnerException ?? e).Message);
        }
    }

    /// <summary>Components of that type name, then those on objects whose path ends with the text; active ones first.</summary>
    static List<Component> Find(string target)
    {
        // Listed once because it is scanned twice, once by type name and once by path.
        var objects = Engine.Objects().ToList();
        // Type-name matches come before path matches, and the stable sort keeps that order within
        // the active and inactive groups. A component that matches both ways appears twice. The
        // leading "/" makes "Cell" match "A/Cell" but not "A/MyCell".
        return objects.SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == target)
            .Concat(objects.Where(g => ("/" + Path(g)).EndsWith("/" + target)).SelectMany(g => g.GetComponents<Component>()))
            .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ToList();
    }

    static Component First(string target)
    {
        // Components from the game's own assembly are preferred; the stable sort keeps the
        // active-first order within each group. Having no match throws.
        return Find(target).OrderBy(c => c.GetType().Assembly == typeof(GamePanel).Assembly ? 0 : 1).FirstOrDefault()
            ?? throw new ArgumentException("nothing named " + target);
    }

    /// <summary>Calls the method as its button would, the words converted to its parameter types.</summary>
    static void Call(string target, string[] words)
    {
        // The last dot splits the target, so the owner may itself contain dots, such as a
        // namespace-qualified type name.
        int dot = target.LastIndexOf('.');
        if (dot < 0)
            throw new ArgumentException("unknown command " + target);
        string name = target.Substring(dot + 1), owner = target.Substring(0, dot);
        // This is null unless the owner is a full type name in the game's assembly; it is used
        // only for the static fallback.
        var type = typeof(GamePanel).Assembly.GetType(owner);
        object self = null;
        var methods = new MethodInfo[0];
        // The first component, in Find's order, that has any public method with this name becomes
        // the instance, and all of that method's overloads are kept.
        foreach (var c in Find(owner))
        {
            methods = c.GetType().GetMethods().Where(m => m.Name == name).ToArray();
            if (methods.Length > 0)
            {
                self = c;
                break;
            }
        }
        // Public static methods of the named type are tried only when no found component has the
        // method.
        if (self == null && type != null)
            methods = type.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name == name).ToArray();
        // Overloads with fewer parameters are tried first, and the first one whose parameters the
        // words fit is called. Among overloads with equal counts, the order GetMethods returns
        // decides.
        foreach (var m in methods.OrderBy(m => m.GetParameters().Length))
        {
            var values = Arguments(m.GetParameters(), words);
            if (values == null)
                continue;
            // The check comes only after an overload fits, so unfitting words report the missing
            // overload rather than a disabled button.
            if (Disabled(self, name))
            {
                Console.WriteLine("! " + target + ": its button is disabled");
                return;
            }
            // A static overload found on a component gets a null instance.
            object result = m.Invoke(m.IsStatic ? null : self, values);
            if (m.ReturnType != typeof(void))
                Console.WriteLine("= " + result);
            return;
        }
        // This is reached when no overload accepts the words, or when no method of that name
        // exists.
        throw new ArgumentException("no " + name + " taking " + words.Length + " argument(s) on " + owner);
    }

    /// <summary>
    /// True where buttons or toggles are wired to the method and none of them can be pressed: not
    /// interactable, not active, or under a CanvasGroup that is not interactable.
    /// </summary>
    static bool Disabled(object self, string method)
    {
        // Collects every Button and Toggle whose listeners, as Engine.Listeners returns them,
        // include a delegate on this very object with this method name; other Selectables
        // contribute none.
        var wired = Engine.Objects().SelectMany(g => g.GetComponents<Selectable>()).Where(s =>
            (s is Button b ? Engine.Listeners(b.onClick) : s is Toggle t ? Engine.Listeners(t.onValueChanged) : Enumerable.Empty<Delegate>())
            .Any(d => d.Target == self && d.Method.Name == method)).ToList();
        // A method with no wired control counts as enabled, so it can always be called. Otherwise
        // it is disabled only when every wired control is blocked.
        return wired.Count > 0 && !wired.Any(s =>
        {
            // A non-interactable CanvasGroup on the control or on any ancestor blocks it.
            for (var t = s.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.interactable)
                    return false;
            return s.interactable && s.gameObject.activeInHierarchy;
        });
    }

    /// <summary>
    /// Returns null when the words cannot fill the parameters, which makes Call try the next
    /// overload.
    /// </summary>
    static object[] Arguments(ParameterInfo[] ps, string[] words)
    {
        // Extra words fold into a trailing string parameter: for (int, string), "3 hello there"
        // gives "3" and "hello there".
        if (words.Length > ps.Length && ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(string))
            words = words.Take(ps.Length - 1).Append(string.Join(" ", words.Skip(ps.Length - 1))).ToArray();
        if (words.Length > ps.Length)
            return null;
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
        {
            // Enums parse ignoring case. For bool, only "on", "true" and "1" are true, and any
            // other word is false. Other primitives go through double: for example, "2.7" for an
            // int converts to 3, and a value out of range throws. A word that fails every rule
            // rejects the overload.
            var t = ps[i].ParameterType;
            // Missing trailing words take the parameter's default; a parameter without one rejects
            // the overload.
            if (i >= words.Length)
            {
                if (!ps[i].HasDefaultValue)
                    return null;
                values[i] = ps[i].DefaultValue;
            }
            else if (t == typeof(string))
                values[i] = words[i];
            else if (t.IsEnum && Enum.TryParse(t, words[i], true, out object e))
                values[i] = e;
            else if (t == typeof(bool))
                values[i] = words[i] == "on" || words[i] == "true" || words[i] == "1";
            else if (t.IsPrimitive && double.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                values[i] = Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            else
                return null;
        }
        return values;
    }

    /// <summary>"Target.field" or "Target.field[i]" (a field of a component), or the path of an object holding T.</summary>
    static T Ui<T>(string spec) where T : Component
    {
        // The greedy first group splits at the last dot, with an optional index:
        // "OptionPopup.btnToggles[1]" gives owner OptionPopup, field btnToggles and index 1. A
        // spec without a dot is treated as an object path.
        var m = Regex.Match(spec, @"^(.+)\.(\w+)(?:\[(\d+)\])?$");
        if (!m.Success)
            return First(spec).GetComponent<T>() ?? throw new ArgumentException("no " + typeof(T).Name + " on " + spec);
        // The first found component with a public instance field of that name is used.
        foreach (var c in Find(m.Groups[1].Value))
        {
            var f = c.GetType().GetField(m.Groups[2].Value);
            // A value that is not a T, or an index out of range, throws; the error is reported by
            // Run.
            if (f != null)
                return (T)(m.Groups[3].Success ? ((Array)f.GetValue(c)).GetValue(int.Parse(m.Groups[3].Value)) : f.GetValue(c));
        }
        throw new ArgumentException("no field " + spec);
    }

    /// <summary>Object names from the root; a name shared by siblings gets its place among them, e.g. "Cell[2]".</summary>
    static string Path(GameObject g)
    {
        var t = g.transform;
        string name = g.name;
        if (t.parent != null)
        {
            // Same-named siblings are numbered in sibling order: three "Cell" children become
            // Cell[0], Cell[1] and Cell[2], while a unique name gets no suffix.
            var same = Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).Where(s => s.gameObject.name == name).ToList();
            if (same.Count > 1)
                name += "[" + same.IndexOf(t) + "]";
            return Path(t.parent.gameObject) + "/" + name;
        }
        return name;
    }

    /// <summary>
    /// What the screen shows: the open panels and popups, then, per object, its children's texts, input
    /// fields, toggles, sliders, buttons and named sprites ("(faded)" under a see-through CanvasGroup).
    /// </summary>
    static void Show()
    {
        var active = Engine.Objects().Where(g => g.activeInHierarchy).ToList();
        // A behaviour with a Visible property counts as open when that property is true; one
        // without it counts as open when its type name ends in "Panel".
        var open = active.SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b =>
        {
            var visible = b.GetType().GetProperty("Visible");
            return visible != null ? (bool)visible.GetValue(b) : b.GetType().Name.EndsWith("Panel");
        }).Select(b => b.GetType().Name);
        Console.WriteLine($"== {SceneManager.GetActiveScene().name} at {Time.time:0.00} s; open: {string.Join(", ", open)}");
        foreach (string label in Engine.GuiLabels)
            Console.WriteLine("GUI: " + label);
        // Objects that have something to show are grouped by parent, one line per parent, with the
        // parent's path as a prefix; root objects get no prefix.
        foreach (var group in active.Select(g => (g, value: Value(g))).Where(p => p.value != null).GroupBy(p => p.g.transform.parent))
        {
            string parent = group.Key == null ? "" : Path(group.Key.gameObject) + ": ";
            Console.WriteLine(parent + string.Join("  ", group.Select(p => p.g.name + "=" + p.value)));
        }
    }

    static string Value(GameObject g)
    {
        string value = null;
        // Only the first matching kind is shown, in this order: non-empty Text, InputField,
        // Toggle, Slider, Button, then Image. A Button with a Text on the same object shows the
        // text. An Image shows only when it has no sprite or its sprite name contains '_'.
        if (g.GetComponent<Text>() is Text text && text.text.Length > 0)
            value = "\"" + text.text.Replace("\n", " | ") + "\"";
        else if (g.GetComponent<InputField>() is InputField field)
            value = "input \"" + field.text + "\"";
        else if (g.GetComponent<Toggle>() is Toggle toggle)
            value = toggle.isOn ? "on" : "off";
        else if (g.GetComponent<Slider>() is Slider slider)
            value = slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "/" + slider.maxValue.ToString("0.##", CultureInfo.InvariantCulture);
        else if (g.GetComponent<Button>() is Button button)
            value = button.interactable ? "(button)" : "(disabled)";
        else if (g.GetComponent<Image>() is Image image && (image.sprite == null || image.sprite.name.Contains('_')))
            value = image.sprite == null ? "(shown)" : "[" + image.sprite.name + "]";
        // A CanvasGroup with alpha exactly 0 on the object or on any ancestor marks it faded.
        for (var t = g.transform; value != null && t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup group && group.alpha == 0f)
                return value + "(faded)";
        return value;
    }
}
