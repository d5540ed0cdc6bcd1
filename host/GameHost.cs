/*
 * Drives the game from text. The constructor resets the runtime, registers the scene builders,
 * loads the first scene and runs one frame. After that, each Execute call turns one command line
 * into a change to the scene followed by a frame. Commands reach objects through Find, which
 * resolves slash paths that start at a root's name, and show prints the live hierarchy back in the
 * same path form. The call command reaches game code by reflection: it picks a target component or
 * singleton, matches a method by converting the typed words with TryConvert, and prints the result
 * with Format. The only state kept between commands is the object under the simulated mouse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: loads a scene, runs the frames and carries out a player's typed commands.
/// </summary>
public sealed class GameHost
{
    /// <summary>
    /// The object that last got pointer-enter events from Mouse. It is kept across commands so the
    /// next move can send it the matching exit, and it is null until the first mouse command.
    /// </summary>
    GameObject hovered;

    /// <summary>
    /// Registration must come before LoadScene so the builder can be found by name. The closing
    /// Frame runs one frame before the caller's first Show or command.
    /// </summary>
    public GameHost(string scene = "Scenes/Title")
    {
        Runtime.Reset();
        Scenes.Register();
        Runtime.LoadScene(scene);
        Runtime.Frame();
    }

    /// <summary>
    /// Program stops reading lines once this is true; it only mirrors Runtime.quitRequested.
    /// </summary>
    public bool Ended { get { return Runtime.quitRequested; } }

    /// <summary>Carries out one command line and says what it did.</summary>
    public string Execute(string line)
    {
        // This yields at most two pieces: the command word and everything after it (trimmed
        // below), so a path or argument list may itself hold spaces. For "slide Title/x 0.5" the
        // command is slide and rest is "Title/x 0.5".
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string rest = words.Length > 1 ? words[1].Trim() : "";
        string said;
        // show and unknown words return at once without a frame; quit also returns at once, and
        // wait advances time through Runtime.Run itself. Every other case falls through to the
        // single Frame below, so exactly one frame passes after its change.
        switch (words[0])
        {
            case "show": return Show(rest);
            case "quit": Application.Quit(); return "bye";
            case "wait":
                Runtime.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                return "waited " + rest + " s";
            case "click": said = Click(rest); break;
            case "slide": said = Slide(rest); break;
            case "mouse": said = Mouse(rest); break;
            case "release":
                // Only the word "right" selects button 1; any other word, or none, releases button
                // 0.
                Input.ReleaseButton(rest == "right" ? 1 : 0);
                said = "released " + rest;
                break;
            case "call": said = Call(rest); break;
            case "scene":
                Runtime.LoadScene(rest);
                said = "scene " + rest;
                break;
            default: return "unknown command: " + words[0];
        }
        Runtime.Frame();
        return said;
    }

    // ---- the screen

    /// <summary>Every active Text that holds text, every Button, every Slider, and the music; under a
    /// path, also every active Image (its sprite's name, else its own, and its colour where it isn't
    /// white) and every Animator's state.</summary>
    public string Show(string path = "")
    {
        var sb = new StringBuilder();
        if (path != "")
        {
            var go = Find(path);
            if (go == null) return "nothing at " + path;
            Show(go.transform, path, sb, true);
            // The last newline is trimmed so the answer has no empty trailing line; a branch that
            // prints nothing yields "", which Program does not echo.
            return sb.ToString().TrimEnd('\n');
        }
        // The roots are copied to an array first, so the walk works on a snapshot of the root
        // list.
        foreach (var root in Runtime.Roots.ToArray())
            Show(root.transform, root.name, sb, false);
        // The music line appears only when an object named MusicSource exists, has an AudioSource
        // and that source is playing; it prints the clip's name.
        var music = GameObject.Find("MusicSource");
        if (music != null && music.TryGetComponent(out AudioSource source) && source.isPlaying)
            sb.Append("music ").Append(source.clip.name).Append('\n');
        return sb.ToString().TrimEnd('\n');
    }

    static void Show(Transform t, string path, StringBuilder sb, bool images)
    {
        // An object that is inactive in the hierarchy ends the walk here. Its children are
        // inactive too, so the whole branch is left out.
        if (!t.gameObject.activeInHierarchy) return;
        if (images && t.gameObject.TryGetComponent(out Image image) && image.enabled)
        {
            sb.Append("image ").Append(path).Append(": ").Append(image.sprite != null ? image.sprite.name : t.name);
            Color c = image.color;
            // The colour is printed only when it differs from opaque white, with three decimals
            // per channel: red (1, 0.2, 0.2, 1) prints as RGBA(1.000, 0.200, 0.200, 1.000).
            if (c != Color.white)
                sb.Append(" RGBA(").Append(string.Join(", ", new[] { c.r, c.g, c.b, c.a }.Select(x => x.ToString("0.000", CultureInfo.InvariantCulture)))).Append(')');
            sb.Append('\n');
        }
        if (images && t.gameObject.TryGetComponent(out Animator animator) && animator.enabled && animator.state != null)
            sb.Append("animator ").Append(path).Append(": ").Append(animator.state).Append('\n');
        if (t.gameObject.TryGetComponent(out Text text) && text.enabled && text.text != "")
            sb.Append("text ").Append(path).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
        if (t.gameObject.TryGetComponent(out Button button))
            sb.Append("button ").Append(path).Append(button.interactable ? "" : " (off)").Append(button.shownPressed ? " (pressed)" : "").Append('\n');
        if (t.gameObject.TryGetComponent(out Slider slider))
            sb.Append("slider ").Append(path).Append(": ").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append('\n');
        foreach (Transform child in t)
            Show(child, path + "/" + child.name, sb, images);
    }

    /// <summary>The object at a path that starts with a scene root's name ("#N" names a group's N-th
    /// child, as in a list's rows); null where there is none.</summary>
    public static GameObject Find(string path)
    {
        // For example, "MainGame/BoxGenView/group_item/#2" picks the root named MainGame, walks
        // two names and then takes child index 2.
        string[] parts = path.Split('/');
        // Every root whose name matches the first part is tried in turn, so a later root of the
        // same name is searched when an earlier one lacks the rest of the path.
        foreach (var root in Runtime.Roots.ToArray())
        {
            Transform t = root.name == parts[0] ? root.transform : null;
            // A missing name, a non-number or an index outside 0..childCount-1 sets t to null.
            // That ends the loop and moves on to the next root.
            for (int i = 1; i < parts.Length && t != null; i++)
                t = !parts[i].StartsWith("#") ? t.FindExisting(parts[i])
                    : int.TryParse(parts[i].Substring(1), out int n) && n >= 0 && n < t.childCount ? t.GetChild(n) : null;
            if (t != null) return t.gameObject;
        }
        return null;
    }

    string Click(string path)
    {
        var go = Find(path);
        if (go == null || !go.TryGetComponent(out Button button)) return "no button at " + path;
        // A button that is inactive or not interactable is reported and not pressed. Otherwise the
        // click is sent with a fresh PointerEventData.
        if (!button.IsActive() || !button.interactable) return path + " cannot be pressed";
        button.OnPointerClick(new PointerEventData());
        return "clicked " + path;
    }

    string Slide(string args)
    {
        // The value follows the last space, so the path may contain spaces. With no space, or with
        // only one at the very start, space is not above 0 and no slider is looked up.
        int space = args.LastIndexOf(' ');
        var go = space > 0 ? Find(args.Substring(0, space)) : null;
        if (go == null || !go.TryGetComponent(out Slider slider)) return "no slider at " + args;
        slider.value = float.Parse(args.Substring(space + 1), CultureInfo.InvariantCulture);
        // The value is read back from the slider rather than echoing the typed number.
        return "slider at " + slider.value.ToString(CultureInfo.InvariantCulture);
    }

    string Mouse(string path)
    {
        var go = Find(path);
        if (go == null) return "nothing at " + path;
        // The pointer moves to the object's world position even when that object is already
        // hovered. Exit and enter events are sent only when the hovered object changes, the exits
        // for the old object first.
        Input.mousePosition = go.transform.position;
        if (hovered != go)
        {
            if (hovered != null)
                foreach (var h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData());
            hovered = go;
            foreach (var h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData());
        }
        return "mouse on " + path;
    }

    // ---- call CLASS.MEMBER ARGS

    string Call(string args)
    {
        // Arguments are split on spaces with empties dropped, so no single argument can contain a
        // space.
        string[] words = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The last dot separates class from member, so "A.B.Member" resolves to class A.B and
        // member Member.
        int dot = words.Length > 0 ? words[0].LastIndexOf('.') : -1;
        if (dot < 0) return "call CLASS.MEMBER ARGS";
        // The class is looked up only in the assembly that holds GameData.
        Type type = typeof(GameData).Assembly.GetType(words[0].Substring(0, dot));
        string member = words[0].Substring(dot + 1);
        if (type == null) return "no class " + words[0].Substring(0, dot);
        // Instance members act on the first matching component in hierarchy order. When none is
        // found, or the class is not a component, the result of its public static parameterless
        // get method is used; otherwise target stays null.
        object target = FindComponent(type);
        if (target == null && type.GetMethod("get", BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes) is MethodInfo get)
            target = get.Invoke(null, null);
        string[] values = words.Skip(1).ToArray();
        try
        {
            // Overloads are tried in reflection order, and the first whose parameters accept the
            // words wins.
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == member))
                if (TryArguments(m.GetParameters(), values, out object[] parameters))
                {
                    // Static methods are invoked with no target.
                    object result = m.Invoke(m.IsStatic ? null : target, parameters);
                    // a coroutine is run as the turn loop would run it
                    if (result is IEnumerator routine && target is MonoBehaviour runner)
                        return runner.StartCoroutine(routine) != null ? "started " + member : "not started";
                    // the out parameters, each by its name
                    var outs = m.GetParameters().Where(p => p.IsOut).Select(p => p.Name + "=" + Format(parameters[p.Position], 1)).ToArray();
                    if (outs.Length > 0) return string.Join(" ", outs);
                    return m.ReturnType == typeof(void) ? "called " + member : Format(result, 0);
                }
            // Fields and then properties are checked only when no method of that name took the
            // arguments; they are only read.
            var field = type.GetField(member, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (field != null) return Format(field.GetValue(field.IsStatic ? null : target), 0);
            var prop = type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            if (prop != null) return Format(prop.GetValue(prop.GetMethod.IsStatic ? null : target), 0);
        }
        catch (TargetInvocationException e)
        {
            // An exception thrown inside the invoked member is logged with its own stack and
            // reported by its message.
            Debug.LogException(e.InnerException);
            return "error: " + e.InnerException.Message;
        }
        return "no member " + member + " taking " + values.Length + " argument(s)";
    }

    static Component FindComponent(Type type)
    {
        if (!typeof(Component).IsAssignableFrom(type)) return null;
        // Roots are pushed in reverse and children from last to first, so the pops follow
        // hierarchy order depth first: a root, its first child and that child's whole subtree,
        // then the next child. Inactive objects are searched too.
        var stack = new Stack<Transform>(Runtime.Roots.Select(r => r.transform).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            foreach (var c in t.gameObject.GetComponents<Component>())
                if (type.IsInstanceOfType(c)) return c;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
        return null;
    }

    /// <summary>The typed values in the order of the parameters; out parameters are not typed.</summary>
    static bool TryArguments(ParameterInfo[] ps, string[] values, out object[] parameters)
    {
        // Take M(int a, out int b, bool c = false) with the words ["3"]. a becomes 3, b's slot is
        // left null for Invoke to fill, and c takes its default. next ends at 1, equal to the word
        // count, so the match succeeds.
        parameters = new object[ps.Length];
        int next = 0;
        for (int i = 0; i < ps.Length; i++)
        {
            if (ps[i].IsOut) continue;
            if (next >= values.Length)
            {
                if (!ps[i].HasDefaultValue) return false;
                parameters[i] = ps[i].DefaultValue;
            }
            else if (!TryConvert(values[next++], ps[i].ParameterType, out parameters[i])) return false;
        }
        // Leftover words reject the method, so an overload with fewer parameters never swallows
        // extra arguments.
        return next == values.Length;
    }

    /// <summary>Numbers, true/false, enum names, comma lists for arrays ("[]" an empty one), a general
    /// by his id and a ruler by his id name.</summary>
    static bool TryConvert(string s, Type t, out object value)
    {
        value = null;
        if (t == typeof(GenData))
        {
            // A general is given by a short number and fetched through GameData. The match fails
            // when the number doesn't parse or the lookup yields null.
            value = short.TryParse(s, out short gen) ? GameData.get().GetGenData(gen) : null;
            return value != null;
        }
        if (t == typeof(MasterData))
        {
            // A ruler is given by its MasterID name, or by a number, since Enum.TryParse accepts
            // both.
            value = Enum.TryParse(s, out MasterID master) ? GameData.get().GetMasterData(master) : null;
            return value != null;
        }
        if (t.IsArray)
        {
            // Items are split on commas with no trimming and converted one by one, so "1,2,3" for
            // an int array gives three elements.
            string[] items = s == "[]" ? new string[0] : s.Split(',');
            var array = Array.CreateInstance(t.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                if (!TryConvert(items[i], t.GetElementType(), out object item)) return false;
                array.SetValue(item, i);
            }
            value = array;
            return true;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            // A list is converted as the matching array and passed to the List constructor that
            // takes a collection, so the same comma syntax applies.
            bool ok = TryConvert(s, t.GetGenericArguments()[0].MakeArrayType(), out object items);
            value = ok ? Activator.CreateInstance(t, items) : null;
            return ok;
        }
        // Enum names or numbers are accepted, as Enum.TryParse allows.
        if (t.IsEnum) return Enum.TryParse(t, s, out value);
        if (t == typeof(string)) { value = s; return true; }
        // bool.TryParse accepts true or false in any letter case.
        if (t == typeof(bool)) { bool ok = bool.TryParse(s, out bool b); value = b; return ok; }
        try
        {
            // Everything else goes through Convert.ChangeType with invariant culture, so decimals
            // use a dot. Format and overflow errors are caught and count as no match.
            value = Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            return value != null;
        }
        catch (Exception) { return false; }
    }

    /// <summary>A value as text; an object as its public fields.</summary>
    static string Format(object v, int depth)
    {
        switch (v)
        {
            case null: return "null";
            case string s: return s;
            // Numbers and enums print in invariant culture, so 1.5f prints as 1.5 on any locale.
            case IFormattable f when v.GetType().IsPrimitive || v is Enum: return f.ToString(null, CultureInfo.InvariantCulture);
            // bool is handled separately so it prints in lowercase; its own ToString gives True or
            // False.
            case bool b: return b ? "true" : "false";
            case UnityEngine.Object o: return o.name;
        }
        // Depth counts nesting: the top value is 0, and a collection's items or an object's fields
        // go one deeper. Anything past depth 1 that is not a simple value prints via ToString. A
        // List<int> returned from a call prints as [1, 2], but one held in an out value's field
        // prints only its ToString.
        if (depth > 1) return v.ToString();
        // Dictionaries are tested before other enumerables so they print as {key: value} pairs.
        if (v is IDictionary d)
            return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => Format(k, depth + 1) + ": " + Format(d[k], depth + 1))) + "}";
        if (v is IEnumerable e)
            return "[" + string.Join(", ", e.Cast<object>().Select(x => Format(x, depth + 1))) + "]";
        var fields = v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
        // Objects with no public instance fields fall back to ToString, whatever properties they
        // have.
        if (fields.Length == 0) return v.ToString();
        return string.Join(" ", fields.Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1)));
    }
}
