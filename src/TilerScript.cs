using UnityEngine;

/// <summary>
/// Keeps its object at the nearest repeat of the wrapped world, so land tiles and the sea follow
/// the goody around the 800-unit world.
/// </summary>
public class TilerScript : MonoBehaviour
{
	protected Vector3 pPos;

	void Start()
	{
		pPos = transform.position;
	}

	void LateUpdate()
	{
		pPos = GameScript.RepeatPos(transform.position);
		transform.position = pPos;
	}
}
