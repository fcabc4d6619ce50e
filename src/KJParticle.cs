/*
 * Holds one pooled particle's motion, lifetime, colour and size, and advances them in Run. The
 * particle system calls Run each tick, and it reports true once the lifetime has run out. The
 * emitter configures the particle through the setters before Deploy, and subclasses add visuals by
 * overriding Deploy, Run and Terminate.
 */
using UnityEngine;

public class KJParticle
{
    /// <summary>
    /// In radians; the UI particle converts it to degrees.
    /// </summary>
    protected float rotation;

    private float timeCurrent, timeMax, timeInverse;
    private float progress, progressInverse;
    private float decceleration, inverseDecceleration;

    private float startSize, endSize, sizeFactor;

    protected Color currentColor, startColor, endColor;

    protected Vector3 position = new Vector3();
    protected Vector3 speed = new Vector3();
    protected Vector3 acceleration = new Vector3();
    public float scale;

    private Transform linkedTransform;

    public KJParticle()
    {

    }

    public virtual void Deploy(Vector3 position)
    {
        this.position = position;
        currentColor = startColor;
    }

    public virtual void SetColor(Color startColor, Color endColor)
    {
        this.startColor = startColor;
        this.endColor = endColor;
    }

    public virtual void SetSpeed(float direction, float power, float _acceleration = 0)
    {
        speed.x = Mathf.Sin(direction) * power;
        speed.y = Mathf.Cos(direction) * power;
        acceleration.x = Mathf.Sin(direction) * _acceleration;
        acceleration.y = Mathf.Cos(direction) * _acceleration;
    }

    /// <summary>
    /// Converts a per-frame retention factor at 60 fps into a rate. Decceleration 0.95 gives 3, so
    /// Run scales speed by 1 - 3 * (1/60) = 0.95 per 60 fps frame; a value of 1 means no slowing.
    /// </summary>
    public virtual void SetDecceleration(float decceleration)
    {
        this.decceleration = decceleration;
        this.inverseDecceleration = (1f - decceleration) * 60f;
    }

    public void SetLinkedTransform(Transform linkedTransform)
    {
        this.linkedTransform = linkedTransform;
    }

    /// <summary>
    /// Restarts the countdown, so a reused particle begins its life afresh.
    /// </summary>
    public void SetDecay(float time)
    {
        timeCurrent = timeMax = time;
        timeInverse = 1 / timeMax;
        progressInverse = 1;
        progress = 0;
    }

    public void SetSize(float startSize, float endSize = 0)
    {
        this.startSize = startSize;
        this.endSize = endSize;
        sizeFactor = endSize - startSize;
        scale = startSize;
    }

    /// <summary>
    /// Progress runs from 0 at deploy to 1 at expiry and drives linear colour and size changes.
    /// Position moves with the speed from before this tick's acceleration and damping.
    /// </summary>
    public virtual bool Run(float DeltaTime)
    {
        timeCurrent -= DeltaTime;
        if (timeCurrent < 0)
        {
            timeCurrent = 0;
        }
        progressInverse = timeCurrent * timeInverse;
        progress = 1 - progressInverse;

        position += speed * DeltaTime;
        speed += acceleration * DeltaTime;
        speed *= (1f - inverseDecceleration * DeltaTime);

        currentColor = Color.Lerp(startColor, endColor, progress);
        

        scale = startSize + (sizeFactor * progress);

        
        return (timeCurrent == 0);
    }

    /// <summary>
    /// Adds the linked transform's local position, not its world position.
    /// </summary>
    public Vector3 CalibratedPosition
    {
        get
        {
            if (linkedTransform != null)
            {
                return  linkedTransform.localPosition + position;
            }
            return position;
        }
    }


    public Color color
    {
        get
        {
            return currentColor;
        }
    }

    public virtual void SetRotation(float direction)
    {
        this.rotation = direction;
    }

    public virtual void Terminate()
    {

    }

}
