/*
 * Runs one crane tower through a load cycle shared with two ContainerSpawnController slots. When
 * the crane is empty, it claims a container from a side that has one. It then swings the tower
 * towards that side until it passes the end marker, and swings back to the middle. Once the tower
 * is back, the player's DropContainer call releases the nearest container and marks the crane
 * empty again. Every state change happens in FixedUpdate and is skipped while the game is paused.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CraneController : MonoBehaviour
{
    private string CRANE_BOOST_LEVEL = "CRANE_BOOST_LEVEL";
    private Transform tower;
    private Transform fromRotation;
    private Transform toRotation;
    private Transform toRotationLeft;
    private bool rotationFinished = false;
    private bool isLoading = false;
    private bool outOfAmmo = true;
    private float speed;
    private ContainerSpawnController leftSpawnController;
    private ContainerSpawnController rightSpawnController;
    private DIRECTION curDirection;
    public GameObject leftSpawn;
    public GameObject rightSpawn;
    int craneBoostLevel;

    private enum DIRECTION
    {
        LEFT,
        RIGHT
    }

    private void Awake()
    {
        // Stored level 0 becomes 1, so a crane with no bought boost runs at level 1 in GetSpeed.
        craneBoostLevel = PlayerPrefs.GetInt(CRANE_BOOST_LEVEL, 0) + 1;
        speed = 50;
        rotationFinished = false;
        isLoading = false;
        outOfAmmo = true;
        tower = GameObject.Find(this.gameObject.name + "/Tower").GetComponent<Transform>();
        fromRotation = GameObject.Find(this.gameObject.name + "/StartRotation").GetComponent<Transform>();
        toRotation = GameObject.Find(this.gameObject.name + "/EndRotation").GetComponent<Transform>();
        toRotationLeft = GameObject.Find(this.gameObject.name + "/EndRotationLeft").GetComponent<Transform>();
        leftSpawnController = leftSpawn.GetComponent(typeof(ContainerSpawnController)) as ContainerSpawnController;
        rightSpawnController = rightSpawn.GetComponent(typeof(ContainerSpawnController)) as ContainerSpawnController;
    }

    public void FixedUpdate()
    {
        if (!GameController.isGamePaused)
        {
            if (!isLoading && outOfAmmo)
            {
                CheckForAmmo();
            }
            if (isLoading)
            {
                // Tested only after the swing out has finished: at the start the tower sits at y
                // 0, which already meets the home test and would end the load at once.
                if (rotationFinished)
                {
                    StopLoadingIfBackAtSpawn();
                }
                StopRotationOnContainerSpawn();
                if (rotationFinished)
                {
                    RotateCraneToStart();
                }
                if (!rotationFinished)
                {
                    RotateCraneToContainer();
                }
            }
        }
    }

    private void CheckForAmmo()
    {
        // Random.Range(0, 2) gives 0 or 1, so each side is tried first half the time and the other
        // side is the fallback; with both slots empty nothing changes and the crane stays out of
        // ammo.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            if (leftSpawnController.container != null)
            {
                SetLeftDirection();
            } else if (rightSpawnController.container != null)
            {
                SetRightDirection();
            }
        } else
        {
            if (rightSpawnController.container != null)
            {
                SetRightDirection();
            } else if (leftSpawnController.container != null)
            {
                SetLeftDirection();
            }
        }
    }

    private void SetRightDirection()
    {
        isLoading = true;
        outOfAmmo = false;
        // Nulling the slot's reference claims the container and makes that slot's controller send
        // its forklift for the next one.
        rightSpawnController.container = null;
        curDirection = DIRECTION.RIGHT;
    }

    private void SetLeftDirection()
    {
        isLoading = true;
        outOfAmmo = false;
        leftSpawnController.container = null;
        curDirection = DIRECTION.LEFT;
    }

    private void StopLoadingIfBackAtSpawn()
    {
        // Uses the y component of the rotation quaternion, whose sign tells which side of the
        // start heading the tower is on. A right swing turns negative, so home is y back at 0 or
        // above; the left case mirrors this.
        if ((curDirection == DIRECTION.LEFT && tower.rotation.y <= 0) || (curDirection == DIRECTION.RIGHT && tower.rotation.y >= 0))
        {
            isLoading = false;
        }
    }

    private void RotateCraneToStart()
    {
        if (curDirection == DIRECTION.RIGHT && tower.rotation.y <= 0)
        {
            tower.Rotate(Vector3.up * Time.deltaTime * GetSpeed(), Space.World);
        } else if (curDirection == DIRECTION.LEFT && tower.rotation.y >= 0)
        {
            tower.Rotate(Vector3.down * Time.deltaTime * GetSpeed(), Space.World);
        }   
    }

    private void StopRotationOnContainerSpawn()
    {
        // Passing either side's end marker finishes the swing; the flag stays true until
        // DropContainer clears it.
        if (tower.rotation.y < toRotation.rotation.y || tower.rotation.y > toRotationLeft.rotation.y)
        {
            rotationFinished = true;
        }
    }

    private void RotateCraneToContainer()
    {
        if (curDirection == DIRECTION.RIGHT)
        {
            tower.Rotate(Vector3.down * Time.deltaTime * GetSpeed(), Space.World);
        }
        if (curDirection == DIRECTION.LEFT)
        {
            tower.Rotate(Vector3.up * Time.deltaTime * GetSpeed(), Space.World);
        }
    }

    private float GetSpeed()
    {
        // With the base speed of 50 degrees per second, level 1 gives 40, level 2 gives 50, level
        // 3 gives 60 and any higher level gives 70.
        if (craneBoostLevel == 1)
        {
            return speed * 0.8F;
        } else if (craneBoostLevel == 2)
        {
            return speed;
        } else if (craneBoostLevel == 3)
        {
            return speed * 1.2F;
        } else
        {
            return speed * 1.4F;
        }
    }

    public void DropContainer()
    {
        // Acts only when the tower is home with a container, so calls made while swinging or
        // empty, such as repeated touch frames, do nothing.
        if (!isLoading && !outOfAmmo && !GameController.isGamePaused)
        {
            // The nearest object tagged Container is taken as the hooked one.
            ContainerController container = FindClosestByTag("Container").GetComponent(typeof(ContainerController)) as ContainerController;
            container.DeHook();
            outOfAmmo = true;
            rotationFinished = false;
        }
    }

    public GameObject FindClosestByTag(string name)
    {
        GameObject[] gos;
        gos = GameObject.FindGameObjectsWithTag(name);
        GameObject closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = transform.position;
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
