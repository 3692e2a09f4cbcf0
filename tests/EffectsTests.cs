/*
 * Checks the effects demo and the scenery of the example scene. It covers the clicked particle
 * effect with its light, random turn and clean-up, and also the drifting water and the map
 * forklift. EffectPrefab starts a run and returns the prefab held by the scene's WFX_Demo_New, so
 * a field set on it changes every copy made afterwards. Engine.Mouse clicks at coordinates on the
 * 800 by 600 screen; its result is false for a click at (100, 100), which makes no effect, and
 * true for one on the wall.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class EffectsTests
{
    static GameObject EffectPrefab()
    {
        Start("ADD_CONSENT", "False");
        return GameObject.Find("EffectsDemo").GetComponent<WFX_Demo_New>().particle;
    }

    [Fact]
    public void SpentEffectIsOnlyDeactivatedWhenAsked()
    {
        // The field is set on the prefab before the click, so the copy made by the click inherits
        // it.
        EffectPrefab().GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = true;
        Engine.Mouse(700, 300);
        // The copy is still found at 0.9 s but not at 1.1 s. Find skips inactive objects, so
        // Engine.Objects is checked to show the copy was deactivated, not removed.
        Engine.Wait(0.9f);
        Assert.NotNull(GameObject.Find("Explosion"));
        Engine.Wait(0.2f);
        Assert.Null(GameObject.Find("Explosion"));
        Assert.Contains(Engine.Objects, o => o.name == "Explosion" && !o.activeSelf);
    }

    [Fact]
    public void EffectLightFlickers()
    {
        EffectPrefab();
        Engine.Mouse(700, 300);
        Light light = GameObject.Find("Explosion/Light").GetComponent<Light>();
        // The light is off after one step, on again three steps later, and off after three more.
        Engine.Step();
        Assert.False(light.enabled);
        Engine.Step(3);
        Assert.True(light.enabled);
        Engine.Step(3);
        Assert.False(light.enabled);
    }

    [Fact]
    public void EffectTurnsWithinItsRangeOnEachAxis()
    {
        GameObject prefab = EffectPrefab();
        // Five copies are made with the identity rotation. Each must end up turned about y alone,
        // and not all by the same angle.
        List<Quaternion> turns = Enumerable.Range(0, 5).Select(i => Object.Instantiate(prefab, Vector3.up, Quaternion.identity).transform.rotation).ToList();
        Assert.All(turns, q => Assert.True(q.x == 0 && q.z == 0));
        Assert.NotEqual(turns[0].y, turns.Skip(1).Max(q => q.y));

        WFX_Demo_RandomDir random = prefab.GetComponent<WFX_Demo_RandomDir>();
        // With min and max equal, the turn is fixed. Forward directions are compared rather than
        // quaternions, because q and -q are the same turn.
        random.min = random.max = new Vector3(10, 20, 30);
        Quaternion turn = Object.Instantiate(prefab, Vector3.up, Quaternion.identity).transform.rotation;
        Assert.Equal(Quaternion.Euler(10, 20, 30) * Vector3.forward, turn * Vector3.forward);
    }

    [Fact]
    public void ClickOnTheWallMakesTheEffectThere()
    {
        EffectPrefab();
        Assert.False(Engine.Mouse(100, 100));
        Assert.Null(GameObject.Find("Explosion"));

        Assert.True(Engine.Mouse(700, 300));
        Transform effect = GameObject.Find("Explosion").transform;
        // The effect sits at the hit point on the wall and faces -z, to within three decimals.
        Assert.Equal(new Vector3(30, 20, 39.5f), effect.position);
        Assert.Equal(-1, (effect.rotation * Vector3.forward).z, 3);
    }

    [Fact]
    public void WaterDriftsUpAndDown()
    {
        // Over twenty fresh runs, the rounded starting heights must be exactly -1 and 0.1: both
        // must be seen and nothing else.
        HashSet<float> starts = new HashSet<float>();
        for (int i = 0; i < 20; i++)
        {
            Start("ADD_CONSENT", "False");
            starts.Add(GameObject.Find("Water").transform.position.y);
        }
        Assert.Equal(new[] { -1f, 0.1f }, starts.OrderBy(y => y).Select(y => (float)System.Math.Round(y, 3)));

        Transform water = GameObject.Find("Water").transform;
        float start = water.position.y;
        // The water must rise more than 3 units above its start, sink back below start + 0.1, and
        // rise again, each within 4 s (200 steps).
        Until(() => water.position.y > start + 3, 4);
        Until(() => water.position.y < start + 0.1f, 4);
        Until(() => water.position.y > start + 3, 4);
    }

    [Fact]
    public void MapForkliftDrivesBackAndForth()
    {
        Start("ADD_CONSENT", "False");
        Transform forklift = GameObject.Find("MapForklift").transform;
        // These checks compare floats exactly, so the forklift must land precisely on z = 60 and z
        // = 20. It must face -z while heading back and +z while heading forward.
        Until(() => forklift.position.z == 60, 2);
        Until(() => forklift.position.z < 60, 3);
        Assert.Equal(-1, (forklift.rotation * Vector3.forward).z, 2);
        Until(() => forklift.position.z == 20, 2);
        Until(() => forklift.position.z > 20, 3);
        Assert.Equal(1, (forklift.rotation * Vector3.forward).z, 2);
    }
}
