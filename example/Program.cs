// Plays Unity's part for one screen on the stand-in: loads the UXML, places the library's
// components, steps frames, then takes the user's actions from standard input, one a line,
// and prints the visual tree after each.
using System;
using System.Data;
using System.IO;
using System.Linq;
using ElvaTro.MarkSystem;
using ElvaTro.UX;
using UnityEngine;
using UnityEngine.UIElements;

// Adding the component makes this thread the host's main thread and runs the component's Awake and
// OnEnable.
var document = new GameObject("screen").AddComponent<UIDocument>();
// The tree is cloned on the first read of rootVisualElement, so the asset must be set before the
// next line; with no argument, screen.uxml beside the program is read.
document.visualTreeAsset = new VisualTreeAsset(File.ReadAllText(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "screen.uxml")));
var root = document.rootVisualElement;
// No layout engine runs, so rectangles for pointer picking are set by hand; only the root and
// nav-home get one.
root.layout = new Rect(0, 0, 800, 600);
root.Q("nav-home").layout = new Rect(0, 0, 100, 30);
Screen.height = 600;

// Each component's GameObject is parented to the document so GetComponentInParent finds the
// UIDocument, and the GameObject's name is the element name the component binds to.
T Place<T>(string name) where T : Component, new()
{
    var gameObject = new GameObject(name);
    gameObject.transform.parent = document.transform;
    return gameObject.AddComponent<T>();
}

var windows = new GameObject("windows").AddComponent<UXWindowManager>();
foreach (var page in new[] { "home", "mods" })
    windows.windows.Add(new UXWindowElement().SetField("name", page).SetField("navigation", Place<UXButton>("nav-" + page)).SetField("window", Place<UXWindow>("win-" + page)));
windows.startElement = windows.windows[0].Navigation;
Place<UXTextField>("name-field");
Place<UXToggle>("sound-toggle");
var table = Place<UXTable>("grid");
var builder = Place<UXBuilder>("list").SetField("visualTreeAsset", new VisualTreeAsset("<UXML><Label text='built item' /></UXML>"))
    .SetField("visualElementProvider", new GetVisualElementFromUIDocument().SetField("document", document).SetField("path", "list"));
document.gameObject.AddComponent<UXMarkSystem>().SetField("template", new VisualTreeAsset("<UXML><Label text='marker' /></UXML>"));
document.gameObject.AddComponent<UXDotNetSdkRoslynService>();
document.gameObject.AddComponent<UXToolTips>();
Host.SetPointer(new Vector2(400, 300), false);
// Eight frames run Start on every component added above, binding their elements, and give posted
// continuations frames to run before the actions below use them.
Host.Step(8);

var scores = new DataTable();
scores.Columns.Add("player");
scores.Columns.Add("score");
// Both columns hold strings, so the score is stored as "12".
scores.Rows.Add("Ann", 12);
table.Set(scores);
builder.Build<Label>();
var moving = new Moving();
// DI.Get gives null when nothing is registered under IMarkSystem, so the setup above must have
// registered one.
DI.Get<IMarkSystem>().Register(moving);
Print(root, 0);

for (string line; (line = Console.ReadLine()) != null;)
{
    // Splitting into at most three parts keeps the spaces of typed text: "type name-field Ann Lee"
    // gives name-field and "Ann Lee". A blank line gives no words and falls to the help text.
    var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    var frames = 1;
    switch (words.FirstOrDefault())
    {
        // An unknown name is skipped, and Click does nothing on a disabled button.
        case "click": root.Q<Button>(words[1])?.Click(); break;
        case "type": root.Q<TextField>(words[1]).value = words.ElementAtOrDefault(2) ?? ""; break;
        // Flips the value through its setter, so change callbacks run.
        case "toggle": root.Q<Toggle>(words[1]).value ^= true; break;
        case "mouse": Host.SetPointer(new Vector2(float.Parse(words[1]), float.Parse(words[2])), true); break;
        case "frames": frames = int.Parse(words[1]); break;
        case "print": break;
        // continue skips both stepping and printing.
        default: Console.WriteLine("actions: click NAME, type NAME TEXT, toggle NAME, mouse X Y, frames N, print"); continue;
    }
    // Each frame advances the marked object 5 px: after "frames 3" from frame 0 it sits at x 15.
    for (var i = 0; i < frames; i++, moving.frame++) Host.Step();
    Print(root, 0);
}

// Prints one line per element, indented two spaces a level; a hidden element is printed with its
// mark, but its children are not.
static void Print(VisualElement element, int depth)
{
    var hidden = element.style.display == DisplayStyle.None || !element.visible;
    var content = element switch
    {
        TextElement text => $" \"{text.text}\"",
        TextField field => $" [{field.value}]",
        Toggle toggle => toggle.value ? " [x]" : " [ ]",
        _ => ""
    };
    var classes = string.Concat(element.GetClasses().Select(c => " ." + c));
    Console.WriteLine($"{new string(' ', depth * 2)}{element.GetType().Name} {element.name}{content}{(hidden ? " hidden" : "")}{(element.enabledSelf ? "" : " disabled")}{classes}");
    for (var i = 0; !hidden && i < element.childCount; i++)
        Print(element[i], depth + 1);
}

/// <summary>An object of the game that moves 5 px a frame, marked on the screen.</summary>
class Moving : IMarkObject
{
    public int frame;
    public int Id => 1;
    /// <summary>
    /// x wraps at 800: frame 161 gives 805 % 800 = 5.
    /// </summary>
    public Vector3 Position => new(frame * 5 % 800, 50, 0);
}
