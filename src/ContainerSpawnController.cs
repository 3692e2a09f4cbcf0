/*
 * Watches one container slot and asks a forklift to bring a new container once the slot's
 * container reference goes null, which CraneController does when a crane claims it. The reloading
 * flag stops FixedUpdate from starting a second wait while one is pending.
 */
using System;
using System.Collections;
using UnityEngine;

public class ContainerSpawnController : MonoBehaviour
{
    public GameObject container;
    public ForkliftController forklift;
    private bool reloading;

    private void Awake()
    {
        if (forklift == null)
        {
            forklift = FindClosestByTag("Forklift").GetComponent(typeof(ForkliftController)) as ForkliftController;
        }
    }

    public void FixedUpdate()
    {
        if (!GameController.isGamePaused && container == null && !reloading)
        {
            reloading = true;
            Reload();
        }
    }

    public void Reload()
    {
        StartCoroutine(TriggerLoad());
    }

    private IEnumerator TriggerLoad()
    {
        // Range on ints excludes the upper bound, so the wait is 0 or 1 second.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 2));
        forklift.ReloadContainer();
        reloading = false;
    }

    public GameObject FindClosestByTag(string name)
    {
        GameObject[] gos;
        gos = GameObject.FindGameObjectsWithTag(name);
        GameObject closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = transform.position;
        // Squared distances give the same order as distances without a square root; with no tagged
        // object the result is null.
        foreach (GameObject go in gos)
        {
            Vector3 diff = go.transform.position - position;
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                closest = go;
                distance = curDistance;
            }
        }
        return closest;
    }
}
