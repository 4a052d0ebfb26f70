/*
 * Marks a button as pressed between TouchDown and TouchUp, and swaps its sprite for the one at a
 * state's index.
 */
using UnityEngine;

public class ButtonState : MonoBehaviour
{
	public bool			m_bPressed = false;
	public Sprite[]		m_stateSprites;		// the button's looks, by state
	
	public void TouchDown()
	{
		m_bPressed = true;
	}
	
	public void TouchUp()
	{
		m_bPressed = false;
	}
	
	public void SetState(int state)
	{
		GetComponent<SpriteRenderer>().sprite = m_stateSprites[state];
	}
}
