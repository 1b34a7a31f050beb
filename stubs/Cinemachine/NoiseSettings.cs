// Stand-in for Cinemachine.NoiseSettings (Unity Cinemachine 2): a noise profile of per-axis waves; sampling is real so the game's flicker still moves.
using System;
using UnityEngine;

namespace Cinemachine
{
    public sealed class NoiseSettings : ScriptableObject
    {
        [Serializable]
        public struct NoiseParams
        {
            public float Frequency;
            public float Amplitude;
            public bool Constant;

            /// <summary>A cosine wave when Constant, else Perlin noise, centred on 0 and scaled by the amplitude.</summary>
            public float GetValueAt(float time, float timeOffset)
            {
                float t = Frequency * time + timeOffset;
                if (Constant)
                {
                    return MathF.Cos(t * 2f * MathF.PI) * Amplitude * 0.5f;
                }
                return (Mathf.PerlinNoise(t, 0f) - 0.5f) * Amplitude;
            }
        }

        [Serializable]
        public struct TransformNoiseParams
        {
            public NoiseParams X;
            public NoiseParams Y;
            public NoiseParams Z;

            public Vector3 GetValueAt(float time, Vector3 timeOffsets)
            {
                return new Vector3(X.GetValueAt(time, timeOffsets.x), Y.GetValueAt(time, timeOffsets.y), Z.GetValueAt(time, timeOffsets.z));
            }
        }

        public TransformNoiseParams[] PositionNoise = new TransformNoiseParams[0];

        /// <summary>The sum of all layers at the given time.</summary>
        public static Vector3 GetCombinedFilterResults(TransformNoiseParams[] noiseParams, float time, Vector3 timeOffsets)
        {
            float x = 0f, y = 0f, z = 0f;
            if (noiseParams != null)
            {
                foreach (TransformNoiseParams p in noiseParams)
                {
                    Vector3 v = p.GetValueAt(time, timeOffsets);
                    x += v.x;
                    y += v.y;
                    z += v.z;
                }
            }
            return new Vector3(x, y, z);
        }
    }
}
