/*
 * Movement modifier record: a tag, multipliers for move speed, stamina recovery and sensitivity,
 * MoveModType flags and an expire time.
 */
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;

namespace SysaNex
{
	public struct MoveMod
	{
		public PropertyName tag;
		public float moveSpeedMultiplier;
		public float staminaRecoverSpeedMultiplier;
		public float sensitivityMultiplier;
		public MoveModType enabledFlags;
		public float expireTime;
    }
}
