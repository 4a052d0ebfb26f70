/*
 * A body the player can hit. It starts dirty, with m_bDirty true; SetTimeOut schedules SetClean,
 * which clears the flag, swaps in the green sprite and plays a yawn unless the game is over. Every
 * collision pushes it at up to 3 units per second on each axis and spins it.
 */
using UnityEngine;

public class Opponent : MonoBehaviour
{
	public bool			m_bDirty = true;
	public Sprite		m_greenSprite;
	public Sprite		m_redSprite;
	public AudioClip	m_yawnAudioClip;

	public void SetTimeOut(float time)
	{
		// Invoke finds SetClean by name, so the string must match the method.
		Invoke("SetClean", time);
	}

	public void SetClean()
	{
		m_bDirty = false;
		GetComponent<SpriteRenderer>().sprite = m_greenSprite;
		// Needs an object tagged GameController that carries a GameController component.
		if (!GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().m_bGameOver && SoundManager.IsSoundEnabled())
		{
			AudioSource.PlayClipAtPoint(m_yawnAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
		}
	}
	
	void OnCollisionEnter2D(Collision2D coll)
	{
		Vector2 velocity = rigidbody2D.velocity;
		// Scaling by 10000 before the ±3 clamp sends almost any nonzero component to the limit:
		// 0.01 becomes 100, which is clamped to 3. Only values smaller than 0.0003 in size stay
		// under it; for example, -0.0001 gives -1.
		velocity.x = Mathf.Clamp(velocity.x * 10000.0f, -3, 3);
		velocity.y = Mathf.Clamp(velocity.y * 10000.0f, -3, 3);
		rigidbody2D.velocity = velocity;
		
		rigidbody2D.AddTorque(0.2f);
	}
}
