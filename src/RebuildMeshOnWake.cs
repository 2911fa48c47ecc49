using UnityEngine;

/// <summary> 
/// Meshes saved in the editor may not deserialize correctly in builds (especially if you are not using GZip sterilization).
/// This script corrects mesh indices (if necessary) when loaded in to the scene.
/// </summary>
public class RebuildMeshOnWake : MonoBehaviour
{
	/// <summary>
	/// Runs in Awake so meshes are checked before any Start or first rendered frame uses them.
	/// </summary>
	void Awake()
	{
		ReconstructMeshRecursive(transform);
	}

	/// <summary>
	/// Walks this object and every descendant depth-first, calling Verify on each one that has a
	/// pb_Object.
	/// </summary>
	void ReconstructMeshRecursive(Transform t)
	{
		if ( t.GetComponent<pb_Object>() != null )
			t.GetComponent<pb_Object>().Verify();

		foreach(Transform child in t)
			ReconstructMeshRecursive(child);
	}
}
