/*
 * Renders a storage from a fixed offset with a dedicated camera and writes the frame as a PNG
 * under the persistent data path. CallTakeShot places and enables the camera and sets a flag after
 * the frame ends. The render pipeline's end-of-camera callback then reads the texture once, saves
 * it and disables the camera again.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering;

public class StorageSnapShotManager : MonoBehaviour
{
    public static StorageSnapShotManager Instance;

    [SerializeField] private Camera snapshotCam;

    [SerializeField] private int resWidth = 512;
    [SerializeField] private int resHeight = 512;

    [SerializeField] private float snapshotDistance = 6f;
    [SerializeField] private float snapshotCamHeight = 1f;
    [SerializeField] private float snapshotLookatHeight = 1f;

    private int storageId;

    private bool takeSnapshot;

    private void Awake() {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);

        // An assigned texture's size overrides the configured one, so the read region always
        // matches the target.
        if (snapshotCam.targetTexture == null) {
            snapshotCam.targetTexture = new RenderTexture(resWidth, resHeight, 24);
        }
        else {
            resWidth = snapshotCam.targetTexture.width;
            resHeight = snapshotCam.targetTexture.height;
        }

        snapshotCam.gameObject.SetActive(false);
    }

    private void OnEnable() {
        RenderPipelineManager.endCameraRendering += RenderPipelineManager_endCameraRendering;
    }

    private void OnDisable() {
        RenderPipelineManager.endCameraRendering -= RenderPipelineManager_endCameraRendering;
    }

    private void RenderPipelineManager_endCameraRendering(ScriptableRenderContext context, Camera camera) {
        if (!takeSnapshot)
            return;

        // Other cameras are ignored, and clearing the flag first makes one request yield one file.
        if (camera.transform != snapshotCam.transform)
            return;

        takeSnapshot = false;

        Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.ARGB32, false);

        // The camera's texture is the active render target for the read; the previous one is
        // restored after.
        RenderTexture previousTarget = RenderTexture.active;
        RenderTexture.active = snapshotCam.targetTexture;
        Rect regionToReadFrom = new Rect(0, 0, resWidth, resHeight);
        screenShot.ReadPixels(regionToReadFrom, 0, 0);
        screenShot.Apply();
        RenderTexture.active = previousTarget;

        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);

        Directory.CreateDirectory(Path.GetDirectoryName(SnapshotName()));
        File.WriteAllBytes(SnapshotName(), bytes);
        snapshotCam.gameObject.SetActive(false);

    }

    public void CallTakeShot(int id, Transform storageTransform) {
        snapshotCam.gameObject.SetActive(true);

        storageId = id;

        // The camera's height is measured from world zero, not from the storage. A storage at
        // (2,3,0) facing +z with default settings puts the camera at (2,1,6), looking at (2,1,0).
        snapshotCam.transform.position = storageTransform.position +
            (storageTransform.forward * snapshotDistance) - Vector3.up * storageTransform.position.y + (Vector3.up * snapshotCamHeight);
        snapshotCam.transform.LookAt(storageTransform.position - Vector3.up * storageTransform.position.y + (Vector3.up * snapshotLookatHeight));

        StartCoroutine(CallTake());
    }

    private IEnumerator CallTake() {
        // The flag is set only after this frame, so the capture comes from a later render with the
        // camera already moved.
        yield return new WaitForEndOfFrame();

        takeSnapshot = true;
    }

    /// <summary>
    /// With id 4 the file is storage4_snap.png, so a newer shot of the same storage overwrites the
    /// older one.
    /// </summary>
    private string SnapshotName() {
        return string.Format("{0}/{1}/Snapshots/storage{2}_snap.png",
                              Application.persistentDataPath, Path.DirectorySeparatorChar, storageId);
    }
}
