/*
 * Holds a scene-wide random code. The first Code found becomes the shared instance, and on Awake
 * it appends m_CodeLength random digits to m_CodeDigits for other scripts to read.
 */
using System;
using System.Collections.Generic;
using STR;
using UnityEngine;
using Random = UnityEngine.Random;

public class Code : MonoBehaviour
{
    public int m_CodeLength;
    public List<int> m_CodeDigits = new List<int>();

    private static Code _instance;

    public static Code Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<Code>();

                if (!_instance)
                {
                    Debug.LogWarning("Code is not present on scene");
                }
            }

            return _instance;
        }
        set => _instance = value;
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;
        }

        for (int i = 0; i < m_CodeLength; i++)
        {
            // The int overload of Random.Range excludes its maximum, so each digit is 1 to 8.
            // Digits are appended, so any entries already in the serialized list stay in front.
            int digit = Random.Range(1, 9);
            m_CodeDigits.Add(digit);
        }
    }
}
