/*
 * Sets up one of two small example scenes: a tagged main camera at z -10, plus either two cubes
 * given to a Basics component or one cube given to a Sequences component through Build.Add. The
 * cube objects are returned to the caller.
 */
using UnityEngine;
using static Play.Build;

namespace Play
{
    /// <summary>
    /// The scenes of DOTween's usage examples (src/Basics.cs and src/Sequences.cs).
    /// </summary>
    internal static class DOTweenExamples
    {
        public static GameObject[] Create(string scene)
        {
            var camera = Empty("Main Camera", null, 0f, 0f, -10f);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // Any other name, null included, falls through to the single-cube Sequences layout.
            if (scene == "basics")
            {
                // The cubes are bare GameObjects at x -1 and 1. Only their transforms reach the
                // component.
                var cubeA = Empty("Cube A", null, -1f, 0f);
                var cubeB = Empty("Cube B", null, 1f, 0f);
                Add<Basics>(Empty("Basics", null), "cubeA", cubeA.transform, "cubeB", cubeB.transform);
                return new[] { cubeA, cubeB };
            }
            var cube = Empty("Cube", null);
            Add<Sequences>(Empty("Sequences", null), "target", cube.transform);
            return new[] { cube };
        }
    }
}
