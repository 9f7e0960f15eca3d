using UnityEngine;

/// <summary>
/// Visibility setter item.
/// </summary>
public class VisibilitySetterItem : MonoBehaviour {

	// Rect
	public RectTransform itemRect;

	// References
	public GameObject toSetObject;

	// Save
	private bool _lastVisibility = true;

	/// <summary>
	/// Updates the visibility.
	/// </summary>
	/// <param name="visibilityRect">Visibility rect.</param>
	public void UpdateVisibility( Rect visibilityRect )
	{	
		// Check global visibility
		if ( itemRect.gameObject.activeInHierarchy )
		{
			// Check condition
			bool isInsideRect = itemRect.IsVisible(visibilityRect);

			// Update object
			SetVisibility(isInsideRect);
		}
	}

	/// <summary>
	/// Sets the visibility and update object if changed.
	/// </summary>
	/// <param name="isVisible">If set to <c>true</c> is visible.</param>
	private void SetVisibility( bool isVisible )
	{
		// _lastVisibility starts true, so an object that starts inactive stays inactive until the
		// item reads outside and then inside again.
		if ( isVisible != _lastVisibility )
		{
			SetObjectVisibility(isVisible);
			_lastVisibility = isVisible;
		}
	}

	/// <summary>
	/// Sets the object visibility.
	/// </summary>
	/// <param name="isVisible">Is visible.</param>
	protected virtual void SetObjectVisibility( bool isVisible )
	{
		// Called only on a change, and never while itemRect is inactive in the hierarchy, which
		// freezes the last state.
		toSetObject.SetActive( isVisible );
	}

}
