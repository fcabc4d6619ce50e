/*
 * Runs a fixed-size pool of particles and a pool of emitters on a KJTime time space. Initialize
 * fills the free list and registers Run with KJTime. Each Run advances every active particle,
 * returning expired ones to the free list, then runs each active emitter and calls Render. When
 * the free list is empty, new particles are taken from the oldest active ones, so the active count
 * never exceeds the pool size. Subclasses supply the particle type, graphics and rendering.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class KJParticleSystem
{
    protected KJTime.TimeSpace timeSpace;
    protected KJTime.TimeSpaceType timeSpaceType;

    //List of particles and emitters
    protected List<KJParticle> activeList = new List<KJParticle>();
    protected List<KJParticle> freeList = new List<KJParticle>();
    protected List<KJParticle> removeList = new List<KJParticle>();

    protected List<KJEmitter> activeEmitters = new List<KJEmitter>();
    protected List<KJEmitter> freeEmitters = new List<KJEmitter>();

    //particle capping management
    protected int maxParticleCount;

    private bool isActive = false;

    public virtual void Initialize(int maxParticles = 500)
    {
        
        //initialize lists
        maxParticleCount = maxParticles;

        // Only tops up to the cap, so a subclass that has already filled freeList gets no plain
        // KJParticle added here.
        while (freeList.Count < maxParticleCount)
        {
            freeList.Add(new KJParticle());
        }

        timeSpace = KJTime.GetTimeSpaceOf(timeSpaceType);

        Start();
    }

    public virtual void Start()
    {
        KJTime.Add(timeSpaceType, Run);
        isActive = true;
    }

    public virtual void Run()
    {
        //affect particles
        for (int i = activeList.Count-1; i > -1; i--)
        {
            // Iterating backward lets RemoveAt drop the current entry without skipping the next
            // one.
            if (activeList[i].Run(timeSpace.DeltaTime))
            {
                activeList[i].Terminate();
                freeList.Add(activeList[i]);
                activeList.RemoveAt(i);
            }
        }

        // Also backward, because an emitter whose burst ends calls Terminate and leaves
        // activeEmitters during its own Run.
        for (int i = activeEmitters.Count-1; i > -1; i--)
        {
            activeEmitters[i].Run(timeSpace.DeltaTime);
        }

        //affect graphics
        Render();
    }

    public virtual void Render()
    {
        
    }

    public virtual KJParticle GetNewParticle()
    {
        KJParticle newParticle;
        if (freeList.Count > 0)
        {
            newParticle = freeList[0];
            freeList.RemoveAt(0);
        }
        else
        {
            newParticle = RecycleParticle();
        }

        activeList.Add(newParticle);
        return newParticle;
    }

    /// <summary>
    /// Takes activeList[0], the particle handed out longest ago among those still active;
    /// GetNewParticle re-appends it, so it restarts as the newest.
    /// </summary>
    public virtual KJParticle RecycleParticle()
    {
        KJParticle recycledParticle = activeList[0];
        activeList.RemoveAt(0);
        return recycledParticle;
    }

    /// <summary>
    /// Reset clears links but keeps a reused emitter's previous data.
    /// </summary>
    public virtual KJEmitter GetNewEmitter()
    {
        KJEmitter newEmitter;
        if (freeEmitters.Count > 0)
        {
            newEmitter = freeEmitters[0];
            freeEmitters.RemoveAt(0);
        }
        else
        {
            newEmitter = new KJEmitter();
            newEmitter.Initialize(this);
        }

        newEmitter.Reset();
        return newEmitter;
    }

    public virtual void StartEmitter(KJEmitter emitter)
    {
        freeEmitters.Remove(emitter);
        activeEmitters.Add(emitter);
    }

    public virtual void StopEmitter(KJEmitter emitter)
    {
        activeEmitters.Remove(emitter);
        freeEmitters.Add(emitter);
    }

    public virtual void SetGraphic(KJParticle particle, KJParticleGraphic.Type graphicType)
    {
        
    }

    /// <summary>
    /// Frees every active particle and stops every emitter, which moves each emitter to
    /// freeEmitters. It then unregisters Run and renders once so the cleared state shows.
    /// </summary>
    public virtual void Terminate()
    {
        if (!isActive)
        {
            return;
        }

        for (int i = activeList.Count-1; i > -1; i--)
        {
            activeList[i].Terminate();
            
            freeList.Add(activeList[i]);
            activeList.RemoveAt(i);
        }

        for (int i = activeEmitters.Count - 1; i > -1; i--)
        {
            activeEmitters[i].Terminate();
        }

        isActive = false;

        KJTime.Remove(Run);
        Render();
    }
}
