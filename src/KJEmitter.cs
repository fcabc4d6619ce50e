/*
 * Spawns particles from a KJParticleSystem using a private copy of KJEmitterData. It supports
 * several modes: steady emission around a point, orbiting spawn slots, converging toward the
 * point, connected trails that fill the gap between frames, timed bursts that drift and shrink,
 * and one-shot explosions or lines. Calibrate turns the data into mode flags and derived factors,
 * so it runs after every SetEmitterData and Reset. Once Start hands the emitter to the system, the
 * system calls Run each tick; Run follows the linked object, emits what is due and counts down a
 * burst. Terminate returns the emitter to the system's free list for reuse.
 */
using System;
using UnityEngine;

public class KJEmitter
{
    /// <summary>
    /// Allocated once in Initialize. SetEmitterData copies values into it rather than keeping the
    /// caller's object, so Burst's rewrite of emissionsPerSecond stays local to this emitter. A
    /// reused emitter keeps its previous data until SetEmitterData runs again.
    /// </summary>
    private KJEmitterData emitterData;

    /// <summary>
    /// Handed to every particle emitted afterward; the particle adds this transform's localPosition
    /// to its own position when reporting where it is.
    /// </summary>
    private Transform particleLinkedTransform = null;
    /// <summary>
    /// The SetObjectLink overloads keep at most one of these set. Move copies the position of
    /// whichever is set, checking the GameObject first.
    /// </summary>
    public KJObject linkedKJObject;
    public GameObject linkedGameObject;
    public KJCameraSubject linkedCameraSubject;

    /// <summary>
    /// Where particles spawn. Each Run overwrites it with a linked object's position; with no link,
    /// only a burst's velocity moves it.
    /// </summary>
    public Vector2 position = new Vector2();
    public Vector2 velocity = new Vector2();
    /// <summary>
    /// Seconds left in the current burst; Run terminates the emitter once it reaches zero or below.
    /// </summary>
    private float burstTime;
    /// <summary>
    /// Fractional count of emissions owed. Run adds rate times DeltaTime, and SpawnParticles emits
    /// while it is positive, so each SpawnParticles call leaves it at zero or below.
    /// </summary>
    private float emissionsDue;

    /// <summary>
    /// Multiplies startSize and endSize of new particles. Calibrate, Burst and SpawnLine reset it
    /// to 1, and every Run during a burst multiplies it by burstScaleFactor.
    /// </summary>
    private float sizeFactor;

    /// <summary>
    /// Angle in radians of the orbit slots' base, advanced by orbitSpeed per second while orbit
    /// mode is on.
    /// </summary>
    private float currentOrbitDirection;
    /// <summary>
    /// Angle between orbit slots, 2π divided by orbitCount; for 4 orbits it is π/2.
    /// </summary>
    private float orbitFactor;

    private bool hasBeenInit = false;
    /// <summary>
    /// Tracks membership in the system's active emitter list, so Start and Terminate each move the
    /// emitter only once.
    /// </summary>
    private bool isActive = false;
    private bool isBursting = false;
    /// <summary>
    /// isConnected and isOrbit are derived in Calibrate from minimumGap and orbitCount rather than
    /// set on their own.
    /// </summary>
    private bool isConnected = false;
    private bool isOrbit = false;
    private KJParticleSystem particleSystem;

    /// <summary>
    /// Runs its body only on the first call, binding the emitter to one particle system and giving
    /// it its own data instance. GetNewEmitter calls it for newly created emitters.
    /// </summary>
    public void Initialize(KJParticleSystem particleSystem)
    {
        if (hasBeenInit)
        {
            return;
        }
        hasBeenInit = true;

        emitterData = new KJEmitterData();
        this.particleSystem = particleSystem;
    }

    /// <summary>
    /// Copies the model's values and recalibrates. It must follow Initialize because it writes into
    /// the instance created there.
    /// </summary>
    public void SetEmitterData(KJEmitterData emitterData)
    {
        this.emitterData.CopyFrom(emitterData);
        Calibrate();
    }

    /// <summary>
    /// Resets firstConnection so a connected trail does not draw a segment from wherever the
    /// emitter last stopped. It then moves the emitter into the system's active list, whose
    /// emitters the system runs every tick.
    /// </summary>
    public void Start()
    {
        if (isActive)
        {
            return;
        }
        isActive = true;
        firstConnection = true;
        particleSystem.StartEmitter(this);
    }

    /// <summary>
    /// emissionsDue accumulates fractions across frames. At 30 per second and DeltaTime 0.016, the
    /// first Run adds 0.48 and emits one particle (leaving -0.52). The next Run reaches -0.04 and
    /// emits none, and the third reaches 0.44 and emits again, which averages out to the configured
    /// rate.
    /// </summary>
    public void Run(float DeltaTime)
    {
        emissionsDue += emitterData.emissionsPerSecond * DeltaTime;

        if (isOrbit)
        {
            currentOrbitDirection += emitterData.orbitSpeed * DeltaTime;
        }

        // Moving comes before spawning so this frame's particles start at the updated position.
        Move();
        SpawnParticles();
        SpawnConnectedMode();
        // The countdown follows spawning, so the frame that ends a burst still emits.
        if (isBursting)
        {
            burstTime-= DeltaTime;
            if (burstTime <= 0)
            {
                Terminate();
            }
        }
    }

    /// <summary>
    /// Burst displacement is applied per call, not scaled by DeltaTime, then compounded by
    /// burstSpeedFactor. For example, with velocity (0,-5) and factor 0.9 the emitter moves 5, then
    /// 4.5, then 4.05 units.
    /// </summary>
    private void Move()
    {
        if (isBursting)
        {
            position += velocity;
            velocity *= emitterData.burstSpeedFactor;
            sizeFactor *= emitterData.burstScaleFactor;
        }

        // A link replaces the position outright, discarding any burst displacement above. A linked
        // GameObject's z is dropped in the conversion to Vector2.
        if (linkedGameObject != null)
        {
            position = linkedGameObject.transform.position;
        }
        else if (linkedKJObject != null)
        {
            position = linkedKJObject.Position;
        }
        else if (linkedCameraSubject != null)
        {
            position = linkedCameraSubject.V2Position;
        }
    }

    /// <summary>
    /// Emits everything in one call at the current position and does not need Start. An amount of 0
    /// means burstAmount, and a negative amount emits nothing.
    /// </summary>
    public void Explode(int amount = 0)
    {
        if (amount == 0)
        {
            amount = emitterData.burstAmount;
        }
        
        for (; amount > 0; amount-- )
        {
            EmitSingleParticle();
        }
    }

    /// <summary>
    /// Makes the emitter a moving burst. The emission rate is rewritten so burstAmount particles
    /// spread over burstTime; for example, 50 over 0.3 s gives (int)166.67 = 166 per second.
    /// </summary>
    public void Burst(Vector2 _velocity)
    {
        sizeFactor = 1f;
        isBursting = true;
        burstTime = emitterData.burstTime;
        velocity = _velocity;
        emitterData.emissionsPerSecond = (int)(emitterData.burstAmount / emitterData.burstTime);
        // If the emitter is already active, Start does nothing, but the burst state set above
        // still applies.
        Start();
    }

    /// <summary>
    /// Converts an angle in radians and a power into a velocity with y = -cos, the opposite y sign
    /// to KJParticle.SetSpeed. Direction 0 with power 5 gives (0, -5).
    /// </summary>
    public void Burst(float direction, float power)
    {
        float _x = Mathf.Sin(direction) * power;
        float _y = -Mathf.Cos(direction) * power;

        Burst(new Vector2(_x, _y));
    }

    /// <summary>
    /// Scatters particles at random points along a segment in one call; 200 units at 20 per 100
    /// gives (int)(200 * 0.01 * 20) = 40 particles.
    /// </summary>
    public void SpawnLine(Vector2 fromPosition, Vector2 toPosition, int particlesPer100px = 20, float endDecayFactor = 1f)
    {
        sizeFactor = 1f;
        float distance = Vector3.Distance(fromPosition, toPosition);
        int amount = (int)(distance * 0.01f * particlesPer100px);
        for (; amount > 0; amount--)
        {
            float value = UnityEngine.Random.value;
            Vector2 finalPosition = Vector3.Lerp(fromPosition, toPosition, value);
            // Lifetime scales with distance along the line. With endDecayFactor 0.2, a particle at
            // fromPosition keeps 20% of its decay and one halfway keeps 70%, and from 80% of the
            // way on the multiplier is clamped to 1. The default of 1 gives full decay everywhere.
            float finalDecayMultiplier = endDecayFactor + value;
            if (finalDecayMultiplier > 1)
            {
                finalDecayMultiplier = 1;
            }
            EmitSingleParticle(finalPosition, finalDecayMultiplier, 0);
        }
    }

    /// <summary>
    /// Each owed emission produces one particle, or one per orbit slot in orbit mode, so orbit mode
    /// spawns orbitCount times the configured rate.
    /// </summary>
    private void SpawnParticles()
    {
        while (emissionsDue > 0)
        {
            if (isOrbit)
            {
                // Slots run from orbitCount down to 1; slot orbitCount lands a full turn around,
                // at the angle slot 0 would have.
                for (int i = emitterData.orbitCount; i > 0; i--)
                {
                    EmitSingleParticle(position, 1f, i);
                }
            }
            else
            {
                EmitSingleParticle();
            }

            emissionsDue--;
        }
    }

    private void EmitSingleParticle()
    {
        EmitSingleParticle(position);
    }

    /// <summary>
    /// Reads each ranged property's Value once per particle, so speed and Directional rotation
    /// share the same direction. Getting a particle may recycle the oldest active one when the pool
    /// is empty.
    /// </summary>
    private void EmitSingleParticle(Vector2 emissionPosition, float decayMultiplier = 1f, int orbitSequence = 0)
    {
        KJParticle particle = particleSystem.GetNewParticle();
        var finalDecay = emitterData.decay.Value* decayMultiplier;
        var finalDirection = emitterData.direction.Value;
        var finalPower = emitterData.power.Value;
        var finalOrbitDirection = 0f;
        var finalOrbitRadius = 0f;
        var finalRadius = 0f;
        var finalRotation = 0f;

        if (emitterData.rotationType == KJEmitterData.RotationType.Directional)
        {
            finalRotation = finalDirection;
        }
        else if (emitterData.rotationType == KJEmitterData.RotationType.Random)
        {
            finalRotation = UnityEngine.Random.value * 2 * Mathf.PI;
        }

        // A converging particle starts back along its direction by the distance it covers in its
        // lifetime, spawnRadius + power*decay + accel*decay²/2, so it heads toward the emitter.
        // For example, spawnRadius 15, power 100, decay 0.5 and no acceleration put it 65 units
        // out. The default decceleration of 1 gives the particle no damping.
        if (emitterData.isConverging)
        {
            float distance = emitterData.spawnRadius + (finalPower * finalDecay) + (emitterData.convergeAcceleration * finalDecay * finalDecay / 2f);
            emissionPosition.x -= Mathf.Sin(finalDirection) * distance;
            emissionPosition.y -= Mathf.Cos(finalDirection) * distance;
        }
        else if (isOrbit)
        {
            // Slots are spaced orbitFactor apart from the rotating base angle, and orbitYRatio
            // squashes the circle; a ratio of 0.5 makes an ellipse half as tall as it is wide.
            finalOrbitDirection = currentOrbitDirection + (orbitSequence * orbitFactor);
            finalOrbitRadius = emitterData.spawnRadius;

            emissionPosition.x += Mathf.Sin(finalOrbitDirection) * finalOrbitRadius;
            emissionPosition.y += Mathf.Cos(finalOrbitDirection) * finalOrbitRadius * emitterData.orbitYRatio;

        }
        else
        {
            // Default placement: a uniform random point within spawnRadius.
            emissionPosition += UnityEngine.Random.insideUnitCircle * emitterData.spawnRadius;
        }

        // All setters run before Deploy. Deploy sets the current colour from startColor, and the
        // UI particle's Deploy renders immediately from these values.
        particleSystem.SetGraphic(particle, emitterData.graphicType);

        particle.SetDecay(finalDecay);
        particle.SetSize(sizeFactor * emitterData.startSize, sizeFactor * emitterData.endSize);
        particle.SetLinkedTransform(particleLinkedTransform);
        particle.SetDecceleration(emitterData.decceleration.Value);
        particle.SetSpeed(finalDirection, finalPower, emitterData.convergeAcceleration);
        particle.SetRotation(finalRotation);
        particle.SetColor(emitterData.startColor, emitterData.endColor);
        particle.Deploy(emissionPosition);
    }

    /// <summary>
    /// Trail state for connected mode: this Run's position and the previous one.
    /// </summary>
    Vector2 currentPoint = new Vector2();
    Vector2 oldPoint = new Vector2();
    bool firstConnection = true;
    /// <summary>
    /// Fills the path the emitter moved since the last Run. With gap 12 and minimumGap 5, amount is
    /// 2.4, and the loop emits at t = 1, 0.58 and 0.17 from currentPoint toward oldPoint, giving
    /// ceil(amount) particles. Any gap up to minimumGap still emits one particle at oldPoint. The
    /// first call after Start or Calibrate only records the point.
    /// </summary>
    private void SpawnConnectedMode()
    {
        if (isConnected)
        {
            currentPoint = position;
            float gap;
            if (!firstConnection)
            {
                gap = Vector3.Distance(currentPoint, oldPoint);

                float amount;
                if (gap > emitterData.minimumGap)
                {
                    amount = gap / emitterData.minimumGap;
                }
                else
                {
                    amount = 1;
                }
                float inverse = 1f / amount;

                for (; amount > 0; amount--)
                {
                    Vector2 emissionPosition = Vector3.Lerp(currentPoint, oldPoint, amount * inverse);
                    EmitSingleParticle(emissionPosition);
                }
            }
            else
            {
                firstConnection = false;
            }

            oldPoint = currentPoint;
        }
    }

    /// <summary>
    /// Clears links and the particle container but leaves emitterData as it was, then recalibrates
    /// from that data. GetNewEmitter calls this on every emitter it hands out.
    /// </summary>
    public void Reset()
    {
        particleLinkedTransform = null;
        linkedKJObject = null;
        linkedGameObject = null;
        linkedCameraSubject = null;
        Calibrate();
    }

    /// <summary>
    /// Derives mode flags from the data: a nonzero minimumGap enables connected trails and a
    /// nonzero orbitCount enables orbiting. It also clears bursting and returns sizeFactor to 1.
    /// </summary>
    public void Calibrate()
    {
        sizeFactor = 1f;
        orbitFactor = 2 * Mathf.PI / emitterData.orbitCount;
        isBursting = false;
        firstConnection = true;
        isConnected = emitterData.minimumGap != 0;
        isOrbit = emitterData.orbitCount != 0;
    }

    /// <summary>
    /// Each overload sets one link and clears the other two.
    /// </summary>
    public void SetObjectLink(GameObject target)
    {
        linkedGameObject = target;
        linkedKJObject = null;
        linkedCameraSubject = null;
    }

    public void SetObjectLink(KJObject target)
    {
        linkedKJObject = target;
        linkedGameObject = null;
        linkedCameraSubject = null;
    }

    public void SetObjectLink(KJCameraSubject target)
    {
        linkedCameraSubject = target;
        linkedKJObject = null;
        linkedGameObject = null;
    }

    /// <summary>
    /// Affects only particles emitted after the call.
    /// </summary>
    public void SetParticleContainer(Transform target)
    {
        particleLinkedTransform = target;
    }

    /// <summary>
    /// Does nothing if the emitter is inactive. Otherwise it moves the emitter to the system's free
    /// list, where GetNewEmitter can hand it out again after Reset.
    /// </summary>
    public void Terminate()
    {
        if (!isActive)
        {
            return;
        }
        isActive = false;
        particleSystem.StopEmitter(this);
    }
}

/// <summary>
/// Plain settings record for an emitter. The Set methods only store values, which reach an emitter
/// through KJEmitter.SetEmitterData.
/// </summary>
public class KJEmitterData
{
    public float burstScaleFactor = 1f;
    public float burstSpeedFactor = 1f;

    /// <summary>
    /// Kept in step with graphicType by its setter; for example, Type.Spark gives "Spark".
    /// </summary>
    public string graphicId = "Round";

    public KJRangedProperty decay;
    public KJRangedProperty direction;
    public KJRangedProperty power;
    public KJRangedProperty decceleration;

    public Color startColor;
    public Color endColor;

    public float startSize;
    public float endSize;

    public enum RotationType
    {
        None,
        Random,
        Directional
    }
    public RotationType rotationType;

    public float minimumGap; //Linked/Connected/Bridged

    public bool isConverging;
    public float convergeAcceleration;

    public float spawnRadius; //"Radius" Spawn in a circle radius
    public float spawnWidth; //"Spawn In Box"
    public float spawnHeight;

    public int burstAmount;
    public float burstTime;

    public int emissionsPerSecond; //Spawn Rate

    public int orbitCount; //"Amount of Orbits"
    public float orbitYRatio;
    public float orbitSpeed;

    public KJParticleGraphic.Type _graphicType;

    public KJEmitterData()
    {
        Reset();
    }

    public KJParticleGraphic.Type graphicType
    {
        get
        {
            return _graphicType;
        }
        set
        {
            _graphicType = value;
            graphicId = _graphicType.ToString();
        }
    }

    /// <summary>
    /// Copies every setting from the model. The four ranged properties keep their own instances and
    /// take the model's data through CopyDataFrom, and graphicId follows through the graphicType
    /// setter.
    /// </summary>
    public void CopyFrom(KJEmitterData model)
    {
        decay.CopyDataFrom(model.decay);
        direction.CopyDataFrom(model.direction);
        power.CopyDataFrom(model.power);
        decceleration.CopyDataFrom(model.decceleration);

        startColor = model.startColor;
        endColor = model.endColor;

        startSize = model.startSize;
        endSize = model.endSize;
        
        rotationType = model.rotationType;

        minimumGap = model.minimumGap;

        isConverging = model.isConverging;
        convergeAcceleration = model.convergeAcceleration;

        spawnRadius = model.spawnRadius;
        spawnWidth = model.spawnWidth;
        spawnHeight = model.spawnHeight;

        burstAmount = model.burstAmount;
        burstTime = model.burstTime;
        burstScaleFactor = model.burstScaleFactor;
        burstSpeedFactor = model.burstSpeedFactor;

        emissionsPerSecond = model.emissionsPerSecond;

        orbitCount = model.orbitCount;
        orbitYRatio = model.orbitYRatio;
        orbitSpeed = model.orbitSpeed;

        graphicType = model.graphicType;
    }

    /// <summary>
    /// Replaces the ranged properties with new instances and restores defaults: 30 emissions per
    /// second within a radius of 15, a decay range of 0.5 to 1.0, and no orbit, convergence or
    /// connected trail.
    /// </summary>
    public void Reset()
    {
        decay = new KJRangedProperty();
        direction = new KJRangedProperty();
        power = new KJRangedProperty();
        decceleration = new KJRangedProperty();

        decay.SetValueMinMax(0.5f, 1.0f);
        direction.SetValueMinMax(0f);
        power.SetValueMinMax(0f);
        decceleration.SetValueMinMax(1f);

        startColor = new Color(1f, 0.6f, 0f, 1f);
        endColor = new Color(1f, 0f, 0f, 1f);

        startSize = 1;
        endSize = 0;

        emissionsPerSecond = 30;

        rotationType = RotationType.None;

        minimumGap = 0;

        isConverging = false;
        convergeAcceleration = 0f;

        spawnRadius = 15;
        spawnWidth = spawnHeight = 0;

        burstAmount = 0;
        burstTime = 0;
        burstScaleFactor = 1f;
        burstSpeedFactor = 1f;

        orbitCount = 0;
        orbitYRatio = 1;
        orbitSpeed = 2f;

        graphicType = KJParticleGraphic.Type.Round;

    }

    public void SetSize(float startSize, float endSize = 0)
    {
        this.startSize = startSize;
        this.endSize = endSize;
    }

    public void SetRotation(RotationType rotationType)
    {
        this.rotationType = rotationType;
    }

    /// <summary>
    /// A max of -1 means a single value, so SetDecay(0.5) sets both min and max to 0.5; an explicit
    /// max of -1 is read the same way. The other ranged setters follow this rule.
    /// </summary>
    public void SetDecay(float min, float max = -1)
    {
        if(max == -1)
        {
            max = min;
        }
        decay.SetValueMinMax(min, max);
    }

    public void SetPower(float min, float max = -1)
    {
        if (max == -1)
        {
            max = min;
        }
        power.SetValueMinMax(min, max);
    }

    public void SetDecceleration(float min, float max = -1)
    {
        if (max == -1)
        {
            max = min;
        }
        decceleration.SetValueMinMax(min, max);
    }

    public void SetDirection(float min, float max = -1)
    {
        if (max == -1)
        {
            max = min;
        }
        direction.SetValueMinMax(min, max);
    }

    /// <summary>
    /// Any nonzero gap turns on connected trails at the next Calibrate; 0 turns them off.
    /// </summary>
    public void SetConnectedGap(float gap = 5)
    {
        minimumGap = gap;
    }

    /// <summary>
    /// Turns convergence on; only Reset or CopyFrom can turn it off.
    /// </summary>
    public void SetConverge(float acceleration = 0)
    {
        isConverging = true;
        convergeAcceleration = acceleration;
    }

    public void SetRadius(float radius = 0)
    {
        spawnRadius = radius;
    }

    public void SetSpawnBox(float width = 0, float height = 0)
    {
        spawnWidth = width;
        spawnHeight = height;
    }

    public void SetExplodeAmount(int amount = 50)
    {
        burstAmount = amount;
    }

    public void SetBurstData(int amount = 50, float time = 0.3f, float speedFactor = 1, float scaleFactor = 1)
    {
        burstAmount = amount;
        burstTime = time;
        burstSpeedFactor = speedFactor;
        burstScaleFactor = scaleFactor;
    }

    public void SetEmissionRate(int emissionRate = 30)
    {
        emissionsPerSecond = emissionRate;
    }

    /// <summary>
    /// An orbitCount of 0 leaves orbit mode off.
    /// </summary>
    public void SetOrbit(int orbitCount = 3, float orbitSpeed = 2f, float orbitYRatio = 1)
    {
        this.orbitCount = orbitCount;
        this.orbitSpeed = orbitSpeed;
        this.orbitYRatio = orbitYRatio;
    }

    public void SetGraphic(KJParticleGraphic.Type graphicType)
    {
        this.graphicType = graphicType;
    }

    public void SetColor(Color startColor, Color endColor)
    {
        this.startColor = startColor;
        this.endColor = endColor;
    }

}
