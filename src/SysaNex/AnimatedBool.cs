/*
 * Holds a float that moves between 0 and 1 toward a boolean target at a speed per second, giving
 * smooth on/off transitions. SetTarget picks the direction, and each Update call steps the value
 * and clamps it.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using float3 = Unity.Mathematics.float3;
using float4 = Unity.Mathematics.float4;
using quaternion = Unity.Mathematics.quaternion;

namespace SysaNex {
    [Serializable]
    public struct AnimatedBool {
        [SerializeField]
        float speed;

        [SerializeField]
        float value;

        /// <summary>
        /// Not serialized, so after loading it is false while value keeps its saved level.
        /// </summary>
        bool target;

        public AnimatedBool(bool value, float speed = 1) {
            this.speed = speed;
            this.value = value? 1 : 0;
            target = value;
        }

        public float Value {
            get => value;
            set => this.value = value;
        }

        /// <summary>
        /// True only once the value is close to 1, so it stays false during the rise.
        /// </summary>
        public bool BoolValue => Compare.RoughlyEquals(value, 1, Compare.REASONABLE_EPSILON);
        public bool Target => target;

        public void SetTarget(bool value) => target = value;

        public void SetSpeed(float val) {
            speed = val;
        }

        public float Update(float deltaTime) {
            // With speed 2, deltaTime 0.1 and target true, the value goes from 0.5 to 0.7; the
            // clamp holds it at 0 or 1.
            value += deltaTime * (Target? 1 : -1) * speed;
            value = math.clamp(value, 0, 1);
            return value;
        }

        public static implicit operator bool(in AnimatedBool b) => b.BoolValue;
        public static implicit operator AnimatedBool(bool f) => new AnimatedBool(f, 1);
    }
}
