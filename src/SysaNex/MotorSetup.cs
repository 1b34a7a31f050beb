/*
 * Unity asset holding tuning values for a character motor: air control, jumping, collision
 * simulation, walking on slopes and steps, and crouching with a ceiling check. Each value is a
 * public field edited in the inspector, where Range and Min keep edits within bounds.
 */
using System;
using SysaNex.Core;
using UnityEngine;

namespace SysaNex
{
    [CreateAssetMenu(menuName = "HG/Motor Setup")]
    public class MotorSetup : ScriptableObject
    {
        [Header("Air Control"), Range(0f, 1f)]
        public float m_AirControl = 0f;


        [Header("Jumping")]
        public bool m_CanJump;
        public float m_JumpHeight;

        public EaseCurveType m_CrouchSmoothingCurve;

        [Header("Simulation")]
        public LayerMask m_CollisionMask = ~0;

        [Min(1)]
        public int m_MaxIterationsPerFrame = 12;
        [Min(0)]
        public int m_MaxDepenetrationIterationsPerFrame = 1;
        public float m_SkinWidth = 0.01f;
        public float m_GravityMultiplier = 1.0f;
        public float m_AirResistance = 0.05f;

        [Header("Walk")]
        [AngleProperty(AngleEditType.Cos, 0f, 90)]
        public float m_StableSurfaceAngle = Mathf.Cos(45f * Mathf.Deg2Rad);
        [Min(0)]
        public float m_MaxGroundDistance = 0.01f;
        [Min(0)]
        public float m_MaxStepHeight = 0.25f;

        [Header("Crouch")]
        public bool m_SupportsCrouch = true;
        public float m_CrouchingHeight = 1f;
        [Min(0.0001f)]
        public float m_CrouchTime = 1f;
        
        /// <summary>
        /// Default ceiling probe is a 0.5-radius sphere against all layers.
        /// </summary>
        public SphereCheckCommand m_CeilingCheck = new SphereCheckCommand()
        {
            Mask = ~0,
            Radius = 0.5f
        };
    }
}
