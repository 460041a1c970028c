// The engine's part, not the game's: turns typed commands into taps, frames and network changes,
// and prints what a player would see.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Scenes.Register must run before Engine.LoadScene(0), since it hands the scene builders to
    /// Engine. One Engine.Frame follows the load before any command is taken.
    /// </summary>
    public static void Start()
    {
        Scenes.Register();
        Engine.LoadScene(0);
        Engine.Frame();
    }

    public static void Execute(string line)
    {
        // Splits at the first space only, so "type Username my name" gives "type" and "Username my
        // name". A blank line becomes "" and reaches the empty case.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "click":
                // Find prints a notice and returns null when nothing active has that name. The
                // command then stops, with no tap and no frame.
                GameObject target = Find(rest);
                if (target == null) return;
                // A Button's onClick is preferred. Otherwise the first IPointerClickHandler gets a
                // new PointerEventData, and an object with neither takes the tap with no effect.
                Engine.Tap(() =>
                {
                    if (target.GetComponent<Button>() is Button button) button.onClick.Invoke();
                    else target.GetComponent<IPointerClickHandler>()?.OnPointerClick(new PointerEventData());
                });
                Engine.Frame();
                break;
            case "tap":
                // The same tap-then-frame pair as click, but with a null action, so no object's
                // handler is invoked from here.
                Engine.Tap(null);
                Engine.Frame();
                break;
            case "type":
                // parts[0] names the object and parts[1] is the text, spaces included. "type
                // Username" alone sets the text to "".
                string[] parts = rest.Split(' ', 2);
                TMP_InputField field = Find(parts[0])?.GetComponent<TMP_InputField>();
                if (field == null) return;
                field.text = parts.Length > 1 ? parts[1] : "";
                // onEndEdit is invoked by hand after the text is set, so its listeners receive the
                // new text as if editing had ended.
                field.onEndEdit.Invoke(field.text);
                Engine.Frame();
                break;
            case "wait":
                // The invariant culture makes "wait 0.5" read the same on every machine. Text that
                // is not a number throws FormatException out of Execute.
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "screen":
                Console.Write(Screen());
                break;
            case "offline":
                // Neither network command runs a frame. Only the reachability value changes.
                Application.internetReachability = NetworkReachability.NotReachable;
                break;
            case "online":
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    private static GameObject Find(string name)
    {
        // GameObject.Find returns only active objects, which is why the notice says "active".
        GameObject found = GameObject.Find(name);
        if (found == null) Console.WriteLine("nothing active is called " + name);
        return found;
    }

    /// <summary>Each active text, click target, picture, item and bin with its position, then the mixer.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder("-- screen --\n");
        // One line per object active in the hierarchy, in the order Engine.Live yields them.
        foreach (GameObject g in Engine.Live().Where(g => g.activeInHierarchy))
        {
            TextMeshProUGUI text = g.GetComponent<TextMeshProUGUI>();
            // The label is empty unless there is an enabled TextMeshProUGUI. For example,
            // "GAME\nOVER" with Underline set gives ` "GAME OVER" underlined`.
            string label = text != null && text.enabled ? $" \"{text.text.Replace("\n", " ")}\"" + (text.fontStyle.HasFlag(FontStyles.Underline) ? " underlined" : "") : "";
            string kind;
            // The first match wins, in this order: item, bin, click target, input, text, image. A
            // labelled Button therefore prints as a button, and an object matching nothing is
            // skipped.
            if (g.GetComponent<Item>() is Item item)
                kind = $"item {item.GetItemName()} ({(item.IsTrash() ? item.GetTrashType() : "power-up")})";
            else if (g.GetComponent<Container>() != null || g.GetComponent<TutorialContainer>() != null)
                kind = "bin " + g.name + (g.transform.GetComponentInParent<Canvas>()?.overrideSorting == true ? " highlighted" : "");
            else if (g.GetComponent<Button>() != null || g.GetComponent<IPointerClickHandler>() != null)
                kind = "button " + g.name + label;
            else if (g.GetComponent<TMP_InputField>() is TMP_InputField input)
                kind = $"input {g.name} \"{input.text}\"";
            else if (label != "")
                kind = "text " + g.name + label;
            else if (g.GetComponent<Image>() != null)
                kind = "image " + g.name;
            else
                continue;
            // Scale is read from x alone and printed only when it is more than 0.001 from 1. For
            // example, 1.25 prints " scale 1.25", while 1.0004 prints nothing.
            float scale = g.transform.localScale.x;
            screen.Append(kind).Append(" at ").Append(g.transform.position)
                .Append(Math.Abs(scale - 1f) > 0.001f ? FormattableString.Invariant($" scale {scale:0.00}") : "").Append('\n');
        }
        // Both volumes come from the shared Scenes.Mixer and are rounded to whole decibels, so
        // -80.3 prints as -80.
        Scenes.Mixer.GetFloat("Music Volume", out float music);
        Scenes.Mixer.GetFloat("SoundEffects Volume", out float effects);
        return screen.Append(FormattableString.Invariant($"mixer: Music Volume {music:0} dB, SoundEffects Volume {effects:0} dB\n")).ToString();
    }
}
