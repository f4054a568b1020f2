using UnityEngine;
using System.Collections;

/// <summary>
/// Sets the attached Light to 7, then lowers it each frame and destroys the object once intensity
/// reaches 0.
/// </summary>
public class lightScript : MonoBehaviour {
    bool Impact;
    public float Sqr;
	// Use this for initialization
	void Start () {
        Impact = true;
        gameObject.GetComponent<Light>().intensity = 7.0f;
        // Signed square of the intensity: 7 gives 49.
        Sqr = gameObject.GetComponent<Light>().intensity * gameObject.GetComponent<Light>().intensity * (gameObject.GetComponent<Light>().intensity < 0 ? -1 : 1);
	}
	
	// Update is called once per frame
	void Update () {
        if (Impact)
        {
            // The drop is Sqr * 0.36 a second. At 60 frames a second that is 49 * 0.36 / 60, about
            // 0.29 a frame.
            gameObject.GetComponent<Light>().intensity -= Time.deltaTime * Sqr * 0.36f;

            if (gameObject.GetComponent<Light>().intensity <= 0)
                Destroy(gameObject);
        }
	}
}

public class loopScript : MonoBehaviour
{
    public GameObject chosenEffect;
    public float loopTimeLimit = 2f; // In second.

    void Start()
    {
        PlayEffect();
    }

    public void PlayEffect()
    {
        // Started by name, so StopCoroutine("EffectLoop") can stop it.
        StartCoroutine("EffectLoop");
    }

    IEnumerator EffectLoop()
    {
        // Each cycle spawns one effect, destroys it after loopTimeLimit seconds, then restarts.
        // The loop itself keeps at most one instance alive.
        GameObject effectPlayer = Instantiate(chosenEffect, transform.position, transform.rotation);
        yield return new WaitForSeconds(loopTimeLimit);
        Destroy(effectPlayer);
        PlayEffect(); // This means the effect will loop when at least one was played.
    }
}
