/*
 * Pairs a string with its Animator.StringToHash value, so comparisons and hashing use the
 * precomputed int instead of the text. The hash is computed only in the constructor, which the
 * implicit string conversion calls. Both fields are serialized, so a deserialized value keeps its
 * stored hash, and the serialization callbacks do nothing. Equality, both operators and
 * GetHashCode compare only the hash, and the implicit int conversion returns it directly.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace SysaNex
{
    [Serializable]
    public struct HashedString : ISerializationCallbackReceiver
    {
        [SerializeField]
        private string Editor_AnimatorParam;
        
        [HideInInspector, SerializeField]
        private int hash;
        
        public HashedString(string animatorParam)
        {
            Editor_AnimatorParam = animatorParam;
            hash = Animator.StringToHash(animatorParam);
        }

        public override string ToString()
        {
            return Editor_AnimatorParam;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public override int GetHashCode()
        {
            return hash;
        }
        
        public override bool Equals(object obj)
        {
            HashedString tOther;
            
            if (obj is HashedString value)
            {
                tOther = value;
            }
            else
            {
                return false;
            }
            
            return tOther.hash == hash;
        }

        public bool Equals(HashedString other)
        {
            return hash == other.hash;
        }
        
        public static bool operator ==(HashedString o1, HashedString o2)
        {
            return o1.hash == o2.hash;
        }

        public static bool operator !=(HashedString o1, HashedString o2)
        {
            return !(o1 == o2);
        }

        
        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator HashedString(string s)
        {
            return new HashedString(s);
        }

        /// <summary>
        /// Lets a value be passed anywhere an int Animator parameter ID is expected, without
        /// hashing the string again.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static implicit operator int(in HashedString s)
        {
            return s.hash;
        }
        
        
    }
}
