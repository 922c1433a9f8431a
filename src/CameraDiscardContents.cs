/*
 * After each camera render, discards the contents of its target texture.
 */
using UnityEngine;

public class CameraDiscardContents : MonoBehaviour 
{
	private RenderTexture rt;

	void Start()
	{
		rt = GetComponent<Camera> ().targetTexture;
	}

	void OnPostRender()
	{
		rt.DiscardContents ();
	}
}
