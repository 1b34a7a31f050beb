/*
 * Serialized difficulty settings with no behaviour of their own: toggles, times and ranges for
 * tutorials, spawn cues, attacks, chase anger, stamina, stalker mode and fake attacks.
 * FormerlySerializedAs lets values saved under the listed names load into the renamed fields.
 */
using System;
using MyBox;
using STR;
using UnityEngine;
using UnityEngine.Serialization;

namespace SysaNex.CoreAI {

    public class TinkyDifficultyLevel : MonoBehaviour {

        //Quick Cues
        [Serializable]
        public struct AppearCue
        {
            public ExcelElement[] hintDialogues;
            public float[] hintProbabilities;
            /// <summary>
            /// Together with hintTimeMax this gives the range of hint times for a cue.
            /// </summary>
            [FormerlySerializedAs("hintTime")] public float hintTimeMin;
            public float hintTimeMax;
            public TinkyCueId id;
        }

        //Tutorials
        public bool _enableAttackTutorial;
        [FormerlySerializedAs("_enableSpawnHints")] public bool _enableSpawnHintDialogue;
        public AppearCue[] _spawnCues;

        // Attacks and AFK
        [FormerlySerializedAs("_tiredTime")] public FloatRange _maxTiredTime;
        [Min(0)]public float _escapeDistance;
        public  FloatRange _tiredEscapeAFKTime;
        public FloatRange _rageDespawnTime;
        /// <summary>
        /// MinMax keeps both components of the range between 0 and 5 in the inspector.
        /// </summary>
        [MinMax(0, 5)]
        public Vector2Int _forcedAttacksRange;
        public bool _forcedAttacksEnabled;

        //Chase & AngerMgmt
        public bool _chaseAngerEnabled;

        public bool _runningAttacksEnabled;
        [Space(10)]
        public float _attackPullDistanceMultiplier = 1;
        public float _attackSpeedMultiplier = 0.9f;
        public bool _fakeAttackFirst;
        public bool _fakeAttackEnabled;
        [Space]
        //Chase 
        public bool _enableChaseTimeout;
        public float _chaseTimeout;
        
        [Header("Anger Management")]
        public float _chaseAngerGrowTime;
        public float _rageRadius;
        ///contrary to chase timeout, can interupt teleports
        public float _rageDuration;

        [Header("Running")]
        public FloatRange _chaseStamina;
        public float _chaseStaminaRecharge;
        
        [Header("Stalker Mode")]
        public bool _stalkerModeEnabled;
        public FloatRange _stalkerDurationRange;

        public FloatRange _stalkerAppearDelay;
        public float _stalkerMoveDistance;
        
        /// <summary>
        /// Range limited to 1..10 in the inspector, with a default of 1 to 5.
        /// </summary>
        [MinMax(1, 10)]
        public Vector2Int _stalkerPrespawnCounter = new Vector2Int(1, 5);
        
        [Space(10)]
        public FloatRange _afkStalkerDurationRange;
        public FloatRange _afkStalkerSpawnDelayRange;
        [Tooltip("If AFK time gets lower than this value, then stalker mode will be forced to end")]
        public float _afkStalkerDespawnLimit;

        [Header("Fake Attack")] 
        [Range(0,1)] 
        public float _fakeAttackChance;
        public bool _fakeAttackTutorialEnabled;
        public float _fakeAttackWaitTutorialTime;
        public float _fakeAttackWaitTime;
        public float _fakeAttackSafeDistance;
    }
}
