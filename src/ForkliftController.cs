/*
 * Shuttles a forklift between a start point and an end point, carrying a container prefab that it
 * spawns as a child while parked at the start. A ContainerSpawnController starts each trip through
 * ReloadContainer. FixedUpdate then moves the forklift towards the end, turns it round, drives it
 * back and stops it once it is at the start again. Arrival is tested by exact z equality, which
 * works because MoveTowards lands exactly on the target once it is within one step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ForkliftController : MonoBehaviour
{
    private string FORKLIFT_BOOST_LEVEL = "FORKLIFT_BOOST_LEVEL";
    public bool isAtSpawn;
    private bool isContainerSpawned;
    private bool isMoving;
    private bool isTurning;
    private bool comingBack;

    private Transform tarPosition;
    private float speed;

    public Transform startPosition;
    public Transform endPosition;
    public Transform containerSpawnPosition;
    public List<GameObject> containerPrefabs;

    int flBoostLevel;

    private void Awake()
    {
        // Stored level 0 maps to level 1, the slowest speed.
        flBoostLevel = PlayerPrefs.GetInt(FORKLIFT_BOOST_LEVEL, 0) + 1;
        isAtSpawn = true;
        isMoving = false;
        isTurning = false;
        isContainerSpawned = false;
        comingBack = false;

        speed = GetSpeed();
    }

    private float GetSpeed()
    {
        // These are distances per FixedUpdate, since MoveTowards is given them with no time
        // scaling.
        if (flBoostLevel == 1)
        {
            return 0.5F;
        } else if (flBoostLevel == 2)
        {
            return 0.6F;
        } else if (flBoostLevel == 3)
        {
            return 0.7F;
        } else
        {
            return 0.8F;
        }
    }

    private void FixedUpdate()
    {
        if (!GameController.isGamePaused)
        {
            if (isAtSpawn && !isContainerSpawned)
            {
                SpawnContainer();
            }
            // ResetForklift sets isAtSpawn on the previous step, so the stop and the new container
            // come one step after arrival.
            if (isAtSpawn && comingBack)
            {
                isMoving = false;
                comingBack = false;
            }
            if (transform.position.z == startPosition.position.z)
            {
                ResetForklift();
            } else if (isAtSpawn && transform.position.z < startPosition.position.z)
            {
                isAtSpawn = false;
            } else if (transform.position.z == endPosition.position.z)
            {
                TurnToStart();
            }
            // Runs after TurnToStart in the same step, so once the heading reaches y 0 or above,
            // the flag that TurnToStart sets again at the end point is cleared before the move
            // step.
            if (isTurning && transform.rotation.y >= 0)
            {
                isTurning = false;
            }
            if (isMoving && !isTurning)
            {
                transform.position = Vector3.MoveTowards(transform.position, tarPosition.position, GetSpeed());
            }
            if (isMoving && isTurning)
            {
                transform.Rotate(Vector3.down * Time.deltaTime * 100, Space.World);
            }
        }
    }

    private void ResetForklift()
    {
        isAtSpawn = true;
        Quaternion rotation = transform.rotation;
        rotation.y = -180;
        transform.rotation = rotation;
        tarPosition = endPosition;
    }

    private void TurnToStart()
    {
        comingBack = true;
        isContainerSpawned = false;
        tarPosition = startPosition;
        isTurning = true;
    }

    private void SpawnContainer()
    {
        if (!isContainerSpawned)
        {
            GameObject newContainer = Instantiate(GetContainerPrefab(), containerSpawnPosition.position, containerSpawnPosition.transform.rotation);
            newContainer.transform.eulerAngles = new Vector3(0, 90, 0);
            newContainer.transform.parent = transform;
            isContainerSpawned = true;
        }
    }

    private GameObject GetContainerPrefab()
    {
        int index = UnityEngine.Random.Range(0, containerPrefabs.Count);
        return containerPrefabs[index];
    }

    public void ReloadContainer()
    {
        isMoving = true;
    }
}
