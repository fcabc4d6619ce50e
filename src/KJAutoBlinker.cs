 
/*
 * Pulses a UI Graphic's alpha between 0 and 1 with a sine wave, keeping the RGB captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class KJAutoBlinker : MonoBehaviour
{
  [SerializeField]
  private Graphic graphic;
  [SerializeField]
  private float speed = 1.5f;
  
  private float sinAdder;
  private Color originalColor;
  private float alpha;

  private void Awake()
  {
    originalColor = this.graphic.color;
  }

  private void Update()
  {
    this.sinAdder += Time.deltaTime * speed;
    // At speed 1.5, one full pulse takes about 4.2 seconds.
    this.alpha = (0.5f + 0.5f * Mathf.Sin(sinAdder));
    this.originalColor.a = alpha;
    this.graphic.color = this.originalColor;
  }

}
