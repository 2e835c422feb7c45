/*
 * An item that keeps its position wrapped by GameScript.RepeatPos and reports when the player is
 * close enough and facing it.
 */
using UnityEngine;

public class EdibleScript : MonoBehaviour
{
    public float pRadius;
    public float pLives;

    void Update()
    {
        transform.position = GameScript.RepeatPos(transform.position);
    }
    
    public bool IsInPosition()
    {
        Vector3 pos = transform.position;
        // Close enough means the centres are nearer than the two radii combined.
        if ((GoodyScript.gPos - pos).magnitude < pRadius + GoodyScript.GetRadius() && GoodyScript.IsFacing(pos, 0.7f))
        {
            return true;
        }
        return false;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 0, 1f);
        Gizmos.DrawWireSphere(transform.position, pRadius);
    }

}
