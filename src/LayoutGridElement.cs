using UnityEngine;

/// <summary>
/// Holds the size and origin offset that LayoutGrid reads for this child.
/// </summary>
public class LayoutGridElement : MonoBehaviour {
	public bool isOverride = false;
	public LayoutGrid.Alignement alignement = LayoutGrid.Alignement.Center;
	public Vector2 size = new Vector2 ( 0.0f, 0.0f );
	private Vector2 previousCustomSize = new Vector2(0.0f, 0.0f);
	private Vector2 scale = new Vector2(1.0f, 1.0f);
	public Vector2 Scale {
		get {
			return scale;
		}
		set {
			scale = value;
			transform.localScale = value;
		}
	}

	public Vector2 origin = new Vector2( 0.0f, 0.0f );

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// The size uses the stored Scale, which the Scale setter also copies to localScale. This needs
	/// a SpriteRenderer here and a LayoutGrid on the parent.
	/// </summary>
	public void ResetToSpriteSize() {
		Sprite sprite = GetComponent<SpriteRenderer> ().sprite;
		Vector2 spriteSize = new Vector2 (sprite.bounds.size.x * Scale.x, sprite.bounds.size.y * Scale.y);
		size = spriteSize;
		isOverride = false;
		OnResize ();
	}

	public void OverrideSize(Vector2 _Size) {
		// override the size with the custom one
		size = _Size;
		isOverride = true;
		OnResize ();
	}

	public void OnOverrideChange(bool _IsOverride) {
		// Repeating the current state is a no-op. Neither branch refreshes the grid.
		if (isOverride == _IsOverride)
			return;
		
		// if not overriding, keep the custom size for later
		if (!_IsOverride) {
			// keep the previous values
			previousCustomSize = size;

			// set the value
			isOverride = _IsOverride;
		} else {// or otherwise, used custom size
				// reuse the old values
			size = previousCustomSize;
            
			// set the value
			isOverride = _IsOverride;
		}
	}

	private void OnResize() {
		// The parent must carry a LayoutGrid, because the result is used unchecked.
		LayoutGrid grid = transform.parent.GetComponent<LayoutGrid> ();
		grid.RefreshGrid ();
	}

	public void OnAlignementChange(LayoutGrid.Alignement _alignement) {
		// get the sprite bound
		Sprite sprite = GetComponent<SpriteRenderer> ().sprite;
		// Sprite extents scaled by the transform. For example, extents (1, 0.5) at scale 2 give
		// (2, 1), so LowerLeft sets origin to (2, 1).
		Vector2 spriteOrigin = new Vector2 (sprite.bounds.extents.x * transform.localScale.x, sprite.bounds.extents.y * transform.localScale.y);

		alignement = _alignement;
		// Each corner's signs are the opposite of LayoutGrid.ProcessOrigin for the same alignment.
		switch(alignement) {
		case LayoutGrid.Alignement.Center:
			origin = new Vector2 (0.0f, 0.0f);
			break;
		case LayoutGrid.Alignement.LowerLeft:
			origin = new Vector2 (spriteOrigin.x, spriteOrigin.y);
			break;
		case LayoutGrid.Alignement.LowerRight:
			origin = new Vector2 (-spriteOrigin.x, spriteOrigin.y);
			break;
		case LayoutGrid.Alignement.UpperLeft:
			origin = new Vector2 (spriteOrigin.x, -spriteOrigin.y);
			break;
		case LayoutGrid.Alignement.UpperRight:
			origin = new Vector2 (-spriteOrigin.x, -spriteOrigin.y);
			break;
		default:
			origin = new Vector2 (0.0f, 0.0f);
			break;
		}
	}
}
