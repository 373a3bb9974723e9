// The player: does Unity's part for Stockmate's scripts (the start of the program). Builds scene 0, runs the frame loop
// of the Unity stand-in and turns typed commands (one a line on standard input) into clicks, key presses and looks at the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using StarterAssets;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

static class Program
{
    const string Help = "commands: press PATH[#k] | type PATH TEXT | click e2 | middle e2 | key esc | hover PATH | unhover | drag DX DY | show | wait S | quit";
    static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    static float waitUntil;
    static GameObject hovered;
    static bool resetLook;

    static int Main(string[] args)
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "src", "Stockmate.csproj"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        StandIn.DataPath = Path.Combine(root, "src", "Assets");
        StandIn.PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Stockmate");
        Directory.CreateDirectory(StandIn.PersistentDataPath);
        Scene.Spectate = args.Contains("--spectate");
        StandIn.BuildScene = Scene.Build;
        StandIn.BeforeFrame = NextCommand;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();
        Console.WriteLine(Help);
        StandIn.Run();
        return 0;
    }

    static float Now => (float)Environment.TickCount64 / 1000;

    static void NextCommand()
    {
        if (resetLook)
        {
            resetLook = false;
            Find("/PlrController").First().GetComponent<StarterAssetsInputs>().look = Vector2.zero;
        }
        // Like a loading screen: typed commands wait until the game's engine has started.
        Stockfish engine = GameObject.Find("/GameHandler")?.GetComponent<Stockfish>();
        if (engine != null && !engine.IsReady) return;
        if (Now < waitUntil || !lines.TryTake(out string line)) return;
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        Console.WriteLine("> " + line.Trim());
        PlayerInput input = Find("/PlrController").First().GetComponent<PlayerInput>();
        switch (words[0])
        {
            case "press":
                Button button = Nth(words.ElementAtOrDefault(1))?.GetComponent<Button>();
                if (button == null) Console.WriteLine("no button there");
                else if (button.interactable) button.onClick.Invoke();
                break;
            case "type":
                InputField field = Find(words.ElementAtOrDefault(1)).FirstOrDefault()?.GetComponent<InputField>();
                if (field == null) Console.WriteLine("no input field there");
                else field.text = words.ElementAtOrDefault(2) ?? "";
                break;
            case "click":
            case "middle":
                Match square = Regex.Match(words.ElementAtOrDefault(1) ?? "", "^([a-h])([1-8])$");
                if (!square.Success) { Console.WriteLine("usage: " + words[0] + " e2"); break; }
                StandIn.MouseTo(new Vector2((square.Groups[1].Value[0] - 'a') * 100, (square.Groups[2].Value[0] - '1') * 100));
                StandIn.MouseButton(words[0] == "click" ? 0 : 2);
                input.Send(words[0] == "click" ? "OnClick" : "OnMiddleClick");
                break;
            case "key":
                if (words.ElementAtOrDefault(1) == "esc") input.Send("OnCloseApp");
                else Console.WriteLine("keys: esc");
                break;
            case "hover":
                Unhover();
                hovered = Nth(words.ElementAtOrDefault(1));
                if (hovered == null) { Console.WriteLine("nothing there"); break; }
                StandIn.MouseTo(new Vector2(960, 540));
                foreach (IPointerEnterHandler h in hovered.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData());
                break;
            case "unhover":
                Unhover();
                break;
            case "drag":
                string[] delta = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (delta.Length != 3 || !float.TryParse(delta[1], out float dx) || !float.TryParse(delta[2], out float dy)) { Console.WriteLine("usage: drag DX DY"); break; }
                input.GetComponent<StarterAssetsInputs>().look = new Vector2(dx, dy);
                StandIn.MouseButton(1);
                resetLook = true;
                break;
            case "show":
                Show();
                break;
            case "wait":
                waitUntil = Now + (float.TryParse(words.ElementAtOrDefault(1), out float s) ? s : 1);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    static void Unhover()
    {
        if (hovered) foreach (IPointerExitHandler h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData());
        hovered = null;
    }

    static string PathOf(GameObject go) => (go.transform.parent == null ? "" : PathOf(go.transform.parent.gameObject)) + "/" + go.name;

    // Active objects at a path ("/A/B" from the root, or one ending in "A/B").
    static List<GameObject> Find(string path) => path == null ? new List<GameObject>() :
        StandIn.AllObjects().Where(g => g.activeInHierarchy && (PathOf(g) == path || PathOf(g).EndsWith("/" + path.TrimStart('/')))).ToList();

    // PATH#k: the k-th of several objects at one path.
    static GameObject Nth(string path)
    {
        if (path == null) return null;
        Match m = Regex.Match(path, "^(.*)#(\\d+)$");
        List<GameObject> found = Find(m.Success ? m.Groups[1].Value : path);
        int k = m.Success ? int.Parse(m.Groups[2].Value) : 1;
        return k >= 1 && k <= found.Count ? found[k - 1] : null;
    }

    // A UI object is on screen when it and its parents are active and their rectangles' centres lie inside the 1920x1080 canvas.
    static bool OnScreen(GameObject go)
    {
        if (!go.activeInHierarchy || !(go.transform is RectTransform)) return false;
        Vector2 centre = Vector2.zero;
        foreach (Transform t in Chain(go.transform).Skip(1))
        {
            RectTransform r = (RectTransform)t;
            centre = centre + (Vector2)r.localPosition + new Vector2((0.5f - r.pivot.x) * r.sizeDelta.x, (0.5f - r.pivot.y) * r.sizeDelta.y);
            if (Math.Abs(centre.x) > 960 || Math.Abs(centre.y) > 540) return false;
        }
        return true;
    }

    static IEnumerable<Transform> Chain(Transform t) => t.parent == null ? new[] { t } : Chain(t.parent).Append(t);

    // Rich text without its tags; a colour other than white stays as [#rrggbb].
    static string Plain(string text) => Regex.Replace(Regex.Replace(text ?? "", "<color=(#(?!ffffff)[0-9a-fA-F]{6})[0-9a-fA-F]*>", "[$1]"), "<[^>]*>", "").Replace("\n", " / ").Trim();

    static void Show()
    {
        GameHandler gh = Find("/GameHandler").FirstOrDefault()?.GetComponent<GameHandler>();
        Dictionary<(int, int), char> marks = new Dictionary<(int, int), char>();
        Dictionary<(int, int), char> pieces = new Dictionary<(int, int), char>();
        (int, int) Square(Vector3 p) => ((int)Math.Round(p.x), (int)Math.Round(p.z));
        foreach (GameObject g in StandIn.AllObjects().Where(g => g.activeInHierarchy))
        {
            PieceInfo piece = g.GetComponent<PieceInfo>();
            if (piece != null && gh != null && gh.PieceNameConversion.TryGetValue(piece.PieceName ?? "", out string letter))
                pieces[Square(g.transform.position)] = piece.isWhite ? char.ToUpper(letter[0]) : letter[0];
            else if (g.name.StartsWith("LegalMove")) marks[Square(g.transform.position)] = '*';
            else if (g.name.StartsWith("BestMove")) marks[Square(g.transform.position)] = '+';
            else if (g.name.StartsWith("OkayMove")) marks[Square(g.transform.position)] = '~';
            else if (g.name.StartsWith("HolyTile")) marks.TryAdd(Square(g.transform.position), '^');
        }
        for (int rank = 7; rank >= 0; rank--)
        {
            string row = (rank + 1) + " ";
            for (int file = 0; file < 8; file++)
                row += " " + (marks.TryGetValue((file, rank), out char m) ? m : ' ') + (pieces.TryGetValue((file, rank), out char p) ? p : '.');
            Console.WriteLine(row);
        }
        Console.WriteLine("    a  b  c  d  e  f  g  h    (* legal move, + best move, ~ okay move, ^ holy tile)");
        GameObject target = Find("/PlrController/CameraTarget").FirstOrDefault();
        if (target != null) Console.WriteLine($"view: yaw {target.transform.eulerAngles.y:F0}, pitch {target.transform.eulerAngles.x:F0}");
        Dictionary<string, int> seen = new Dictionary<string, int>();
        Dictionary<string, int> counts = StandIn.AllObjects().Where(o => o.activeInHierarchy).GroupBy(PathOf).ToDictionary(p => p.Key, p => p.Count());
        foreach (GameObject g in StandIn.AllObjects().Where(OnScreen))
        {
            string path = PathOf(g);
            int k = seen[path] = seen.GetValueOrDefault(path) + 1;
            string at = counts[path] > 1 ? path + "#" + k : path;
            if (g.GetComponent<Button>() is Button b)
                Console.WriteLine($"[button] {at}: {string.Join(" | ", b.GetComponentsInChildren<Text>().Select(t => Plain(t.text)).Where(t => t != ""))}{(b.interactable ? "" : " (not interactable)")}");
            else if (g.GetComponent<InputField>() is InputField f) Console.WriteLine($"[input] {at}: {f.text}");
            else if (g.GetComponent<TrinketIcons>() != null) Console.WriteLine($"[icon] {at}");
            else if (g.name == "EvalWhite") Console.WriteLine($"[bar] {at}: {-((RectTransform)g.transform).sizeDelta.y:F0}");
            else
            {
                string text = g.GetComponent<Text>()?.text ?? g.GetComponent<TextMeshProUGUI>()?.text;
                if (!string.IsNullOrWhiteSpace(Plain(text)) && g.GetComponentInParent<Button>() == null) Console.WriteLine($"{at}: {Plain(text)}");
            }
        }
    }
}
