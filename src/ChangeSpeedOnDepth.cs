/*
 * Slows the agent as it rises: at minY it moves at maxSpeed and at maxY at minSpeed, so with minY
 * 0 and maxY 5, y=2.5 gives t=0.5 and a speed of 3.
 */
using UnityEngine;

public class ChangeSpeedOnDepth : MonoBehaviour
{
    public float minY;

    public float maxSpeed = 5f;
    public float maxY = 5f;
    public float minSpeed = 1f;

    PolyNavAgent _agent;

    PolyNavAgent agent {
        get {
            return _agent != null ? _agent : (_agent = GetComponent<PolyNavAgent>());
        }
    }

    void Update() {
        var t = Mathf.InverseLerp (minY, maxY, transform.position.y);
        agent.maxSpeed = Mathf.Lerp(maxSpeed, minSpeed, t);
    }
}
