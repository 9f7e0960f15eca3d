using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Toggles expandZone and restacks the zone's children every frame. Nested ExpandableButtons
/// therefore push the following siblings down by their full open height.
/// </summary>
public class ExpandableButton : MonoBehaviour {
	public GameObject expandZone;
	public Text text;
	private bool _isExpand;
	/// <summary>
	/// Receives the state after the toggle. The int it returns is ignored.
	/// </summary>
	public System.Func<bool, int> onClickCallback;

	public bool IsExpand {
		get {
			return _isExpand;
		}
	}

	// Use this for initialization
	void Start () {
		// at start, the expand zone is fold
		expandZone.SetActive(false);
		_isExpand = false;
	}
	
	// Update is called once per frame
	void Update () {
		// update the expand zone tree
		MakeListInZone();
	}

	public void SetTextContent(string _Text) {
		if(text) {
			text.text = _Text;
		}
	}

	/// <summary>
	/// Anchors go to the bottom-left and the pivot to the top-left, so localPosition.y is each
	/// child's top edge. For example, heights 30 and 20 give y values 0, -30 and -50.
	/// </summary>
	public void MakeListInZone() {
		// configure the position of each child in the expand zone
		int count = expandZone.transform.childCount;
		RectTransform previousChild = null;

		// iterate through the expand zone's children
		for(int i = 0; i < count; ++i) {
			RectTransform child = expandZone.transform.GetChild (i).GetComponent<RectTransform>();

			// if no rect then there is no restriction for layout
			if(child == null)
				continue;

			child.anchorMin = Vector2.zero;
			child.anchorMax = Vector2.zero;
			child.pivot = new Vector2 (0.0f, 1.0f);

			// if there is a previous child, then the child will be under it else, the child will be the first element
			float previousHeight = 0.0f;
			if (previousChild != null) {
				ExpandableButton expand = previousChild.GetComponent<ExpandableButton> ();

				if (expand != null) {
					previousHeight = expand.GetTotalSize ().y;
				} else {
					previousHeight = previousChild.rect.height;
				}
				child.localPosition = new Vector3 (0.0f, previousChild.localPosition.y - previousHeight, 0.0f);
			} else
				child.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
			
			// keeps trace of the last child
			previousChild = child;
			continue;
		}
	}

	/// <summary>
	/// Height is the button's own height plus every expanded child's height, summed recursively.
	/// Width is the larger of its own width and the zone's x plus a child's width. For example, a
	/// 100x20 button with the zone at x 10 and children 120x20 and 50x20 gives 130x60.
	/// </summary>
	public Vector2 GetTotalSize() {
		// the size is the total size of the expand button + its expand zone
		Vector2 size = Vector2.zero;
		RectTransform expandRect = expandZone.GetComponent<RectTransform> ();
		Vector2 localPos = new Vector2 (expandRect.localPosition.x, expandRect.localPosition.y);

		Vector2 ourSize = Vector2.zero;
		RectTransform ourRect = GetComponent<RectTransform> ();
		if (ourRect != null) {
			ourSize = new Vector2 (ourRect.rect.width, ourRect.rect.height);
		}
		Vector2 ownerpos = localPos + new Vector2(0.0f, ourSize.y);

		// if the expand zone is active, then include it to the total size
		if (_isExpand) {
			int count = expandZone.transform.childCount;
			for (int i = 0; i < count; ++i) {
				RectTransform rect = expandZone.transform.GetChild (i).GetComponent<RectTransform> ();
				if (rect != null) {
					ExpandableButton expand = rect.GetComponent<ExpandableButton> ();
					float currentWidthSize = 0.0f;
					if (expand) {
						Vector2 childTotalSize = expand.GetTotalSize ();
						ourSize.y += childTotalSize.y;
						currentWidthSize = ownerpos.x + childTotalSize.x;
					} else {
						Vector2 childTotalSize = new Vector2(rect.rect.width, rect.rect.height);
						ourSize.y += childTotalSize.y;
						currentWidthSize = ownerpos.x + childTotalSize.x;
					}

					// if the child is larger than the parent then the parent width takes the value of its child
					if (currentWidthSize > ourSize.x) {
						ourSize.x = currentWidthSize;
					}
				}
			}
		}
		return ourSize; 
	}

	// hide the expand zone
	public void HideExpand() {
		expandZone.SetActive (false);
		_isExpand = false;
		// This recurses through HideExpand, so the whole subtree folds and reopens collapsed.
		// ShowExpand never opens children.
		ExpandChildren (false);
	}

	// show the expand zone
	public void ShowExpand() {
		expandZone.SetActive (true);
		_isExpand = true;
	}

	// callback when you click on the button
	public void OnClickExpand() {
		// swap
		if (_isExpand) {
			HideExpand ();
		} else {
			ShowExpand ();
		}


		// runs the callback only when it is defined.
		if (onClickCallback != null) {
			onClickCallback (_isExpand);
		}
	}

	private void ExpandChildren(bool _Expand) {
		int count = expandZone.transform.childCount;
		for (int i = 0; i < count; ++i) {
			ExpandableButton button = expandZone.transform.GetChild (i).GetComponent<ExpandableButton>();
			if (button != null) {
				if (_Expand) {
					button.ShowExpand ();
				} else {
					button.HideExpand ();
				}
			}
		}
	}
}
