/*
 * Enables Spine skeleton graphics and canvases only while Unity CullingGroups report them visible
 * to Cam. Each Add call appends to its list, disposes the previous group, and builds a new one
 * with a bounding sphere at each item's current position. Items that move later keep their old
 * spheres. The state-change callbacks toggle the item at the event's index, and OnDestroy disposes
 * both groups.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class Worker2DCuller : MonoBehaviour
{
	public Camera Cam;

	/// <summary>
	/// Radii are in world units: 10 for animations and 60 for cell view canvases.
	/// </summary>
	private const float CullingRadius = 10f;

	private const float CvCullingRadius = 60f;

	private List<SkeletonGraphic> _animations = new List<SkeletonGraphic>();

	private List<Canvas> _cellViews = new List<Canvas>();

	private CullingGroup _localCullingGroup;
	private CullingGroup _cvCullingGroup;

	private BoundingSphere[] _cullingPoints;
	private BoundingSphere[] _cvCullingPoints;

	public void AddAnimations(List<SkeletonGraphic> animations)
	{
		if (this._localCullingGroup != null)
		{
			this._localCullingGroup.Dispose();
		}

		this._localCullingGroup = new CullingGroup();

		this._animations.AddRange(animations);

		// The sphere array is rebuilt over the whole accumulated list, so earlier entries keep
		// their indices and each callback index still maps to the right list item.
		this._cullingPoints = new BoundingSphere[this._animations.Count];

		for (int i = 0; i < this._animations.Count; i++)
		{
			this._cullingPoints[i].position = this._animations[i].transform.position;
			this._cullingPoints[i].radius = CullingRadius;
		}

		this._localCullingGroup.onStateChanged = CullingEvent;
		this._localCullingGroup.SetBoundingSpheres(_cullingPoints);
		this._localCullingGroup.targetCamera = Cam;
	}

	public void AddCellViews(List<Canvas> cellViews)
	{
		if (this._cvCullingGroup != null)
		{
			this._cvCullingGroup.Dispose();
		}

		this._cvCullingGroup = new CullingGroup();

		this._cellViews.AddRange(cellViews);

		this._cvCullingPoints = new BoundingSphere[this._cellViews.Count];

		for (int i = 0; i < this._cellViews.Count; i++)
		{
			this._cvCullingPoints[i].position = this._cellViews[i].transform.position;
			this._cvCullingPoints[i].radius = CvCullingRadius;
		}

		this._cvCullingGroup.onStateChanged = CellViewCullingEvent;
		this._cvCullingGroup.SetBoundingSpheres(_cvCullingPoints);
		this._cvCullingGroup.targetCamera = Cam;
	}

	/// <summary>
	/// The loop runs only after AddAnimations has filled the list, so the group always exists when
	/// it is queried here.
	/// </summary>
	void OnEnable()
	{
		for (int i = 0; i < this._animations.Count; i++)
		{
			this._animations[i].enabled = this._localCullingGroup.IsVisible(i);
		}
	}

	private void CullingEvent(CullingGroupEvent sphere)
	{
		if(sphere.isVisible)
		{
			_animations[sphere.index].enabled = true;
		}
		else
		{
			_animations[sphere.index].enabled = false;
		}
	}

	private void CellViewCullingEvent(CullingGroupEvent sphere)
	{
		if (sphere.isVisible)
		{
			_cellViews[sphere.index].enabled = true;
		}
		else
		{
			_cellViews[sphere.index].enabled = false;
		}
	}

	void OnDestroy()
	{
		if (this._localCullingGroup != null)
		{
			this._localCullingGroup.Dispose();
		}
		if (this._cvCullingGroup != null)
		{
			this._cvCullingGroup.Dispose();
		}
	}
}
