/*
 * Moves a UI GameObject onto another panel and later puts it back. The constructor records the
 * parent, local position and sprite alpha. ReparentOntoPanel places the object under a temporary
 * holder on the new panel at full alpha. RestoreGameObjectToOriginalParent reverses this and
 * destroys the holder, so it expects ReparentOntoPanel to have run first.
 */
using UnityEngine;

public class TutorialGameObject
{
	public GameObject GameObject;
	private Transform originalParentTransform;
	private Vector3 originalPosition;

	private float originalAlpha;

    private GameObject tempParentGameObject;

	public TutorialGameObject(GameObject go) {
		GameObject = go;
		originalParentTransform = go.transform.parent;
		// If the object tweens, it is snapped to the tween's end point first, so that point is
		// what gets recorded and later restored.
		TweenPosition tp = GameObject.GetComponent<TweenPosition>();
		if (tp != null) {
			GameObject.transform.localPosition = tp.to;
		}
		originalPosition = go.transform.localPosition;

		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null) {
			// Without a UISprite, originalAlpha stays 0 and is never read.
			originalAlpha = sprite.alpha;
		}
	}

	public void ReparentOntoPanel(Transform newParentPanel)
	{
        GameObject.SetActive(true);

        tempParentGameObject = new GameObject("tempParentGameObject");
        tempParentGameObject.transform.parent = newParentPanel;
        // The holder sits at the old parent's world position with unit scale, so the object's
        // unchanged local position is measured from the same point as before.
        tempParentGameObject.transform.position = GameObject.transform.parent.position;
        tempParentGameObject.transform.localScale = Vector3.one;
      
        GameObject.transform.parent = tempParentGameObject.transform;

        
		UISprite sprite = GameObject.GetComponent<UISprite>();
		if (sprite != null) {
			sprite.alpha = 1;
		}
		// Tells NGUI the hierarchy changed, so the widgets find their new panel.
		NGUITools.MarkParentAsChanged(GameObject);
	}

	public void RestoreGameObjectToOriginalParent()
	{
		GameObject.transform.parent = originalParentTransform;
		Object.Destroy(tempParentGameObject);
        
		GameObject.transform.localPosition = originalPosition;

		UISprite sprite = GameObject.GetComponent<UISprite>();
		if (sprite != null) {
			sprite.alpha = originalAlpha;
		}
		NGUITools.MarkParentAsChanged(GameObject);
	}
}
