/*
 * Spins this object around its z axis at speed radians per second.
 */
using UnityEngine;

public class KJAutoRotator : MonoBehaviour
{
  private float rotation;
  [SerializeField]
  private float speed = 3.5f;

  private const float Rad2Eul = -Mathf.Rad2Deg;
  private static Vector3 VectorRad2Eul = new Vector3(0f, 0f, Rad2Eul);
  
  private void Update()
  {
    this.rotation += speed * Time.deltaTime;
    // Radians become degrees and are negated; a speed of 3.5 gives about 200.5 degrees per second.
    this.transform.localEulerAngles = VectorRad2Eul * rotation;
  }
}
