/*
 * Compares the bucket distribution of UnityEngine.Random and System.Random as histograms in an
 * ImGui window. Start fills both bucket arrays and registers the draw callback. Setting test
 * reruns both fills on the next draw.
 */
using System;
using System.Linq;
using SysaNex;
using ImGuiNET;
using UnityEngine;
using Random = UnityEngine.Random;

public class UnityRandomTester : MonoBehaviour
{
    [NonSerialized] public int[] buckets;
    [NonSerialized] public int[] systemBuckets;
    /// <summary>
    /// Must be at least 1, because the drawing code calls Max and reads val[0].
    /// </summary>
    public int bucketCount;
    public int numbersToGenerate;
    public bool test;

    private void Start()
    {
        Test();
        Test2();
        UImGui.UImGui.Layout += IMGUI;
    }

    private void IMGUI()
    {
        if (test)
        {
            test = false;
            Test();
            Test2();
        }
        DIGUI.Begin("Random Test", ImGuiWindowFlags.None, 1f);
        var f = buckets.Max();
        DIGUI.Label(f.ToString());
        var val = new float[buckets.Length];
        for (int i = 0; i < buckets.Length; i++)
        {
            val[i] = buckets[i];
        }
        // The plot reads val.Length floats starting from the first element.
        ImGui.PlotHistogram("Random Values", ref val[0], val.Length);
        
        f = systemBuckets.Max();
        val = new float[systemBuckets.Length];
        for (int i = 0; i < systemBuckets.Length; i++)
        {
            val[i] = systemBuckets[i];
        }
        ImGui.PlotHistogram("System Random Values", ref val[0], val.Length);
        
        DIGUI.EndWindow();
    }

    [ContextMenu("Do the thing")]
    private void Test()
    {
        buckets = new int[bucketCount];
        for (int i = 0; i < numbersToGenerate; i++)
        {
            // Random.Range for floats can return 1, and the cap at 0.999 keeps the index below
            // bucketCount. For example, with 10 buckets, 0.999 × 10 = 9.99, which floors to 9.
            var bi = Mathf.FloorToInt(Mathf.Min(Random.Range(0f, 1f), 0.999f) * bucketCount);
            buckets[bi]++;
        }
    }
    [ContextMenu("Do the thing 2")]
    private void Test2()
    {
        var sr = new System.Random();
        systemBuckets = new int[bucketCount];
        for (int i = 0; i < numbersToGenerate; i++)
        {
            var bi = Mathf.FloorToInt(Mathf.Min((float)sr.NextDouble(), 0.999f) * bucketCount);
            systemBuckets[bi]++;
        }
    }
}
