// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask with a small fixed table of layer names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        /// <summary>
        /// Six names are set here and none is read; Unity exposes layer names through
        /// LayerMask.LayerToName and NameToLayer.
        /// </summary>
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[3] = "Player";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        [SerializeField] int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public override string ToString() { return m_Mask.ToString(); }
    }
}
