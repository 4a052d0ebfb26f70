/*
 * Data holders: a texture file's name and frame, and an atlas's name, size and files.
 */
using System.Collections;
using UnityEngine;

class TextureFileInfo
{
	public string m_fileName;
	public Rect m_frame;
}
		
class TextureAtlasInfo
{
	public string m_atlasName;
	public Vector2 m_size;
	public ArrayList m_files = new ArrayList();
}
