/*
 * Registers each enabled decal that has a material in static lists: one flat list, plus one list
 * per layer. It also keeps a world-space bounding box of the decal's unit cube. OnEnable adds the
 * component to both lists and OnDisable removes it. DecalBounds only reflects the current
 * transform after RecalculateBounds has been called.
 */
using System.Collections.Generic;
using SysaNex;
using STR;
using Unity.Mathematics;
using UnityEngine;
using float3 = Unity.Mathematics.float3;
using float4x4 = Unity.Mathematics.float4x4;

namespace CALRIVAN.DeferredDecals {
    [ExecuteAlways, AddComponentMenu("Effects/Decal")]
    public class Decal : MonoBehaviour {
        public static List<Decal> decals = new();
        public static List<Decal>[] allDecals = { new(), new(), new(), new(), new(), new(), new(), new() };
        public static int decalCount = 0;

        UBounds bounds;
        public UBounds DecalBounds => bounds;
        public const int LAYER_COUNT = 8;

        Vector3[] boundPositions = new Vector3[8];
        public MaterialPropertyBlock block;
        [SerializeField] Material m_Material;
        public Material DecalMaterial => m_Material;

        [Range(0, LAYER_COUNT), SerializeField] int m_Layer = 4;
        public int Layer =>  m_Layer;

        [SerializeField] DecalFeature m_FeatureSet = DecalFeature.ALL_FEATURES;

        public void OnEnable() {
            if (!m_Material) {
                return;
            }

            block ??= new MaterialPropertyBlock();
            // Clamps the layer into 0..7 so it can index allDecals; the inspector range allows 8,
            // which ends up on layer 7.
            m_Layer = Mathf.Clamp(m_Layer, 0, LAYER_COUNT - 1);
            if (!allDecals[m_Layer].Contains(this)) {
                allDecals[m_Layer].Add(this);
            }
            if (!decals.Contains(this)) {
                decals.Add(this);
            }
            decalCount++;
        }

        public void RecalculateBounds() {
            // The decal volume is the unit cube centred on the local origin, so a scale of 2 gives
            // a box 2 world units wide.
            float3 min = -0.5f;
            float3 max = 0.5f;
            var localBounds = new UBounds(in min, in max);
            float4x4 local2World = transform.localToWorldMatrix;
            RenderUtility.TransformBounds(in localBounds, in local2World, out bounds);
        }

        public void OnDisable() {
            // Removal from the flat list gates the per-layer removal and the count decrement, so a
            // decal never registered for lack of a material changes nothing here.
            if (!decals.Remove(this)) {
                return;
            }
            allDecals[m_Layer].Remove(this);
            decalCount--;
        }
    }
}
