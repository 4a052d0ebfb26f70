/*
 * Logs the tag of every object that collides with this border.
 */
using UnityEngine;

public class Border : MonoBehaviour
{
	void Start()
	{
	}
	
	void OnCollisionEnter2D(Collision2D coll) 
	{
		Debug.Log("Border::" + coll.gameObject.tag);
	}
}
