/*
 * Places and scales a ground shadow under the fighter tagged Player plus playerID. A coroutine
 * waits for that object and its visible mesh, sets the target scale, and grows the shadow from
 * zero. After that, Update keeps the shadow under the fighter's x and shrinks it as the fighter
 * rises.
 */
using System.Collections;
using UnityEngine;

public class SpiritShadow : MonoBehaviour {
	public Vector3 intialPosition;
	public Vector3 initialScale;
	public bool dynamicScale;
	public bool fighterzScale;
	public int playerID = 1;
	public Transform shadowTR;
	public float scaleRatio = 1;
	private float _idleDistance;
	private Bounds _shadowInitialBounds;
	public float lenghtAnimScale = 2.0f;

	private GameObject spirit;
	private MeshRenderer _spiritMesh;
	private bool _isInit;

	private float _timerScale;

	// Use this for initialization
	void Start () 
	{
		// Bounds are read before the scale is zeroed, because dynamic scaling needs the sprite's
		// original width.
		_shadowInitialBounds = shadowTR.GetComponent<SpriteRenderer>().bounds;
		shadowTR.localScale = Vector3.zero;
		StartCoroutine("WaitForPlayer");
		
	}

	IEnumerator WaitForPlayer()
	{
		while(spirit == null)
		{
			spirit = GameObject.FindGameObjectWithTag("Player" + playerID);
			yield return new WaitForSeconds(0.1f);
		}
		_spiritMesh = spirit.GetComponent<MeshRenderer>();
		if (fighterzScale)
			initialScale = spirit.GetComponent<Fighterz>().shadowScale;
		else if (dynamicScale)
		{
			// Matches the widths: a mesh 2 units wide over a shadow 0.5 units wide gives a factor
			// of 4.
			float factor = _spiritMesh.bounds.size.x / _shadowInitialBounds.size.x;
			initialScale = new Vector3(factor, factor, factor);
		}

		while (!_spiritMesh.enabled)
		{
			yield return new WaitForSeconds(0.1f);
		}

		_idleDistance = (spirit.transform.position - intialPosition).magnitude;

		StartCoroutine("AnimScale");
		yield return null;
	}

	IEnumerator AnimScale()
	{
		bool DoLerp = true;

		while (DoLerp)
		{
			_timerScale += Time.deltaTime;

			float LerpArg = Mathf.Clamp01(_timerScale / lenghtAnimScale);

			shadowTR.localScale = Vector3.Lerp(Vector3.zero, initialScale, LerpArg);
			ProcessPosition();

			if (LerpArg < 1.0f)
				yield return new WaitForSeconds(0.01f);
			else DoLerp = false;
		}

		_isInit = true;

		yield return null;
	}

	void Update()
	{
		if (!_isInit)
			return;
		ProcessPosition();

		ProcessScale();
	}

	void ProcessPosition()
	{
		Vector3 pos;
		pos = new Vector3();
		pos.x = spirit.transform.position.x;

		// x is the fighter's x plus the offset's x, while y and z come from intialPosition alone.
		pos += intialPosition;

		shadowTR.position = pos;
	}

	void ProcessScale()
	{
		// Guards the division below when the fighter starts exactly at intialPosition.
		if (_idleDistance == 0)
			return;

		float valueY = spirit.transform.position.y - intialPosition.y;

		// With an idle distance of 4 and the fighter 2 units above intialPosition.y, the shadow is
		// half of initialScale times scaleRatio. At 4 units or more it vanishes, and below the
		// start height it is clamped to full size.
		float Percentage = 1 - (valueY / _idleDistance);


		Percentage = Mathf.Clamp01(Percentage);

		Vector3 Resultat = initialScale * (Percentage * scaleRatio);

		shadowTR.localScale = Resultat;

	}
}
