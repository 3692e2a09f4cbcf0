/*
 * Moves a container that follows a hook transform on each physics step and, once released, drops
 * it one unit per step until a trigger decides the outcome. Trigger contacts with tagged objects
 * attach it to a hook or spawn point, score 1 to 3 points on a target, or set off an explosion and
 * end the game after a delay. A hit disables the container's colliders, binds it to the target it
 * struck, and hides the children of the nearest target wrapper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ContainerController : MonoBehaviour
{
    public Transform hook;

    bool isDropping;
    bool boundOnTarget;
    bool boundOnContainer;

    UIController uiController;
    GameController gameManager;

    public GameObject explosionPrefab;
    public AudioClip collectSound;
    public AudioClip explosionSound;
    AudioSource audioData;
    public GameObject scoreIndicatorPrefab;

    public void Awake()
    {
        isDropping = false;
        boundOnTarget = false;
        boundOnContainer = false;
        audioData = GetComponent<AudioSource>();
        // Both references come from the object named GameController, so that object must exist
        // when the container wakes.
        uiController = (UIController) GameObject.Find("GameController").GetComponent(typeof(UIController));
        gameManager = (GameController) GameObject.Find("GameController").GetComponent(typeof(GameController));
    }

    public void FixedUpdate()
    {
        if (hook != null)
        {
            Vector3 tmp = hook.position;
            // On the first step after a target hit, the container keeps its own x while taking the
            // target's y and z. The flag is then cleared, so later steps follow the hook fully.
            if (boundOnContainer == true)
            {
                tmp.x = transform.position.x;
                boundOnContainer = false;
            }
            transform.position = tmp;
            transform.parent = hook;
            transform.rotation = hook.rotation;
        }
        if (isDropping == true)
        {
            Vector3 tmp = transform.position;
            // This drops the container one world unit per fixed step and does not scale the
            // distance by time.
            tmp.y--;
            transform.position = tmp;
        }
    }

    public void DeHook() {
        transform.parent = null;
        // Clearing hook stops FixedUpdate from snapping the container back, so only the drop
        // applies.
        hook = null;
        isDropping = true;
    }

    public void OnTriggerEnter (Collider other) {
        // boundOnTarget allows only one score per container.
        if (boundOnTarget == false)
        {
            if (other.tag == "MinHitpoint")
                HitTarget(1, other);
            else if (other.tag == "MidHitpoint")
                HitTarget(2, other);
            else if (other.tag == "MaxHitpoint")
                HitTarget(3, other);
        }
        if (other.tag == "Hook")
        {
            hook = other.transform;
        }
        else if (other.tag == "ContainerSpawn")
        {
            // A spawn point acts as the hook and is told which container it now holds.
            hook = other.transform;
            (other.gameObject.GetComponent(typeof(ContainerSpawnController)) as ContainerSpawnController).container = gameObject;
        }
        else if (other.tag == "MissTarget")
        {
            Vector3 position = gameObject.transform.position;
            position.y += 20;
            GetComponent<Renderer>().enabled = false;
            Instantiate(explosionPrefab, position, Quaternion.identity).transform.parent = other.transform.parent;
            audioData.PlayOneShot(explosionSound, 0.9f);
            // The pause flag is set at once, but GameOver runs only after EndGame's 1.5 second
            // wait.
            GameController.isGamePaused = true;
            StartCoroutine (EndGame ());
        }
    }

    IEnumerator EndGame() {
        yield return new WaitForSeconds(1.5f);
        gameManager.GameOver();
    }

    void HitTarget(int score, Collider other) {
        // Disabling every collider on the container stops further trigger events, so it cannot hit
        // a second target.
        foreach (Collider comp in GetComponents<Collider>())
        {
            comp.enabled = false;
        }

        GameObject _scoreIndicator = Instantiate(scoreIndicatorPrefab, transform.position, Quaternion.identity);
        _scoreIndicator.transform.parent = transform;
        _scoreIndicator.GetComponent<TextMesh>().text = "+" + score;

        // At least one object tagged TargetWrapper must exist here, because FindClosestByTag
        // returns null when none is found.
        GameObject container = FindClosestByTag("TargetWrapper");
        foreach (Transform child in container.transform)
        {
            DestroyTargetChild (child.gameObject);
        }
        audioData.PlayOneShot(collectSound, 0.9f);
        hook = other.transform;
        boundOnTarget = true;
        boundOnContainer = true;
        uiController.UpdatePoints(score);
        uiController.UpdateScore(score);
    }
    
    void DestroyTargetChild(GameObject childGO){
        // The child is hidden and its colliders and its descendants' colliders are removed, but
        // the object itself stays.
        childGO.GetComponent<MeshRenderer>().enabled = false;
        Collider[] colliders = childGO.GetComponentsInChildren<Collider>();
        
        foreach(Collider collider in colliders){
            Destroy(collider);
        }        
    }

    public GameObject FindClosestByTag(string name)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag(name);
        GameObject closest = null;
        // Squared distances keep the same order without a square root, and the result is null when
        // no object has the tag.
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
