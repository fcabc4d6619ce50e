/*
 * Places a KJObject on screen with a simple perspective projection against KJCamera's
 * finalPosition. Offsets from the camera are scaled by focal length over depth, and so is the
 * object's scale when isSizeScaling is on. Update projects every frame while autoProject is true.
 * The SetLocalPosition and SetScale overrides do nothing, and GetScale returns the stored _Scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KJCameraSubject : KJObject
{
  public bool isFlipped;
  [SerializeField]
  private float xOffset;
  [SerializeField]
  private float yOffset;
  public bool isSizeScaling = true;

  protected bool autoProject = true;
  
  private void Start()
  {
    AutoProjection = false;
  }

  private void SetPosition(Vector2 position)
  {
    this.x = position.x;
    this.y = position.y;
  }

  public Vector2 V2Position
  {
    set
    {
      this.SetPosition(value);
    }
    get
    {
      return new Vector2(this.x, this.y);
    }
  }

  public Vector3 V3Position
  {
    set
    {
      // The Vector3 converts to a Vector2 here, so SetPosition sets x and y, and z is set on the
      // next line.
      this.SetPosition(value);
      this.z = value.z;
    }
    get
    {
      return new Vector3(this.x, this.y, this.z);
    }
  }
  
  protected override void SetLocalPosition()
  {
  }

  protected void Update()
  {
    if(autoProject)
      Project();
  }
  
  protected override void SetScale()
  {
  }

  protected override float GetScale()
  {
    return this._Scale;
  }


  public override void Project()
  {
    // Depth factor: at z 0, with a camera z of 20 and a focal length of 100, it is 100/80 = 1.25.
    // A larger z shrinks it.
    float tFactor_Local = KJCamera.Singleton.FocalLength / 
      (KJCamera.Singleton.FocalLength + (this.z - KJCamera.Singleton.finalPosition.z));

    float _x = xOffset + (x - KJCamera.Singleton.finalPosition.x) * tFactor_Local;
    float _y = yOffset + (y - KJCamera.Singleton.finalPosition.y) * tFactor_Local;

    this.transform.localPosition = new Vector3(_x, _y, this.transform.localPosition.z);
    if(isSizeScaling)
    {
      if(isFlipped)
        this.transform.localScale = new Vector2(-1f, 1f) * tFactor_Local * Scale;
      else
        this.transform.localScale = Vector2.one * tFactor_Local * Scale;
    }
  }

  public Vector3 ProjectedVectorWithOffset(Vector3 offset)
  {
    Vector3 targetPosition = new Vector3();
    targetPosition.x = offset.x + this.x;
    targetPosition.y = offset.y + this.y;
    targetPosition.z = offset.z + this.z;

    // When the combined z is exactly 0, the camera's cached tFactor is used; it matches this
    // formula as of the camera's last Run.
    float tFactor_Local = targetPosition.z == 0f ? 
      KJCamera.Singleton.tFactor : KJCamera.Singleton.FocalLength / 
      (KJCamera.Singleton.FocalLength + (targetPosition.z - KJCamera.Singleton.finalPosition.z));

    float _x = xOffset + (targetPosition.x - KJCamera.Singleton.finalPosition.x) * tFactor_Local;
    float _y = yOffset + (targetPosition.y - KJCamera.Singleton.finalPosition.y) * tFactor_Local;

    // Keeps the transform's own local z rather than the projected depth.
    return new Vector3(_x, _y, this.transform.localPosition.z);
  }

}
