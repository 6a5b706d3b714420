// The typed commands: call a method, set a widget, point the mouse, show the screen, wait, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Turns one typed line into an action: Run handles the fixed words itself, sends "path = value"
/// lines to Resolve and Set, and every other line to Resolve and Call. Show prints the scene tree
/// from the manager scripts, with the two Walk methods recursing between objects and scripts and
/// Describe formatting each object. Fields and Get are also used by Scenes while it builds.
/// </summary>
static class Commands
{
    /// <summary>
    /// Combined with DeclaredOnly in Fields and Get so one type level is asked at a time, because a
    /// private field declared in a base class is not returned when a derived type is queried.
    /// </summary>
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // Returns how many seconds to wait before the next command, or -1 to quit
    internal static double Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return 0;
        Console.WriteLine("> " + line);
        // The trimmed line is not empty here, so words[0] exists; a missing words[1] or words[2]
        // throws and lands in the catch below.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every failure, such as a missing argument, a bad number or an unknown path, is printed,
        // and the line still counts as done with no wait.
        try
        {
            switch (words[0])
            {
                case "quit":
                    return -1;
                case "wait":
                    return Number(words[1]);
                case "show":
                    Show();
                    return 0;
                case "mouse":
                    Mouse.current.position.value = new Vector2(Number(words[1]), Number(words[2]));
                    return 0;
            }
            // Matches a target without spaces, a space, "=", then optionally a space and the
            // value: "slider = 5" gives "slider" and "5", and "text =" gives an empty value. "a=5"
            // does not match, so it is treated as a call.
            Match set = Regex.Match(line, @"^(\S+) =(?: (.*))?$");
            if (set.Success)
                Set(Resolve(set.Groups[1].Value), set.Groups[2].Value);
            else
                Call(words[0], line.Substring(words[0].Length).Trim());
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
        return 0;
    }

    /// <summary>
    /// Commas become dots and the parse uses the invariant culture, so "0,5" and "0.5" both give
    /// 0.5 whatever the thread's culture is.
    /// </summary>
    static float Number(string s) => float.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture);

    // The fields that Unity serializes
    internal static IEnumerable<FieldInfo> Fields(Type type)
    {
        // Walks from the given type up through its base types and stops at the first one from
        // another assembly or with a namespace; Insert at 0 puts base-class fields before derived
        // ones.
        List<Type> types = new List<Type>();
        for (Type t = type; t != null && t.Assembly == typeof(Commands).Assembly && t.Namespace == null; t = t.BaseType)
            types.Insert(0, t);
        return types.SelectMany(t => t.GetFields(All | BindingFlags.DeclaredOnly))
            .Where(f => (f.IsPublic && !f.IsDefined(typeof(HideInInspector))) || f.IsDefined(typeof(SerializeField)));
    }

    /// <summary>
    /// Searches the runtime type and then each base type, returning the first field declared with
    /// this name, so a derived field hides a same-named one below it; it throws when no level has
    /// the field.
    /// </summary>
    internal static object Get(object o, string name)
    {
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
            if (f != null)
                return f.GetValue(o);
        }
        throw new ArgumentException($"no field {name}");
    }

    /// <summary>
    /// A GameObject gives its components. A component is tried first and then every component of
    /// its object, so a field or method on the named component wins over its neighbours; any other
    /// value fails the cast.
    /// </summary>
    static IEnumerable<Component> Components(object o) =>
        o is GameObject go ? go.components : new[] { (Component)o }.Concat(((Component)o).gameObject.components);

    static IEnumerable<GameObject> Scene() => Engine.objects.Where(go => !go.destroyed && !go.template && go.transform.parent == null);

    // From a component in the scene through fields (.f), array elements ([n]) and children (/n)
    static object Resolve(string path)
    {
        Match root = Regex.Match(path, @"^\w+");
        object o = Scene().SelectMany(go => go.components).FirstOrDefault(c => c.GetType().Name == root.Value)
            ?? throw new ArgumentException($"no {root.Value} in the scene");
        // Each step replaces o. For "SpielManager.hostPanel/2.text", ".hostPanel" reads that
        // field, "/2" takes the third child's object and ".text" reads a field of a component
        // there. Characters that fit no form are skipped by Matches.
        foreach (Match m in Regex.Matches(path.Substring(root.Length), @"\.(\w+)|\[(\d+)\]|/(\d+)"))
        {
            if (m.Groups[1].Success)
            {
                string name = m.Groups[1].Value;
                // The field may sit on any component of the current object, not only the one
                // reached; the first component whose type declares it is read.
                Component owner = Components(o).FirstOrDefault(c => c.GetType().GetField(name, All) != null)
                    ?? throw new ArgumentException($"no field {name}");
                o = Get(owner, name);
            }
            else if (m.Groups[2].Success)
                o = ((Array)o).GetValue(int.Parse(m.Groups[2].Value));
            else
                o = (o is GameObject go ? go.transform : ((Component)o).transform).GetChild(int.Parse(m.Groups[3].Value)).gameObject;
            // Checked after every step, so an unassigned field or empty slot is reported with the
            // whole path instead of failing later in a cast.
            if (o == null)
                throw new ArgumentException($"{path} is empty");
        }
        return o;
    }

    // path.Method args: the arguments by the parameters' types, a single string takes the rest of the line
    static void Call(string target, string args)
    {
        // The last dot splits the path from the method: "CreateScript.settingsScript.Save" calls
        // Save on what "CreateScript.settingsScript" resolves to. A target without a dot makes
        // Substring throw, which Run reports.
        int dot = target.LastIndexOf('.');
        string name = target.Substring(dot + 1);
        object o = Resolve(target.Substring(0, dot));
        foreach (Component c in Components(o))
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == name))
            {
                ParameterInfo[] ps = m.GetParameters();
                // A lone string parameter takes the whole rest of the line, spaces included, so
                // "Anna Lena" stays one argument; otherwise each word fills one parameter, and "3
                // 0,5" gives 3 and 0.5 for an int and a float. A count mismatch skips to the next
                // overload.
                string[] words = ps.Length == 1 && ps[0].ParameterType == typeof(string) ? new[] { args } : args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != ps.Length)
                    continue;
                // A word that fails to convert throws and ends the search instead of trying the
                // next overload.
                object[] values = ps.Select((p, i) => p.ParameterType == typeof(string) ? words[i] : p.ParameterType == typeof(float)
                    ? Number(words[i]) : Convert.ChangeType(words[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                Engine.Call(c, name, values);
                return;
            }
        throw new ArgumentException($"no method {name} with these arguments");
    }

    // Sets an input field's or text's text, a dropdown's value, a toggle or a slider
    static void Set(object o, string value)
    {
        // Components are tried in order, and the first one of a handled kind is set. The value's
        // format depends on that kind: a dropdown index as an integer, a toggle as "true" or
        // "false", a slider as a number with a comma or a dot.
        foreach (Component c in Components(o))
            switch (c)
            {
                case TMP_InputField input: input.text = value; return;
                case TMP_Text text: text.text = value; return;
                case TMP_Dropdown dropdown: dropdown.value = int.Parse(value); return;
                case Toggle toggle: toggle.isOn = bool.Parse(value); return;
                case Slider slider: slider.value = Number(value); return;
            }
        throw new ArgumentException("not an input, text, dropdown, toggle or slider");
    }

    // Each active object that the scene's scripts hold, and their children, by path
    static void Show()
    {
        // Shared by every script's walk, so each object is printed once, under the first path that
        // reaches it.
        HashSet<GameObject> seen = new HashSet<GameObject>();
        foreach (GameObject go in Scene().Where(go => go.tag == "Manager"))
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>())
            {
                Dictionary<GameObject, string> named = new Dictionary<GameObject, string>();
                Walk(script, script.GetType().Name, seen, named);
            }
    }

    static void Walk(MonoBehaviour script, string path, HashSet<GameObject> seen, Dictionary<GameObject, string> named)
    {
        List<(GameObject, string)> fields = new List<(GameObject, string)>();
        foreach (FieldInfo f in Fields(script.GetType()))
        {
            object v = f.GetValue(script);
            if (v is Array a)
                for (int i = 0; i < a.Length; i++)
                    Add(fields, a.GetValue(i), $"{path}.{f.Name}[{i}]");
            else
                Add(fields, v, $"{path}.{f.Name}");
        }
        // All field names are registered before anything is walked, and TryAdd keeps the first
        // one. An object that is both a field and a child therefore prints under its field path,
        // e.g. "SpielManager.hostBoardPanel" rather than "SpielManager.hostPanel/0".
        foreach ((GameObject go, string p) in fields)
            named.TryAdd(go, p);
        foreach ((GameObject go, string p) in fields)
            Walk(go, p, seen, named);
        for (int i = 0; i < script.transform.childCount; i++)
        {
            GameObject child = script.transform.GetChild(i).gameObject;
            Walk(child, named.GetValueOrDefault(child, $"{path}/{i}"), seen, named);
        }
    }

    static void Add(List<(GameObject, string)> fields, object v, string path)
    {
        // Object and component values lead to their GameObject. Other values, nulls and templates
        // are dropped, so prefabs are not printed.
        GameObject go = v is GameObject g ? g : (v as Component)?.gameObject;
        if (go != null && !go.template)
            fields.Add((go, path));
    }

    static void Walk(GameObject go, string path, HashSet<GameObject> seen, Dictionary<GameObject, string> named)
    {
        // Stops at null, at objects inactive themselves or through a parent, and at objects
        // already printed, so a hidden panel prints nothing of its contents.
        if (go == null || !go.activeInHierarchy || !seen.Add(go))
            return;
        Console.WriteLine(path + Describe(go));
        // Scripts on this object add their fields under this same path, e.g. ".masterSlider" after
        // "SpielManager.settingsScript".
        foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>())
            Walk(script, path, seen, named);
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            Walk(child, named.GetValueOrDefault(child, $"{path}/{i}"), seen, named);
        }
    }

    static string Describe(GameObject go)
    {
        Vector3 at = go.transform.localPosition;
        string s = at.x != 0 || at.y != 0 ? $" at {at}" : "";
        foreach (Component c in go.components)
            switch (c)
            {
                // Case order matters: the Graphic and MonoBehaviour cases only catch components
                // that none of the earlier cases matched.
                case TMP_Text t: s += $" \"{t.text}\"" + (t.color == Color.white ? "" : " " + Name(t.color)); break;
                case TMP_InputField i: s += $" input \"{i.text}\""; break;
                case TMP_Dropdown d: s += $" dropdown {d.value}" + (d.value < d.options.Count ? $" ({d.options[d.value].text})" : ""); break;
                case Toggle t: s += t.isOn ? " on" : " off"; break;
                case Slider sl: s += $" slider {sl.value:0.##}/{sl.maxValue:0.##}"; break;
                // A RawImage adds nothing unless its texture is wider than one pixel, and it does
                // not fall through to the Graphic case.
                case RawImage r: s += r.texture is Texture tex && tex.width > 1 ? $" image {tex.width}x{tex.height} shown {r.rectTransform.sizeDelta.x:0}x{r.rectTransform.sizeDelta.y:0}" : ""; break;
                case Graphic g: s += " " + Name(g.color); break;
                case MonoBehaviour m: s += $" [{m.GetType().Name}]"; break;
            }
        return s;
    }

    /// <summary>
    /// Reverse lookup by exact colour equality in Scenes.colors, dropping "editor " so "editor red"
    /// prints "red". With no match, FirstOrDefault gives a null key and Color.ToString is used.
    /// </summary>
    static string Name(Color c) => Scenes.colors.FirstOrDefault(p => p.Value == c).Key?.Replace("editor ", "") ?? c.ToString();
}
