/*
 * Moves this object each frame, in edit mode too, to where a KJCameraSubject projects, scaled from
 * camera units to canvas reference pixels.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class KJCameraProjector : MonoBehaviour
{
  public Vector3 offset;
  public KJCameraSubject subject;

  [SerializeField]
  private CanvasScaler canvasScaler;
  [SerializeField]
  private Camera camera;

  private float cameraRatio = 1f;

  private void Awake()
  {
    Scan();
  }

  private void Scan()
  {
    if(camera == null)
      camera = GameObject.FindObjectOfType<Camera>();
    if(canvasScaler == null)
      canvasScaler = GameObject.FindObjectOfType<CanvasScaler>();
    // Reference height divided by visible world height: 1080 over an orthographic size of 5.4
    // gives 100 pixels per unit.
    cameraRatio = canvasScaler.referenceResolution.y / (camera.orthographicSize * 2f);
  }

  private void Update()
  {
    if(this.subject == null)
      return;
    this.transform.localPosition = this.cameraRatio * subject.ProjectedVectorWithOffset(this.offset);  
  }
}
