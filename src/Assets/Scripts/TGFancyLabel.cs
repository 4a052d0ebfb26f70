/*
 * Draws a non-negative integer with one sprite per digit, with the least significant digit in
 * m_renderers[0]. m_sprites is indexed by digit value, so it needs entries 0-9.
 */
using UnityEngine;

public class TGFancyLabel : MonoBehaviour
{
	public Sprite[]				m_sprites;
	public SpriteRenderer[]		m_renderers;
	
	/// <summary>
	/// The starting value makes the first SetNumber redraw; asking again for the number already
	/// drawn does nothing.
	/// </summary>
	private int					m_lastSetNumber = -10000;
	
	// Use this for initialization
	void Start ()
	{
		Reset();
	}

	void Reset()
	{
		for (int i=0; i<m_renderers.Length; i++)
		{
			m_renderers[i].sprite = null;
		}
	}
	
	public void SetNumber(int number)
	{
		if (m_lastSetNumber == number)
		{
			return;
		}
		
		int requested_number = number;
		
		Reset();
		
		// The i == 0 test makes zero draw a single 0 digit. Example: 305 sets renderers 0, 1 and 2
		// to 5, 0 and 3 and leaves the rest empty. Digits beyond the renderer count are dropped
		// from the high end.
		for (int i=0; (number > 0 || i == 0) && i<m_renderers.Length; i++, number /= 10)
		{
			int remainder = number % 10;
			
			m_renderers[i].sprite = m_sprites[remainder];
		}
		
		m_lastSetNumber = requested_number;
	}
}
