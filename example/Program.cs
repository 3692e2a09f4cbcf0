/*
 * Builds and wakes the scene once, then reads commands from standard input one per line until
 * input ends. Each line's first word picks an Engine call that advances time, queues input or
 * presses something, or one of two printers: one for the visible UI tree and one for the rendered
 * world objects. An unknown command, a missing argument or a bad number prints a refusal, and the
 * loop goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scene and runs it from commands typed one a line.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Engine.Start(Scene.Build);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces collapse, so a blank line gives no words and is skipped without a
            // refusal.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (words.Length > 0 && !Run(words))
                {
                    Console.WriteLine("cannot do: " + line.Trim());
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("cannot do: " + line.Trim());
            }
        }
    }

    static bool Run(string[] words)
    {
        // Invariant culture makes the dot the decimal separator on every machine.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "step":
                // The count is truncated, so "step 2.9" runs 2 steps and "step" alone runs 1.
                Engine.Step(words.Length > 1 ? (int)Number(1) : 1);
                return true;
            case "wait":
                Engine.Wait(Number(1));
                return true;
            case "key":
                if (!Enum.TryParse(words[1], out KeyCode key)) return false;
                Engine.Key(key);
                return true;
            case "touch":
                Engine.Touch(Number(1));
                return true;
            case "mouse":
                // A miss is reported but still counts as done, so no refusal follows.
                if (!Engine.Mouse(Number(1), Number(2))) Console.WriteLine("nothing there");
                return true;
            case "click":
                return words.Length > 1 && Engine.Click(words[1]);
            case "show":
                Show();
                return true;
            case "world":
                World();
                return true;
        }
        return false;
    }

    /// <summary>The enabled canvases with their texts, buttons and coloured backgrounds.</summary>
    static void Show()
    {
        foreach (GameObject canvas in Engine.Objects.Where(o => o.transform.parent == null && o.activeSelf && o.GetComponent<Canvas>()?.enabled == true))
        {
            Console.WriteLine("[" + canvas.name + "]");
            Show(canvas.transform, canvas.name);
        }
    }

    static void Show(Transform parent, string path)
    {
        foreach (Transform child in parent)
        {
            GameObject o = child.gameObject;
            // Skipping here also hides the child's whole subtree, because the recursion below is
            // never reached.
            if (!o.activeSelf)
            {
                continue;
            }
            string name = path + "/" + o.name;
            Graphic graphic = o.GetComponent<Graphic>();
            Button button = o.GetComponent<Button>();
            if (button != null)
            {
                Console.WriteLine("  button " + name + (button.interactable ? "" : " (off)"));
            }
            if (graphic is Text text)
            {
                Console.WriteLine("  " + name + ": " + text.text);
            }
            else if (graphic != null)
            {
                Color c = graphic.color;
                // Each channel, from 0 to 1, is scaled to 0-255, rounded and written as two hex
                // digits, and alpha is left out; the store's #606060 backgrounds give 96 per
                // channel and print as #606060.
                Console.WriteLine("  " + name + " #" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => ((int)Math.Round(v * 255)).ToString("X2"))));
            }
            Show(child, name);
        }
    }

    /// <summary>Each active object with an enabled renderer: name, tag, rounded position.</summary>
    static void World()
    {
        foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<Renderer>()?.enabled == true))
        {
            Vector3 p = o.transform.position;
            // Math.Round rounds halves to even, so an x of 2.5 prints 2 and 3.5 prints 4.
            Console.WriteLine(o.name + " [" + o.tag + "] (" + (int)Math.Round(p.x) + ", " + (int)Math.Round(p.y) + ", " + (int)Math.Round(p.z) + ")");
        }
    }
}
