// The debug tools: the UImGui object (F12) that draws the dev console window, and the DEBUG_PANEL prefab that
// SingletonInit instantiates in BETA builds (BetaUtility's overlay, BetaStupidTester, the random and navigation testers).
using SysaNex;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Run
{
    public static partial class Scenes
    {
        static partial void RegisterTools()
        {
            AddScene("InitialSetup", BuildImGui);
            AddPrefab("DEBUG_PANEL", BuildDebugPanel);
        }

        static void BuildImGui()
        {
            var go = Obj("UImGui", null, typeof(UImGui.UImGui));
            go.GetComponent<UImGui.UImGui>().enabled = false;
            Object.DontDestroyOnLoad(go);
        }

        static GameObject BuildDebugPanel()
        {
            var go = UI("DEBUG_PANEL", null, typeof(Canvas));
            go.GetComponent<Canvas>().sortingOrder = 900;
            var beta = go.AddComponent<BetaUtility>();
            beta._userName = Text(go.transform, "UserName", "");
            beta._lvlInfo = Text(go.transform, "Level", "");
            beta._cptInfo = Text(go.transform, "Chapter", "");
            beta._framerate = Text(go.transform, "Framerate", "");
            beta._ram = Text(go.transform, "Ram", "");
            beta._cpuTime = Text(go.transform, "CpuTime", "");
            beta._gpuTime = Text(go.transform, "GpuTime", "");
            beta._inv = Text(go.transform, "Inventory", "");
            beta._inter = Text(go.transform, "Interaction", "");

            var tester = UI("BetaStupidTester", go.transform, typeof(Image));
            var label = Text(tester.transform, "Label", "BETA {0}: right-click for the menu");
            tester.AddComponent<BetaStupidTester>()._txt = label;

            var random = Obj("UnityRandomTester", go.transform).AddComponent<UnityRandomTester>();
            random.bucketCount = 10;
            random.numbersToGenerate = 10000;
            Obj("NavMeshMappingTest", go.transform, typeof(NavMeshMappingTest)).GetComponent<NavMeshMappingTest>().extents = new Vector3(2f, 4f, 2f);
            Obj("TestNavigationServer", go.transform, typeof(TestNavigationServer));
            return go;
        }
    }
}
