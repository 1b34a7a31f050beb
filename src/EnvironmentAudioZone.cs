/*
 * A volume that weights named audio properties by how close a point is to it. Enabled zones
 * register in a static list, which AudioSystem scans each LateUpdate, calling ComputeWeight with
 * the camera position. The position, rotation and scale are cached in Awake, so moving the
 * transform afterwards does not change the zone.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;

public class EnvironmentAudioZone : MonoBehaviour
{
    public static List<EnvironmentAudioZone> zones = new List<EnvironmentAudioZone>(256);

    /// <summary>
    /// Zones are applied in ascending priority order, so higher numbers override lower ones.
    /// </summary>
    public int priority;
    public float globalWeight;

    [Space]
    public EnvAudioZoneShapeType shape;
    /// <summary>
    /// Base size of the shape, multiplied by the transform's scale. extent is the width of the
    /// falloff band outside it.
    /// </summary>
    public float size;
    public float extent;

    [Space]
    public EnvAudioZoneOverride[] overrides;

    /// <summary>
    /// Weight from the last ComputeWeight call, which AudioSystem reads when sorting and blending.
    /// </summary>
    [System.NonSerialized] public float weight;

    // used internally for calculations
    // not meant to be set/modified by other scripts
    [System.NonSerialized] public Vector3 center;
    [System.NonSerialized] public float radius;
    [System.NonSerialized] public Matrix4x4 worldToLocal;
    [System.NonSerialized] public Vector3 boxSize;

    private void OnEnable()
    {
        zones.Add(this);
    }

    private void OnDisable()
    {
        zones.Remove(this);
    }

    /// <summary>
    /// Signed distance from p to a box centred at the origin with half-sizes b. It is negative
    /// inside the box and positive outside.
    /// </summary>
    private float sdBox(Vector3 p, Vector3 b)
    {
        float3 q = math.abs(p) - math.float3(b);
        return math.length(math.max(q, 0f)) + math.min(math.max(q.x, math.max(q.y, q.z)), 0f);
    }

    public float ComputeWeight(Vector3 position)
    {
        if (shape == EnvAudioZoneShapeType.Sphere)
        {
            // Distance past the surface, as a fraction of the falloff width. For example, with
            // radius 5 and extent 2, a point 6 away gives 0.5, a point 7 or more away gives 0, and
            // any point inside gives 1.
            float d = Vector3.Distance(position, center) - radius;
            d = math.max(0f, d);
            d /= Mathf.Max(0.0001f, extent);

            weight = 1f - math.saturate(d);
        }
        else if (shape == EnvAudioZoneShapeType.Box)
        {
            // The matrix excludes scale, so the box is tested in rotated world units against
            // boxSize.
            float3 p = worldToLocal.MultiplyPoint3x4(position);
            float d = sdBox(p, boxSize);
            d = math.max(0f, d);

            weight = 1f - math.saturate(d / Mathf.Max(0.0001f, extent));
        }
        else if (shape == EnvAudioZoneShapeType.Global)
        {
            // A global zone returns globalWeight unchanged at every position, without clamping.
            weight = globalWeight;
            return weight;
        }

        // For a shape other than the three handled ones, the previously stored weight is returned.
        return weight;
    }

    private void Awake()
    {
        center = transform.position;
        Matrix4x4.Inverse3DAffine(Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one), ref worldToLocal);
        // Half-sizes for sdBox, so the full box edge equals localScale times size.
        boxSize = transform.localScale * size * 0.5f;

        float3 scale = transform.localScale;
        // The largest scale axis sets the sphere radius.
        radius = math.max(scale.z, math.max(scale.x, scale.y)) * size;
    }

    private void OnDrawGizmosSelected()
    {
        if(shape == EnvAudioZoneShapeType.Box)
        {
            Gizmos.color = Color.cyan.WithAlpha(0.2f);

            float3 sz = (float3)transform.localScale * size;

            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

            Gizmos.DrawCube(Vector3.zero, new Vector3(sz.x, sz.y, sz.z));

            Gizmos.color = Color.cyan.WithAlpha(0.7f);
            // The wire outline marks where the weight falls to 0, extent beyond the box on every
            // side.
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(sz.x, sz.y, sz.z) + new Vector3(extent, extent, extent) * 2f);
        }
        else if (shape == EnvAudioZoneShapeType.Sphere)
        {
            Gizmos.color = Color.cyan.WithAlpha(0.2f);

            float3 scale = transform.localScale;
            float r = math.max(scale.z, math.max(scale.x, scale.y)) * size;

            Gizmos.DrawSphere(transform.position, r);

            Gizmos.color = Color.cyan.WithAlpha(0.7f);
            Gizmos.DrawWireSphere(transform.position, r + extent);
        }
    }

    private void OnDrawGizmos()
    {
        if (shape == EnvAudioZoneShapeType.Box)
        {
            // When the zone is not selected, only a faint inner shape is drawn, with no falloff
            // outline.
            Gizmos.color = Color.cyan.WithAlpha(0.05f);

            float3 sz = (float3)transform.localScale * size;

            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

            Gizmos.DrawCube(Vector3.zero, new Vector3(sz.x, sz.y, sz.z));
        }
        else if (shape == EnvAudioZoneShapeType.Sphere)
        {
            Gizmos.color = Color.cyan.WithAlpha(0.05f);

            float3 scale = transform.localScale;
            float r = math.max(scale.z, math.max(scale.x, scale.y)) * size;

            Gizmos.DrawSphere(transform.position, r);
        }
    }
}
