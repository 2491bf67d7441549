// Does Unity's part for Pibbot: builds each scene from code, runs its frames, takes the player's
// keys and clicks as typed lines from standard input and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Index of the loaded scene: 0 is the title, 1 the shop and any other value the round.
/// </summary>
public static class Host
{
    public static int Scene;
    /// <summary>
    /// Objects already sent Start; Load empties it along with the scene.
    /// </summary>
    static readonly HashSet<GameObject> started = new HashSet<GameObject>();
    static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>
    {
        ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["space"] = KeyCode.Space
    };

    /// <summary>
    /// Answers each line of standard input with the screen after it, until ReadLine gives null at
    /// the end of input.
    /// </summary>
    public static void Main()
    {
        Load(0);
        Console.Write(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(Play(line));
        }
    }

    public static void Load(int scene)
    {
        // Cleared first, or the frame at the end of this method would find the request that caused
        // this load and load again without end.
        SceneManager.requested = null;
        GameObject.All.Clear();
        started.Clear();
        Scene = scene;
        if (scene == 0)
        {
            var title = Add<TitleScreen>("Title");
            AddButton("start", title.StartGame);
            AddButton("clear", title.ClearSaveData);
        }
        else if (scene == 1)
        {
            Shop();
        }
        else
        {
            Round();
        }
        // One frame runs so the new objects get Start and Update before the first screen; a load
        // requested in that frame re-enters Load.
        Frame();
    }

    // A button's name clicks it; "hover NAME" points at a shop button; else keys joined by + (or wait), held for N frames
    public static string Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Find sees only active objects, so shop under the hidden GameOverWindow cannot be clicked
        // before game over.
        Button button = words.Length == 0 ? null : GameObject.Find(words[0])?.GetComponent<Button>();
        if (words.Length == 2 && words[0] == "hover")
        {
            GameObject.Find(words[1])?.GetComponent<ShopButton>()?.MouseOver();
            Frame();
        }
        else if (button != null)
        {
            if (button.interactable)
            {
                button.onClick();
            }
            Frame();
        }
        else if (words.Length > 0 && words[0].Split('+').All(k => k == "wait" || keyNames.ContainsKey(k)))
        {
            // wait passes the check but maps to no key, so "wait 5" runs five frames with nothing
            // held.
            KeyCode[] keys = words[0].Split('+').Where(keyNames.ContainsKey).Select(k => keyNames[k]).ToArray();
            // The count defaults to 1; 0 or less runs no frame but still prints the screen. The
            // keys are held again each frame, so GetKeyDown fires only in the line's first frame,
            // and only if the key was up at the end of the line before.
            for (int i = words.Length > 1 ? int.Parse(words[1]) : 1; i > 0; i--)
            {
                Frame(keys);
            }
        }
        else
        {
            // No frame runs for an unknown line.
            return "?\n";
        }
        return Screen();
    }

    // Start for each new active object, FixedUpdate, physics, Update, then a requested scene load
    public static void Frame(params KeyCode[] keys)
    {
        // Must come first, so GetKeyDown and GetKeyUp compare against the previous frame's keys.
        Input.Hold(keys);
        // started.Add is true once per object, so Start reaches each object on its first active
        // frame; objects made during Start wait a frame.
        foreach (GameObject g in Active().Where(started.Add))
        {
            g.SendMessage("Start");
        }
        foreach (GameObject g in Active())
        {
            g.SendMessage("FixedUpdate");
        }
        // Moves bodies by Time.deltaTime, 0.02 s unless changed, so 50 frames make one second of
        // game time.
        Physics.Simulate(Time.deltaTime);
        foreach (GameObject g in Active())
        {
            g.SendMessage("Update");
        }
        if (SceneManager.requested is int scene)
        {
            Load(scene);
        }
    }

    /// <summary>
    /// Takes a copy when called, so objects made during a frame's messages are not reached in that
    /// pass.
    /// </summary>
    static IEnumerable<GameObject> Active() => GameObject.All.ToArray().Where(g => g.activeInHierarchy);

    public static string Screen()
    {
        var screen = new StringBuilder($"== scene {Scene}\n");
        foreach (GameObject g in Active())
        {
            TMP_Text text = g.GetComponent<TMP_Text>();
            Button button = g.GetComponent<Button>();
            WorldItem item = g.GetComponent<WorldItem>();
            // Each object prints at most one line, by the first kind that matches; Ground, System
            // and other plain objects print nothing.
            if (text != null)
            {
                // White text shows no colour; red at (1, 0.02, 0.02) has green below 1, so it
                // prints colour 1.00 0.02 0.02.
                screen.Append($"{g.name}: {text.text}" + (Math.Min(text.color.g, text.color.b) < 1 ? $" (colour {text.color.r:F2} {text.color.g:F2} {text.color.b:F2})" : "") + "\n");
            }
            else if (button != null)
            {
                screen.Append($"[{g.name}]" + (button.interactable ? "" : " locked") + "\n");
            }
            else if (g.name.EndsWith("Bar"))
            {
                screen.Append($"{g.name} {g.transform.localScale}\n");
            }
            else if (g.GetComponent<PibbotPhysics>() != null)
            {
                screen.Append($"Pibbot at {g.transform.position} facing {g.transform.forward} speed {g.GetComponent<Rigidbody>().velocity.magnitude:F2}\n");
            }
            else if (item != null)
            {
                // Round's Item fills only skinnedMeshRenderer; meshRenderer is tried first.
                Renderer look = item.meshRenderer ?? (Renderer)item.skinnedMeshRenderer;
                // Only enabled colliders with a physic material add its name, so chaos shows
                // slippery once its second collider is on.
                screen.Append($"item {g.name} at {g.transform.position} size {g.transform.localScale.x} {look?.material?.name}"
                    + string.Concat(g.GetComponents<Collider>().Where(c => c.enabled && c.material != null).Select(c => " " + c.material.name)) + (item.scoreable ? "" : " SCORED") + "\n");
            }
        }
        return screen.ToString();
    }

    /// <summary>
    /// The new GameObject adds itself to GameObject.All, so creation order is screen order.
    /// </summary>
    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static Button AddButton(string name, Action click, GameObject parent = null)
    {
        Button button = Add<Button>(name);
        button.onClick = click;
        // A child is active, findable and printed only while its parent is active.
        button.transform.parent = parent?.transform;
        return button;
    }

    static TMP_Text AddText(string name, GameObject parent = null)
    {
        TMP_Text text = Add<TMP_Text>(name);
        text.transform.parent = parent?.transform;
        return text;
    }

    static void Shop()
    {
        var shop = Add<ShopController>("Shop");
        shop.points = AddText("points");
        shop.toolTipTitle = AddText("toolTipTitle");
        shop.toolTipText = AddText("toolTipText");
        // A shop entry: a Button calling the level method plus a ShopButton with tooltip title,
        // text and cost step, 1000 for the first three and 4000 for the rest.
        ShopButton Item(string name, string title, string text, int step, Action click)
        {
            ShopButton item = AddButton(name, click).gameObject.AddComponent<ShopButton>();
            item.ItemName = title;
            item.ItemText = text;
            item.itemCostStep = step;
            return item;
        }
        shop.speedButton = Item("speed", "Speed", "Pibbot drives faster.", 1000, shop.levelSpeed);
        shop.powerButton = Item("power", "Power", "Pibbot pushes harder and weighs more.", 1000, shop.levelPower);
        shop.crowdButton = Item("crowd", "Crowd", "More things to bump into.", 1000, shop.levelCrowd);
        shop.dashButton = Item("dash", "Dash", "Hold down and tap space to charge, let go of down to dash.", 4000, shop.levelDash);
        shop.shockwaveButton = Item("shockwave", "Shockwave", "Tap space to push everything around away.", 4000, shop.levelShockwave);
        shop.inhaleButton = Item("inhale", "Inhale", "Hold space to pull everything around in.", 4000, shop.levelInhale);
        shop.multiplierButton = Item("multiplier", "Multiplier", "Points come with a bigger multiplier.", 4000, shop.levelMultiplier);
        shop.chaosButton = Item("chaos", "Chaos", "Things grow and turn slippery.", 4000, shop.levelChaos);
        shop.timeButton = Item("time", "Time", "15 more seconds of battery.", 4000, shop.levelTime);
        AddButton("play", shop.StartGame);
    }

    static void Round()
    {
        var system = Add<SystemController>("System");
        system.scoreText = AddText("score");
        system.multiplierText = AddText("multiplier");
        system.multiplierBar = new GameObject("multiplierBar");
        system.batteryBar = new GameObject("batteryBar");
        system.GameOverWindow = new GameObject("GameOverWindow");
        // Hidden until game over, with its three children.
        system.GameOverWindow.SetActive(false);
        system.finalScoreText = AddText("roundScore", system.GameOverWindow);
        system.totalScoreText = AddText("totalScore", system.GameOverWindow);
        AddButton("shop", system.ShopScreen, system.GameOverWindow);

        var ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Ground");
        // A 400 by 1 by 400 box centred at y -0.5, so its top is at y 0 and the unit boxes at y
        // 0.5 rest on it.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.transform.localScale = new Vector3(400, 1, 400);
        ground.AddComponent<Collider>();

        var pibbot = Add<PibbotPhysics>("Pibbot");
        pibbot.gameObject.tag = "Character";
        pibbot.transform.position = new Vector3(0, 0.5f, 0);
        pibbot.gameObject.AddComponent<Rigidbody>();
        pibbot.gameObject.AddComponent<Collider>();
        pibbot.system = system;
        pibbot.speed = 20;
        pibbot.maxSpeed = 10;
        pibbot.dashChargeParticle = pibbot.gameObject.AddComponent<ParticleSystem>();
        pibbot.dashActionParticle = pibbot.gameObject.AddComponent<ParticleSystem>();
        pibbot.inhaleParticle = pibbot.gameObject.AddComponent<ParticleSystem>();
        pibbot.slamParticle = pibbot.gameObject.AddComponent<ParticleSystem>();

        WorldItem Item(string name, float x, float z, int scoreValue, bool skinned = false)
        {
            WorldItem item = Add<WorldItem>(name);
            item.transform.position = new Vector3(x, 0.5f, z);
            item.gameObject.AddComponent<Rigidbody>();
            item.gameObject.AddComponent<Collider>();
            item.scoreValue = scoreValue;
            item.inactiveMaterial = new Material { name = "grey" };
            Renderer look = skinned ? item.skinnedMeshRenderer = item.gameObject.AddComponent<SkinnedMeshRenderer>() : item.gameObject.AddComponent<MeshRenderer>();
            look.material = new Material { name = "bright" };
            return item;
        }
        // Three 50-point items on the z axis ahead of Pibbot, 150 together.
        foreach (int z in new[] { 3, 5, 7 })
        {
            Item("ahead" + z, 0, z, 50);
        }
        Item("beside", 3, 0, 5);
        Item("crowd", -3, 0, 5).CrowdLevel = 1;
        Item("skinned", 0, -3, 5, true);
        WorldItem chaos = Item("chaos", -4, 6, 20);
        chaos.ChaosModLevel = 0;
        chaos.chaosScale = 2;
        // The slippery material sits on a second collider, off at first; RoundTests expects chaos
        // level 1 to turn it on, the first one off, and the size to 2.
        chaos.chaosMat = new PhysicMaterial { name = "slippery" };
        chaos.chaosCollider = chaos.gameObject.AddComponent<Collider>();
        chaos.chaosCollider.enabled = false;
    }
}
