using UnityEngine;

public class ActRotatorExample : MonoBehaviour {

    [Range(1, 100)]
    public float speed = 5f;
	
	// Update is called once per frame
	void Update ()
    {
        // Rotates around the Y axis by speed degrees per second, independent of frame rate.
        transform.Rotate(0, speed * Time.deltaTime, 0);
    }
}
