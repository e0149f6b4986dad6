// The host's screen: the loaded scenes as text (texts, toasts, buttons, audio), and button presses by name.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class GameScreen
{
    public static string Render()
    {
        var sb = new StringBuilder();
        foreach (var notice in EnginePlayer.Notices) sb.AppendLine("* " + notice);
        var buttons = Pressable();
        foreach (var scene in EnginePlayer.LoadedScenes.Append("DontDestroyOnLoad"))
        {
            var lines = new List<string>();
            var objects = EnginePlayer.SceneObjects(scene).ToList();
            foreach (var go in objects.Where(g => g.activeInHierarchy))
            {
                var text = go.GetComponent<Text>();
                if (go.GetComponent<AlertToast>() is AlertToast toast) lines.Add("[toast " + toast.position + "] " + OneLine(text.text));
                else if (text != null && text.text.Length > 0 && !buttons.Any(b => IsUnder(go.transform, b.button.transform)))
                    lines.Add(go.name + ": " + OneLine(text.text));
                foreach (var audio in go.GetComponents<AudioSource>())
                {
                    if (audio.isPlaying) lines.Add($"audio {go.name}: {audio.clip.name} {audio.time:F1}/{audio.clip.length:F1}s");
                    foreach (var shot in audio.oneShots) lines.Add($"audio {go.name}: {shot.clip.name} (once)");
                }
            }
            var pressable = buttons.Where(b => objects.Contains(b.button.gameObject)).Select(b => "[" + b.label + Caption(b.button) + "]");
            if (pressable.Any()) lines.Add("buttons: " + string.Join(" ", pressable));
            if (lines.Count > 0) sb.AppendLine("== " + scene).AppendLine("  " + string.Join("\n  ", lines));
        }
        return sb.ToString();
    }

    /** Presses the button of that name; false when no button can be pressed by it. */
    public static bool Press(string name)
    {
        var match = Pressable().FirstOrDefault(b => b.label == name);
        match.button?.onClick.Invoke();
        return match.button != null;
    }

    /** Active, enabled buttons by name: a scene's handler buttons by their handler, the game's own by their text;
     *  where several share a name, the text of the cell they stand in comes first. */
    public static List<(string label, Button button)> Pressable()
    {
        var buttons = EnginePlayer.LoadedScenes.SelectMany(EnginePlayer.SceneObjects).Where(g => g.activeInHierarchy)
            .Select(g => g.GetComponent<Button>()).Where(b => b != null && b.enabled && b.interactable)
            .Select(b => (label: b.onClick.persistentCount > 0 ? b.gameObject.name : FirstText(b.transform, null), button: b))
            .Where(b => !string.IsNullOrEmpty(b.label)).ToList();
        return buttons.Select(b => buttons.Count(o => o.label == b.label) > 1 ? (CellText(b.button) + " " + b.label, b.button) : b).ToList();
    }

    static string CellText(Button button)
    {
        for (var p = button.transform.parent; p != null; p = p.parent)
            if (FirstText(p, button.transform) is string text) return text;
        return "";
    }

    /** The button's other texts, e.g. an answer's option or a ticked era's mark. */
    static string Caption(Button button)
    {
        var texts = button.gameObject.GetComponentsInChildren<Text>().Where(t => t.isActiveAndEnabled && t.text.Length > 0).Select(t => OneLine(t.text));
        if (button.onClick.persistentCount == 0) texts = texts.Skip(1);
        return texts.Any() ? " (" + string.Join(", ", texts) + ")" : "";
    }

    static string FirstText(Transform root, Transform skip) => root.gameObject.GetComponentsInChildren<Text>()
        .Where(t => t.isActiveAndEnabled && t.text.Length > 0 && !IsUnder(t.transform, skip))
        .Select(t => OneLine(t.text)).FirstOrDefault();

    static bool IsUnder(Transform t, Transform ancestor)
    {
        for (; t != null; t = t.parent) if (t == ancestor) return true;
        return false;
    }

    static string OneLine(string text) => text.Trim().Replace("\n", " / ");
}
