/*
 * Aims an arrow from this object at a target and stretches it to reach that target. ShowArrowHint
 * creates the arrow as a child on first use and sets the target. Update then re-aims and rescales
 * the arrow every frame and hides it once the target is done. OnLoadNewLevel destroys the arrow
 * and drops the target.
 */
using UnityEngine;

public class ArrowHintController : MonoBehaviour
{
	public GameObject arrowHintPrefab;

	private GameObject arrowHintGo;
	private GameObject targetGo;

	public float scaleDefault = 1.0f;

	#region events
	private void OnLoadNewLevel()
	{
		if (arrowHintGo != null)
			Destroy(arrowHintGo);
		arrowHintGo = null;
		targetGo = null;
	}
	#endregion

	private void ShowArrowHint( GameObject _target)
	{
		if (arrowHintGo == null)
		{
			arrowHintGo = Instantiate(arrowHintPrefab) as GameObject;
			arrowHintGo.transform.parent = transform;
			arrowHintGo.transform.localPosition = Vector3.zero;
		}

		targetGo = _target;
		arrowHintGo.SetActive( true );
		arrowHintGo.transform.LookAt( targetGo.transform );
	}


	void Update()
	{
		if (targetGo != null)
		{
			Vector3 targetOffset = Vector3.zero;
			bool hideHint = false;

			// Entity targets are aimed half a unit up and hide when inactive; Breackable targets
			// are aimed 0.35 up and hide when broken; any other target keeps a zero offset and is
			// never hidden.
			Entity entity = targetGo.GetComponent<Entity>();
			if (entity != null)
			{
				targetOffset = Vector3.up * 0.5f;
				if (!entity.IsActive)
					hideHint = true;
			}
			else
			{
				Breackable breackable = targetGo.GetComponent<Breackable>();
				if ( breackable != null )
				{
					targetOffset = Vector3.up * 0.35f;
					if ( breackable.IsBroken() )
						hideHint = true;
				}
			}

			if ( hideHint )
			{
				arrowHintGo.SetActive(false);
				targetGo = null;
			}
			else
			{
				Vector3 targetPosition = targetGo.transform.position + targetOffset;
				
				arrowHintGo.transform.LookAt( targetPosition );

				float dist = ( targetPosition - transform.position ).magnitude;
				// The length grows with distance: at a distance of 3 with scaleDefault 1.5, the y
				// scale is 2.
				arrowHintGo.transform.localScale = new Vector3( 1.0f, dist / scaleDefault, 1.0f );
			}
		}
	}
}
