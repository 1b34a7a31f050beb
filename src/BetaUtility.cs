/*
 * Persistent debug overlay. Every frame it writes frame rate, memory, CPU and GPU times, machine
 * info, level and chapter, and the player's inventory and interaction state into TextMeshPro
 * labels. OnEnable starts the profiler recorders that Update reads, and OnDisable disposes them.
 * One StringBuilder is reused and cleared before each label is composed.
 */
using System;
using System.Text;
using Unity.Profiling;
using STR;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;

public class BetaUtility : MonoBehaviour
{
    /// <summary>
    /// Reused for composed labels to avoid building a new string for each one.
    /// </summary>
    StringBuilder str = new StringBuilder(1024);
    
    int frameCounter = 0;
    float timeAccumulated = 0;

    ProfilerRecorder mainThreadTimeRecorder;
    ProfilerRecorder gpuTimeRecorder;
    ProfilerRecorder cpuFrameTimeRecorder;

    public TMP_Text _userName;
    [Space] public TMP_Text _lvlInfo, _cptInfo;
    [Space] public TMP_Text _framerate, _ram, _vram;
    [Space] public TMP_Text _cpuTime, _gpuTime, _cpuTimeMin;
    [Space] public TMP_Text _inv, _inter;
    

    void Start()
    {
        // The overlay is excluded from builds and survives scene loads.
        hideFlags |= HideFlags.DontSaveInBuild;
        DontDestroyOnLoad(gameObject);
    }

    void OnEnable()
    {
        // Each recorder has capacity 1, so it keeps only the latest frame's sample.
        mainThreadTimeRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Internal, "CPU Main Thread Frame Time", 1, ProfilerRecorderOptions.Default);
        cpuFrameTimeRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Internal, "CPU Total Frame Time", 1, ProfilerRecorderOptions.Default);
        gpuTimeRecorder = ProfilerRecorder.StartNew(ProfilerCategory.Internal, "GPU Frame Time", 1, ProfilerRecorderOptions.Default);
    }

    void OnDisable()
    {
        gpuTimeRecorder.Dispose();
        cpuFrameTimeRecorder.Dispose();
        mainThreadTimeRecorder.Dispose();
    }

    /// <summary>
    /// Averages the recorder's samples, copied into a stack buffer sized to its capacity. A
    /// capacity of 0 returns 0. With the capacity of 1 used here, the result is the last sample.
    /// </summary>
    static unsafe double GetRecorderFrameAverage(ProfilerRecorder recorder)
    {
        int samplesCount = recorder.Capacity;
        if (samplesCount == 0)
            return 0;

        double r = 0;
        var samples = stackalloc ProfilerRecorderSample[samplesCount];
        recorder.CopyTo(samples, samplesCount, false);
        for (var i = 0; i < samplesCount; ++i)
            r += samples[i].Value;
        r /= samplesCount;

        return r;
    }

    void Update()
    {
        var mtLast = mainThreadTimeRecorder.LastValue;
        
        str.Clear();

        // The recorder value is in nanoseconds and 1e-9 converts it to seconds. For example,
        // 16,666,667 ns is about 0.0167 s, which shows as 60.00.
        double cpuFrameTime = GetRecorderFrameAverage(cpuFrameTimeRecorder) * (1e-9d);
        _framerate.text = $"{1 / cpuFrameTime:00.00}";
        // Allocated bytes times 1e-6 gives megabytes.
        _ram.text = $"{Profiler.GetTotalAllocatedMemoryLong() * 1e-6:0000} Mb";
        // Nanoseconds times 1e-6 gives milliseconds.
        _cpuTime.text = $"{mainThreadTimeRecorder.LastValueAsDouble * 1e-6:00.00}ms";
        _gpuTime.text = $"{gpuTimeRecorder.LastValueAsDouble * 1e-6:00.00}ms";

        str.Clear();
        str.Append(Environment.UserName)
            .Append("; ")
            .Append(SystemInfo.graphicsDeviceName)
            .Append(" ")
            .Append(SystemInfo.graphicsMemorySize)
            .Append("mb");

        _userName.SetText(str);

        str.Clear();
        _lvlInfo.text = GameState.gameplay.level.ToString();
        _cptInfo.text = GameState.gameplay.chapter.ToString();

        // Unity object truthiness, so the inventory and interaction labels are cleared when the
        // player is missing or destroyed.
        if (Player.Instance)
        {
            var inv = Player.Instance.Inventory;
            str.Clear();
            str.Append(Item.Name(inv.CurrentEquipped))
                .Append("; ")
                .Append(Item.Name(inv.TargetItem))
                .Append("; ")
                .Append(inv.state);

            _inv.SetText(str);

            var inter = Player.Instance.Interaction;
            str.Clear();
            
            // "{}" is shown when nothing is focused.
            var focus = inter.focusedInteraction ? inter.focusedInteraction.name : "{}";
            
            str.Append("f: ")
                .Append(focus)
                .Append("; l:")
                .Append(inter.LastFrameSelectionName)
                .Append("; e:")
                .Append(inter.currentEvent);
            _inter.SetText(str);
        }
        else
        {
            _inv.text = "";
            _inter.text = "";
        }
    }
}
