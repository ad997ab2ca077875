// Stand-in for the ARKit plugin's session types and plane generator: hit tests are answered against the floor plane y = 0 seen through Camera.main.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.XR.iOS
{
    /// <summary>A point on the screen in viewport coordinates (0..1).</summary>
    public struct ARPoint { public double x, y; }

    [Flags]
    public enum ARHitTestResultType
    {
        ARHitTestResultTypeFeaturePoint = 1, ARHitTestResultTypeEstimatedHorizontalPlane = 2,
        ARHitTestResultTypeExistingPlane = 8, ARHitTestResultTypeExistingPlaneUsingExtent = 16
    }

    public struct ARHitTestResult
    {
        public double distance;
        public Matrix4x4 worldTransform;
    }

    public class UnityARSessionNativeInterface
    {
        static UnityARSessionNativeInterface session;
        public static UnityARSessionNativeInterface GetARSessionNativeInterface() => session ??= new UnityARSessionNativeInterface();

        /// <summary>Casts the ray from Camera.main through the viewport point; one result where it meets the floor ahead, none otherwise.</summary>
        public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types)
        {
            var hits = new List<ARHitTestResult>();
            var cam = Camera.main;
            if (cam != null)
            {
                var ray = cam.ViewportPointToRay(new Vector3((float)point.x, (float)point.y, 0));
                if (new Plane(Vector3.up, Vector3.zero).Raycast(ray, out var d))
                    hits.Add(new ARHitTestResult { distance = d, worldTransform = Matrix4x4.TRS(ray.GetPoint(d), Quaternion.identity, Vector3.one) });
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[ar] hitTest({0:F2}, {1:F2}) -> {2}", point.x, point.y, hits.Count));
            return hits;
        }
    }

    /// <summary>The plugin's plane generator: while active it asks the session for the floor under the screen centre and keeps one
    /// plane (the prefab) on that anchor, as the plugin does for each plane the session detects.</summary>
    public class UnityARGeneratePlane : MonoBehaviour
    {
        public GameObject planePrefab;
        GameObject plane;
        Vector3 anchor;
        void Update()
        {
            if (plane == null)
            {
                var hits = UnityARSessionNativeInterface.GetARSessionNativeInterface().HitTest(new ARPoint { x = 0.5, y = 0.5 }, ARHitTestResultType.ARHitTestResultTypeEstimatedHorizontalPlane);
                if (hits.Count == 0) return;
                anchor = UnityARMatrixOps.GetPosition(hits[0].worldTransform);
                plane = Instantiate(planePrefab);
                Console.WriteLine("[ar] plane added at " + anchor);
            }
            plane.transform.position = anchor;
        }
    }

    public static class UnityARMatrixOps
    {
        public static Vector3 GetPosition(Matrix4x4 m) => m.GetColumn(3);
    }
}
