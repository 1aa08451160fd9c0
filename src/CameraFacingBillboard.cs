/*
 * Declares a MonoBehaviour that holds camera and target transforms, size bounds from 20 to 38, a
 * visible distance of 100 and two worker view references; its Awake has no body.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


public class CameraFacingBillboard : MonoBehaviour
{
    public Camera TerrainCamera;
    public Transform CameraTransform;
    public Transform CameraTargetTransform;
    public float MaxSize = 38f;
    public float MinSize = 20f;
    public float MaxVisibleDistance = 100f;
    private Vector3 _scale;
    private float _sqrMaxVisibleDistance;
    private Transform _transform;
    private Vector3 _cachedCameraPosition;
    public WorkerView Worker;
    public WorkerView Npc;
    private float _dist;
    private bool _lookAtDone;
    void Awake()
    {
    }
}
