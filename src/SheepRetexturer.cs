using UnityEngine;

/// <summary>
/// Dresses a sheep mesh in one of the sheep styles (textures named like "CH_Sheep_001", loaded from
/// m_TextureFolder in Resources). Every renderer under this object takes the texture.
/// </summary>
public class SheepRetexturer : MonoBehaviour
{
	[Tooltip("Resources folder holding the sheep style textures")]
	public string m_TextureFolder = "SheepStyles/";

	private Texture m_LoadedTexture = null;

	/// <summary>
	/// Callers that dress many sheep in one go pass false for unloadPrevious, so the texture this
	/// object had loaded before is kept in memory instead of being unloaded at each call.
	/// </summary>
	public void SetTexture(string textureName, bool unloadPrevious = true)
	{
		if (string.IsNullOrEmpty(textureName))
		{
			return;
		}

		Texture texture = Resources.Load(m_TextureFolder + textureName, typeof(Texture)) as Texture;
		if (texture == null)
		{
			Log.DebugOut("SheepRetexturer::SetTexture - no texture " + m_TextureFolder + textureName + ", style left as it is");
			return;
		}

		foreach (Renderer meshRenderer in GetComponentsInChildren<Renderer>(true))
		{
			meshRenderer.material.mainTexture = texture;
		}

		// Only a texture this object loaded itself is unloaded; the one it started with belongs
		// to the mesh.
		if (unloadPrevious && m_LoadedTexture != null && m_LoadedTexture != texture)
		{
			Resources.UnloadAsset(m_LoadedTexture);
		}
		m_LoadedTexture = texture;
	}
}
