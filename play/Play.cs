// The play host: the part that Unity's scene files, player loop and keyboard do for the scripts.
// It builds the four scenes with their inspector fields filled (blank placeholder models and clips)
// and turns typed lines into keys, waits and button clicks, printing the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

// The builders must be registered before Load, because Load looks the scene up by name in
// Engine.scenes and an unknown name throws.
Host.Register();
// An optional first argument names the starting scene, so a run can open straight into STAGE1 or
// the high scores.
Engine.Load(args.Length > 0 ? args[0] : "TitleScene");
Console.Write(Host.Screen());
// Input ends either at end of stream or when a script calls Application.Quit, which prints "quit"
// and sets the flag.
for (string line; !Application.quit && (line = Console.ReadLine()) != null;)
{
    Host.Run(line);
    Console.Write(Host.Screen());
}

public static class Host
{
    public static void Register()
    {
        Engine.scenes["TitleScene"] = Title;
        Engine.scenes["HiScoreScene"] = Hiscore;
        Engine.scenes["EndingScene"] = Ending;
        // STAGE1 is also the name GameMain reloads for each next stage, so the same builder serves
        // every stage.
        Engine.scenes["STAGE1"] = Stage;
    }

    /// <summary>A KeyCode name holds that key for one frame; `wait SECONDS` runs frames at 50 a
    /// second; `click METHOD` presses that button of the title, if it is shown.</summary>
    public static void Run(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        if (w[0] == "wait" && w.Length > 1)
        {
            // Seconds become whole frames of Time.deltaTime, rounded: at 0.02 s, "wait 1.1" runs
            // 55 frames. The invariant culture keeps the decimal point a dot under any locale. A
            // scene loaded partway through keeps receiving the remaining frames.
            for (int i = (int)Math.Round(double.Parse(w[1], CultureInfo.InvariantCulture) / Time.deltaTime); i > 0 && !Application.quit; i--)
                Engine.Frame();
        }
        else if (w[0] == "click" && w.Length > 1)
        {
            // Buttons are plain objects named after the TitleScene method they stand for, so a
            // click counts only while that object and all its parents are active; OnClick_V1 under
            // PANEL4option, for example, works only with the options panel open.
            var title = Engine.objects.Select(g => g.GetComponent<TitleScene>()).FirstOrDefault(t => t != null);
            if (title != null && Engine.objects.Any(g => g.name == w[1] && g.activeInHierarchy))
                typeof(TitleScene).GetMethod(w[1]).Invoke(title, null);
            else Console.WriteLine("no button " + w[1] + " on the screen");
        }
        else if (Enum.TryParse(w[0], out KeyCode key))
        {
            // The key stays set for exactly one frame, because Engine.Frame clears Input.key at
            // its end.
            Input.key = key;
            Engine.Frame();
        }
        else Console.WriteLine("not understood: " + line);
    }

    /// <summary>
    /// Screen glyphs by object name; "7650"-style popup and enemy-home names are not here, so those
    /// objects are listed separately or not drawn.
    /// </summary>
    private static readonly Dictionary<string, char> CHARS = new Dictionary<string, char>
        { ["BLOCK"] = '#', ["DOT"] = '.', ["DOTB"] = 'o', ["FRUIT"] = 'F', ["EATEN"] = 'e', ["WEAK"] = 'w', ["MONSTER"] = 'M', ["PAC"] = 'C' };

    public static string Screen()
    {
        var s = new StringBuilder($"== {Engine.scene}\n");
        var live = Engine.objects.Where(g => g.activeInHierarchy).ToList();
        // Only the names of active panels are listed, so the line shows which UI panel is open.
        var panels = live.Where(g => g.name.StartsWith("PANEL")).Select(g => g.name).ToList();
        if (panels.Count > 0) s.AppendLine("panels: " + string.Join(" ", panels));
        // Disabled text components are skipped, so a hidden message such as the title's "PUSH
        // SPACE KEY" leaves no line.
        foreach (var t in live.Select(g => g.GetComponent<TextMeshProUGUI>()).Where(t => t != null && t.enabled))
            s.AppendLine($"{t.gameObject.name}: {t.text}");
        foreach (var g in live.Where(g => g.name == "SELECT_YELLOW"))
            s.AppendLine("view marker x: " + g.transform.localPosition.x);
        // The floor or maze, seen from above: blocks fix the bounds, the rest is drawn over them.
        var blocks = live.Where(g => g.name == "BLOCK").Select(g => g.transform.position).ToList();
        // Only BLOCK objects fix the grid bounds; anything outside them, such as title enemies
        // running off the floor, is left out of the picture.
        if (blocks.Count > 0)
        {
            int x0 = (int)Math.Round(blocks.Min(p => p.x)), x1 = (int)Math.Round(blocks.Max(p => p.x));
            int z0 = (int)Math.Round(blocks.Min(p => p.z)), z1 = (int)Math.Round(blocks.Max(p => p.z));
            // Row 0 is the highest z (row = z1 - z), matching the maze text in GameMain, where the
            // top line is the far wall.
            var rows = Enumerable.Range(0, z1 - z0 + 1).Select(_ => new string(' ', x1 - x0 + 1).ToCharArray()).ToArray();
            // Drawing runs in the order of "#.oFewMC", so a later glyph overwrites an earlier one
            // on the same cell: the player C covers a dot, an enemy M covers a block.
            foreach (var g in live.Where(g => CHARS.ContainsKey(g.name)).OrderBy(g => "#.oFewMC".IndexOf(CHARS[g.name])))
            {
                int x = (int)Math.Round(g.transform.position.x) - x0, z = z1 - (int)Math.Round(g.transform.position.z);
                if (x >= 0 && x <= x1 - x0 && z >= 0 && z <= z1 - z0)
                    rows[z][x] = g.GetComponent<Animator>()?.GetBool("isDETH") == true ? 'X' : CHARS[g.name];
            }
            foreach (var r in rows) s.AppendLine(new string(r));
        }
        if (Engine.scene == "STAGE1")
            s.AppendLine($"score {GameMain.score} dots {GameMain.NO_OF_DOTS} lives {GameController.PAC_LEFT}");
        // Score popups are prefabs named with their points ("200", "1000"), so any active object
        // with an integer name is listed as a popup.
        var popups = live.Where(g => int.TryParse(g.name, out _)).Select(g => g.name).ToList();
        if (popups.Count > 0) s.AppendLine("popups: " + string.Join(" ", popups));
        return s.ToString();
    }

    /// <summary>
    /// The constructor puts the object into the open scene; Engine.Prefab then takes it and its
    /// children out again, so it is only seen through copies that Instantiate makes. Children are
    /// named after the parent plus their index.
    /// </summary>
    private static GameObject Prefab(string name, string tag = "Untagged", bool collider = false, int children = 0)
    {
        var g = new GameObject(name) { tag = tag };
        if (collider) g.AddComponent<Collider>();
        for (int i = 0; i < children; i++) Child(name + i, g);
        Engine.Prefab(g);
        return g;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        return g;
    }

    private static TextMeshProUGUI Text(string name, GameObject parent = null, string text = "")
    {
        var t = (parent == null ? new GameObject(name) : Child(name, parent)).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    private static void Title()
    {
        new GameObject("GameController").AddComponent<GameController>();
        var t = new GameObject("TitleScene").AddComponent<TitleScene>();
        t.gameObject.AddComponent<AudioSource>();
        t.PAC = Prefab("PAC");
        // Four title enemies, each with two children, all named MONSTER so Screen draws them as M.
        for (int i = 0; i < 4; i++) t.MONSTERp[i] = Prefab("MONSTER", children: 2);
        t.BLOCK = Prefab("BLOCK");
        t.TITLE = Prefab("TITLE");
        t.PANEL1 = new GameObject("PANEL1");
        t.PANEL2 = new GameObject("PANEL2");
        t.PANEL3 = new GameObject("PANEL3");
        t.PANEL4option = new GameObject("PANEL4option");
        // As a child of PANEL2 the marker is shown only while the view-choice panel is active;
        // -596 is its starting x.
        t.SELECT_YELLOW = Child("SELECT_YELLOW", t.PANEL2);
        t.SELECT_YELLOW.transform.localPosition = new Vector3(-596, 0, 0);
        // The option button object is named after its method so "click OnClick_option" finds it
        // shown.
        t.OPT_BUTTION = new GameObject("OnClick_option");
        foreach (var b in new[] { "OnClick_V1", "OnClick_V2", "OnClick_V3", "OnClick_optionCLOSE" }) Child(b, t.PANEL4option);
        t.t_SCORE = Text("t_SCORE");
        t.t_HISCORE = Text("t_HISCORE");
        t.mess = Text("mess", t.PANEL1, "PUSH SPACE KEY");
        for (int i = 0; i < 5; i++) t.OPT_VALUE[i] = Text("OPT_VALUE" + i, t.PANEL4option);
        t.sound_start = Clip("sound_start");
        t.sound_game_start = Clip("sound_game_start");
        t.sound_SELECT = Clip("sound_SELECT");
    }

    private static void Hiscore()
    {
        var h = new GameObject("HiscoreScene").AddComponent<HiscoreScene>();
        for (int i = 0; i < 8; i++)
        {
            h.HI_SCORE[i] = Text("HI_SCORE" + i);
            h.ROUND[i] = Text("ROUND" + i);
            h.VM[i] = Text("VM" + i);
        }
    }

    private static void Ending()
    {
        var e = new GameObject("EndingScene").AddComponent<EndingScene>();
        e.gameObject.AddComponent<AudioSource>();
        e.PAC = Prefab("PAC");
        e.t_SCORE = Text("t_SCORE");
        e.t_HISCORE = Text("t_HISCORE");
        e.END2 = Clip("END2");
    }

    private static void Stage()
    {
        var m = new GameObject("GameMain").AddComponent<GameMain>();
        m.PAC = Prefab("PAC");
        var p = m.PAC.AddComponent<PACMAN>();
        m.PAC.AddComponent<AudioSource>();
        m.PAC.AddComponent<Animator>();
        // Popup prefabs carry their points as names, which Screen lists under "popups".
        p.MON_SCORE_ = new[] { "200", "400", "1600", "7650" }.Select(n => Prefab(n)).ToArray();
        p.FRUIT_SCORE_ = new[] { Prefab("1000"), Prefab("2000") };
        p.sound_pac = Clip("sound_pac");
        p.sound_pac_BIG = Clip("sound_pac_BIG");
        p.sound_pac_DOWN = Clip("sound_pac_DOWN");
        p.sound_kowai = Clip("sound_kowai");
        p.sound_MONEAT = Clip("sound_MONEAT");
        m.BLOCK = Prefab("BLOCK");
        m.DOT = Prefab("DOT", "DOT", true);
        m.DOTB = Prefab("DOTB", "DOTB", true);
        m.FRUIT = Prefab("FRUIT", "FRUIT", true);
        for (int i = 0; i < 4; i++)
        {
            // MONSTERp follows GameMain's m*4+i layout: 0-3 normal (tagged MONSTER, with two
            // children), 4-7 weak (tagged with the enemy index as text, "0" to "3"), 8-11 eaten
            // (no collider).
            m.MONSTERp[i] = Prefab("MONSTER", "MONSTER", true, 2);
            // Each normal enemy gets its own looping source, which GameMain starts for all four
            // when sound is on.
            m.MONSTERp[i].AddComponent<AudioSource>().clip = Clip("sound_monster");
            m.MONSTERp[4 + i] = Prefab("WEAK", i.ToString(), true);
            m.MONSTERp[8 + i] = Prefab("EATEN");
        }
    }
}
