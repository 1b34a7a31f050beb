/*
 * Serializable holder for a list of Unity objects, starting empty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace SysaNex
{
    [Serializable]
    public class ExcelAssetUserData
    {
        public List<UnityEngine.Object> subscribers = new();
    }
}
