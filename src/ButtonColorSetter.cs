using UnityEngine;

[ExecuteInEditMode]
public class ButtonColorSetter : MonoBehaviour {

	/// <summary>
	/// Removes its own component on Start, so it has no lasting effect.
	/// </summary>
	void Start () 
	{
		// Assigning colors to each button isn't necessary anymore.
		Destroy(this);
	}

}
