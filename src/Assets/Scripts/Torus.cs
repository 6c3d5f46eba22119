/*
 * Builds a torus mesh at Start and assigns it to the MeshFilter. There are numSegments rings
 * around a main circle of radius segmentRadius, each with numTubes vertices on a circle of radius
 * tubeRadius. Vertices and triangles are filled in the same loop, and modulo wraparound closes
 * both circles without duplicating seam vertices.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Torus : MonoBehaviour
{
    public float segmentRadius = 1.0f;
    public float tubeRadius = 0.1f;
    public int numSegments = 32;
    public int numTubes = 12;

    void Start()
    {
        // One vertex per segment-and-tube pair, with two triangles (six indices) per vertex: 32 ×
        // 12 gives 384 vertices and 2304 indices.
        var cylinderVertexCount = numSegments * numTubes;
        var cylinderTriangleVertexCount = cylinderVertexCount * 2 * 3;

        var mesh = new Mesh();
        var vertices = new Vector3[cylinderVertexCount];
        var triangles = new int[cylinderTriangleVertexCount];
        var segmentStepper = 2.0f * Mathf.PI / numSegments;
        var tubeStepper = 2.0f * Mathf.PI / numTubes;

        float z, x, y;

        for (var seg = 0; seg < numSegments; ++seg)
        {
            // The last segment and tube connect back to index 0, closing the surface.
            var nextSeg = (seg + 1) % numSegments;
            var currSegCount = seg * numTubes;
            var nextSegCount = nextSeg * numTubes;

            for (var tube = 0; tube < numTubes; ++tube)
            {
                var nextTube = (tube + 1) % numTubes;
                var currIdx = currSegCount + tube;
                var currRightIdx = currSegCount + nextTube;
                var nextRightIdx = nextSegCount + nextTube;
                var nextLeftIdx = nextSegCount + tube;

                // The main circle lies in the xz plane; the tube circle offsets each point along
                // that radial direction and along y.
                x = (segmentRadius + tubeRadius * Mathf.Cos(tube * tubeStepper)) * Mathf.Cos(seg * segmentStepper);
                z = (segmentRadius + tubeRadius * Mathf.Cos(tube * tubeStepper)) * Mathf.Sin(seg * segmentStepper);
                y = tubeRadius * Mathf.Sin(tube * tubeStepper);
                vertices[currIdx] = new Vector3(x, y, z);

                // Each vertex starts a quad spanning the next tube vertex and the same pair on the
                // next segment, split into two triangles.
                triangles[currIdx * 6 + 0] = currIdx;
                triangles[currIdx * 6 + 1] = currRightIdx;
                triangles[currIdx * 6 + 2] = nextRightIdx;
                triangles[currIdx * 6 + 3] = nextRightIdx;
                triangles[currIdx * 6 + 4] = nextLeftIdx;
                triangles[currIdx * 6 + 5] = currIdx;
            }
        }

        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        // Normals are derived from the shared vertices after positions and triangles are set, so
        // shading is smooth across the surface.
        mesh.RecalculateNormals();
        mesh.Optimize();

        GetComponent<MeshFilter>().mesh = mesh;
    }
}
