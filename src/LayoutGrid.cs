using UnityEngine;

/*
 * This class spreads all the child elements in a grid
 */

public class LayoutGrid : MonoBehaviour {
	public enum Alignement {
		Center,
		UpperLeft,
		UpperRight,
		LowerLeft,
		LowerRight
	}

	public enum ExpandMode {
		OnlyColumns,
		OnlyLines,
		Manual
	}

	/// <summary>
	/// In Manual mode, a zero for columns or lines means that axis is unbounded. If both are zero,
	/// the unbounded-columns layout is used.
	/// </summary>
	public uint columns = 1;
	public uint lines = 1;
	public float spacing = 0.0f;
	public Alignement alignement = Alignement.Center;

	public ExpandMode mode = ExpandMode.Manual;

	public bool alignementAvailable = false;
	Sprite _sprite;
	public bool autoSpacing = false;

	void Start() {
		CheckAlignementAvailability ();
		RefreshGrid ();
	}

	/// <summary>
	/// Alignment needs a SpriteRenderer for its bounds. Nothing here sets alignementAvailable back
	/// to false.
	/// </summary>
	public bool CheckAlignementAvailability() {
		SpriteRenderer spriteRender = GetComponent<SpriteRenderer> ();
		if (spriteRender != null) {
			_sprite = spriteRender.sprite ;
			alignementAvailable = true;
		}
		return alignementAvailable;
	}

	/// <summary>
	/// Spacing is the grid extent left over after the children, divided over the gaps between them.
	/// For example, OnlyColumns with a left origin, sprite width 10 and child widths 2, 2 and 2
	/// gives (10 - 6) / 2 = 2. Every child must carry a LayoutGridElement, because the lookup
	/// result is not checked.
	/// </summary>
	public float ProcessAutoSpacing(ExpandMode _Mode, Vector2 _Origin) {

		if (!autoSpacing || _sprite == null)
			return spacing;

		float returnSpacing = 0.0f;
		float childTotalValue = 0.0f;


		// cumulate all childs values in order to calculate the appropriate spacing for them according to the _Mode
		for(int i = 0; i < transform.childCount; i++) {
			LayoutGridElement child = transform.GetChild (i).GetComponent<LayoutGridElement> ();
			switch(_Mode) {
			case ExpandMode.OnlyColumns:
				childTotalValue += child.size.x;
				break;
			case ExpandMode.OnlyLines:
				childTotalValue += child.size.y;
				break;
			case ExpandMode.Manual:
				childTotalValue += child.size.magnitude;
				break;
			default:
				childTotalValue += child.size.x;
				break;
			}
		}


		float gridSize = 0.0f;
		float valueMin = 0.0f;

		switch(_Mode) {
		case ExpandMode.OnlyColumns:
			// check the origin of the grid horizontally
			if (_Origin.x < 0.0f) {
				valueMin = 1.0f;
			} else if (_Origin.x > 0.0f) {
				valueMin = 0.0f;
			} else {
				valueMin = 0.5f;
			}
			gridSize = valueMin * _sprite.bounds.size.x;
			break;
		case ExpandMode.OnlyLines:
			// check the origin of the grid vertically
			if (_Origin.y > 0.0f) {
				valueMin = 1.0f;
			} else if (_Origin.y < 0.0f) {
				valueMin = 0.0f;
			} else {
				valueMin = 0.5f;
			}
			gridSize = valueMin * _sprite.bounds.size.y;
			break;
		case ExpandMode.Manual:
			// get the the origin of the symetrie that will be affected to the grid around which the childs will be repartited
			float origin_Line = 0.0f;
			if (_Origin.y > 0.0f) {
				origin_Line = 1.0f;
			} else if (_Origin.y < 0.0f) {
				origin_Line = 0.0f;
			} else {
				origin_Line = 0.5f;
			}
			float origin_Column = 0.0f;
			if (_Origin.x > 0.0f) {
				origin_Column = 1.0f;
			} else if (_Origin.x < 0.0f) {
				origin_Column = 0.0f;
			} else {
				origin_Column = 0.5f;
			}
			// Manual mode takes the smaller origin factor and scales the sprite diagonal, matching
			// the children's summed size magnitudes.
			valueMin = origin_Column > origin_Line ? origin_Line : origin_Column;
			gridSize = valueMin * _sprite.bounds.size.magnitude;
			break;
		default:
			// or otherwise, defaultly, to be Horizontal
			if (_Origin.x < 0.0f) {
				valueMin = 1.0f;
			} else if (_Origin.x > 0.0f) {
				valueMin = 0.0f;
			} else {
				valueMin = 0.5f;
			}
			gridSize = valueMin * _sprite.bounds.size.x;
			break;
		}

		// This is the number of gaps between children. With one child the divisor falls back to 1.
		float childCount = transform.childCount - 1;

		// the spacing is the difference between the grid expansion and the childs size
		returnSpacing = (gridSize - childTotalValue) / (childCount == 0 ? 1.0f : childCount);

		return returnSpacing;
	}

	// Update is called once per frame
	void Update () {

	}

	void AddToChild(Transform _ToChild) {
		_ToChild.SetParent (this.transform);
	}

	public void RefreshGrid() {
		// this will indicate where is the origin of the childs 
		Vector2 origin = new Vector2 (0.0f, 0.0f);
		if (alignementAvailable && _sprite != null) {
			// Without an available sprite the origin stays at the centre (0,0).
			origin = ProcessOrigin ();
		}

		if (mode == ExpandMode.Manual) {
			if (columns != 0 && lines != 0) {
				ArrangeWithLimits (origin);
			} else if (columns == 0) {
				ArrangeIlimitedColumns (origin);
			} else if (lines == 0) {
				ArrangeIlimitedLines (origin);
			}
		} else if (mode == ExpandMode.OnlyColumns) {
			ArrangeIlimitedColumns (origin);
		} else if (mode == ExpandMode.OnlyLines) {
			ArrangeIlimitedLines (origin);
		}
	}

	// this return the default origin vector around wich the childs are
	private Vector2 ProcessOrigin() {
		switch(alignement) {
		case Alignement.Center:
			return new Vector2 (0.0f, 0.0f);
		case Alignement.LowerLeft:
			return new Vector2 (-_sprite.bounds.extents.x, -_sprite.bounds.extents.y);
		case Alignement.LowerRight:
			return new Vector2 (_sprite.bounds.extents.x, -_sprite.bounds.extents.y);
		case Alignement.UpperLeft:
			return new Vector2 (-_sprite.bounds.extents.x, _sprite.bounds.extents.y);
		case Alignement.UpperRight:
			return new Vector2 (_sprite.bounds.extents.x, _sprite.bounds.extents.y);
		}
		return new Vector2 (0.0f, 0.0f);
	}

	private void ArrangeWithLimits(Vector2 _Origin) {
		// The result overwrites the public spacing field. When autoSpacing is off, the field keeps
		// its own value.
		spacing = ProcessAutoSpacing (ExpandMode.Manual, _Origin);

		int childIndex = 0;
		// Filled row by row. Children beyond lines*columns are never positioned.
		Vector4[,] childPosSize = new Vector4[lines,columns];
		// iterate throught lines and columns of the grid
		for (int line = 0; line < lines; line++) {
			for (int col = 0; col < columns; col++) {

				// check if its childs are out of grid bound
				if (childIndex >= transform.childCount)
					break;

				LayoutGridElement child = transform.GetChild (childIndex).GetComponent<LayoutGridElement> ();

				childIndex += 1;

				Vector2 childPos;
				// positioning the childs in grid, there are 4 cases
				childPos = new Vector2 ();
				// not the first column --> placed after the previous child of the line
				if (col > 0) {
					Vector4 aroundPrev = childPosSize [line, col - 1];
					// Each cell is offset from its own left neighbour, not from a shared column
					// width. For example, widths 2 and 3 with spacing 1 give x values 0, 3 and 7.
					childPos.x = aroundPrev.x + aroundPrev.z + spacing;
				} else {
					childPos.x = 0.0f;
				}
				// not the first line --> placed under the child of the previous line
				if(line > 0) {
					Vector4 aroundPrev = childPosSize[line-1, col];
					// Rows grow downward, so y becomes more negative with each line.
					childPos.y = aroundPrev.y - (aroundPrev.w + spacing);
				} else {
					childPos.y = 0.0f;
				}

				childPosSize [line, col] = new Vector4 (childPos.x, childPos.y, child.size.x, child.size.y);

				// set the position
				child.transform.localPosition = new Vector3 (_Origin.x + child.origin.x + childPos.x, _Origin.y + child.origin.y + childPos.y, 0.0f);
			}
		}
	}

	/// <summary>
	/// A single row growing to the right, with y fixed at 0.
	/// </summary>
	private void ArrangeIlimitedColumns(Vector2 _Origin) {
		spacing = ProcessAutoSpacing (ExpandMode.OnlyColumns, _Origin);

		Vector4[] childPosSize = new Vector4[transform.childCount];
		for (int childIndex = 0; childIndex < transform.childCount; childIndex++) {
			LayoutGridElement child = transform.GetChild (childIndex).GetComponent<LayoutGridElement> ();

			Vector2 childPos = new Vector2();
			if (childIndex > 0) {
				Vector4 aroundPrev = childPosSize [childIndex - 1];
				childPos.x = aroundPrev.x + aroundPrev.z + spacing;
			} else {
				childPos.x = 0.0f;
			}
			childPos.y = 0.0f;

			childPosSize [childIndex] = new Vector4 (childPos.x, childPos.y, child.size.x, child.size.y);
			child.transform.localPosition = new Vector3( _Origin.x + child.origin.x + childPos.x, _Origin.y + child.origin.y + childPos.y, 0.0f );
		}
	}

	/// <summary>
	/// A single column growing downward, with x fixed at 0.
	/// </summary>
	private void ArrangeIlimitedLines(Vector2 _Origin) {
		spacing = ProcessAutoSpacing (ExpandMode.OnlyLines, _Origin);

		Vector4[] childPosSize = new Vector4[transform.childCount];
		for (int childIndex = 0; childIndex < transform.childCount; childIndex++) {
			LayoutGridElement child = transform.GetChild (childIndex).GetComponent<LayoutGridElement> ();

			Vector2 childPos = new Vector2();
			if(childIndex > 0) {
				Vector4 aroundPrev = childPosSize[childIndex-1];
				childPos.y = aroundPrev.y - (aroundPrev.w + spacing);
			} else {
				childPos.y = 0.0f;
			}
			childPos.x = 0.0f;

			childPosSize [childIndex] = new Vector4 (childPos.x, childPos.y, child.size.x, child.size.y);
			child.transform.localPosition = new Vector3( _Origin.x + child.origin.x + childPos.x, _Origin.y + child.origin.y + childPos.y, 0.0f );
		}
	}
}
