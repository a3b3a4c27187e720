using UnityEngine;

/// <summary>
/// deletes auto-generated mesh collider of cloth (ashesail) to prevent performance issues and disables all other colliders
/// </summary>
[ExecuteInEditMode]
public class TempClothMeshColliderBugfix : MonoBehaviour
{
    /// <summary>
    /// Because of ExecuteInEditMode, this also runs in the editor. DestroyImmediate removes the
    /// extra colliders at once, so the disable pass only sees what is left.
    /// </summary>
    private void Awake()
    {
        //Delete existing other colliders
        DeleteColliders();

        //disable other colliders
        DisableColliders();
    }

    private void Update()
    { 
        //in edit mode only and not as version package - (always trigger when editing prefab)
        if (Application.isEditor && !Application.isPlaying)
        {
            // Runs on every editor update, so colliders that are added again while editing the
            // prefab are removed.
            DeleteColliders();
        }
    }

    /// <summary>
    /// Deletes all additional colliders on the cloth (besides the first one present)
    /// </summary>
    public void DeleteColliders()
    {
        var colliders = GetComponents<MeshCollider>();

        // Starts at 1, so the first MeshCollider is always kept. With zero or one collider,
        // nothing is removed.
        for (int i = 1; i < colliders.Length; i++)
        {
            if (Application.isEditor)
            {
                Debug.Log("Destroyed " + colliders[i] + " on Cloth!");
            }
            DestroyImmediate(colliders[i]); //deletes mesh collider
        }
    }

    /// <summary>
    /// Disables all other colliders except the first one on cloth
    /// </summary>
    public void DisableColliders()
    {
        var colliders = GetComponents<MeshCollider>();

        for (int i = 1; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
    }
}
