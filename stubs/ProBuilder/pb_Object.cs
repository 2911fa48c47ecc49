// Stand-in for ProBuilder's pb_Object: a mesh kept as faces, and the index list built from them.
using System.Linq;
using UnityEngine;

public class pb_Object : MonoBehaviour
{
    public int[][] faces = new int[0][];
    public int[] meshIndices = new int[0];

    // Rebuilds the mesh's index list from the faces when the two differ.
    public void Verify()
    {
        int[] indices = faces.SelectMany(face => face).ToArray();
        if (!meshIndices.SequenceEqual(indices)) meshIndices = indices;
    }
}
