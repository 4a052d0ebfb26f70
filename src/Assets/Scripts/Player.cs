/*
 * Reports the player's collisions to the GameController found in Start. An opponent hit first gets
 * the same velocity push that Opponent applies, with torque 0.3, and is reported with its own
 * m_bDirty flag; a Border hit is always reported as true.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	private GameController		m_gameController;

	// Use this for initialization
	void Start ()
	{
		m_gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
	}
	
	void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.tag == "PlayerOpponent")
		{
			// Changes the opponent's velocity, not the player's.
			Vector2 velocity = coll.gameObject.rigidbody2D.velocity;
			velocity.x = Mathf.Clamp(velocity.x * 10000.0f, -3, 3);
			velocity.y = Mathf.Clamp(velocity.y * 10000.0f, -3, 3);
			coll.gameObject.rigidbody2D.velocity = velocity;
			
			coll.gameObject.rigidbody2D.AddTorque(0.3f);
			
			m_gameController.PlayerCollidedWithOpponent(coll.gameObject.GetComponent<Opponent>().m_bDirty, coll.gameObject);
		}
		else if (coll.gameObject.tag == "Border")
		{
			m_gameController.PlayerCollidedWithOpponent(true, coll.gameObject);
		}
	}
}
