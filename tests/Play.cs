using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example's scene as a player would.</summary>
static class Play
{
    /// <summary>A new run whose stored preferences are the given pairs of key and value (a string or an int).</summary>
    public static void Start(params object[] prefs)
    {
        PlayerPrefs.DeleteAll();
        for (int i = 0; i < prefs.Length; i += 2)
        {
            if (prefs[i + 1] is int n) PlayerPrefs.SetInt((string)prefs[i], n);
            else PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
        }
        Engine.Start(Scene.Build);
    }

    /// <summary>Consent answered and tutorial read, so Start goes straight into play.</summary>
    public static void InPlay(params object[] prefs)
    {
        Start(new object[] { "ADD_CONSENT", "False", "READ_TUTORIAL", "True" }.Concat(prefs).ToArray());
        Click("MenuUI/StartButton");
    }

    public static void Click(string path) => Assert.True(Engine.Click(path), path);

    public static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    public static bool Shown(string canvas) => GameObject.Find(canvas).GetComponent<Canvas>().enabled;

    public static GameController Game => GameObject.Find("GameController").GetComponent<GameController>();

    public static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);

    /// <summary>Steps until the condition holds, for at most the given seconds of game time.</summary>
    public static void Until(Func<bool> condition, float seconds = 30)
    {
        for (int i = 0; !condition(); i++)
        {
            Assert.True(i < seconds * 50, "timed out");
            Engine.Step();
        }
    }

    /// <summary>Steps until the crane has turned back with a container hanging where its hook rests.</summary>
    public static GameObject Loaded(string crane = "RightCrane")
    {
        Vector3 rest = GameObject.Find(crane).transform.position;
        Func<GameObject> hanging = () => Tagged("Container").FirstOrDefault(c => (c.transform.position - rest).sqrMagnitude < 0.05f);
        Until(() => hanging() != null);
        Engine.Step(5);
        return hanging();
    }

    /// <summary>Steps until a ship's target is at x, then releases the key during the next step.</summary>
    public static void DropAt(float x, KeyCode key = KeyCode.W)
    {
        Until(() => Tagged("TargetWrapper").Any(t => Math.Abs(t.transform.position.x - x) < 0.5f));
        Engine.Key(key);
    }
}
