/*
 * Runs the Spine animation only while the object's renderer is visible to some camera, using Unity
 * visibility messages; Start sets the initial state.
 */
using Spine.Unity;
using UnityEngine;

public class WorkerCuller : MonoBehaviour
{
	SkeletonAnimation animation;

	void Start()
	{
		animation = GetComponent<SkeletonAnimation>();
		animation.enabled = GetComponent<Renderer>().isVisible;
	}

	void OnBecameVisible()
	{
		if(animation == null)
			Start();

		animation.enabled = true;
	}

	void OnBecameInvisible()
	{
		if (animation == null)
			Start();

		animation.enabled = false;
	}
}
