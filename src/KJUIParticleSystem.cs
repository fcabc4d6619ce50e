/*
 * Particle system that draws with UI Image objects under a persistent root object, created lazily
 * as a singleton with 100 particles. Its Initialize builds the root, loads sprites and fills the
 * pool with KJUIParticle instances before the base setup runs. SetGraphic gives each new particle
 * the sprite for its type, and the canvas property and SetParent attach the root to a UI
 * hierarchy.
 */
using System;
using UnityEngine;

public class KJUIParticleSystem : KJParticleSystem
{
    private GameObject gameObject;
    private GameObject drawStage;
    private Canvas _canvas;
    private KJUIParticleGraphic uiGraphic;

    private static KJUIParticleSystem _Singleton;
    public static KJUIParticleSystem Singleton
    {
        get
        {
            if (_Singleton == null)
            {
                _Singleton = new KJUIParticleSystem();
                _Singleton.Initialize(100);
            }
            return _Singleton;
        }
    }

    public KJUIParticleSystem()
    {
        
    }

    /// <summary>
    /// Hides rather than overrides the base method, so it runs when called through a
    /// KJUIParticleSystem reference, as Singleton does. The free list is already full before
    /// base.Initialize, which therefore adds no plain particles.
    /// </summary>
    public new virtual void Initialize(int maxParticles = 500)
    {
        
        //initialize lists
        maxParticleCount = maxParticles;

        gameObject = new GameObject();
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        gameObject.name = "UI Particle System";

        //load graphic
        uiGraphic = new KJUIParticleGraphic();
        uiGraphic.Initialize();

        while (freeList.Count < maxParticleCount)
        {
            GameObject newGameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UIParticlePrefab"));
            KJUIParticle uiParticle = new KJUIParticle();
            uiParticle.SetGameObject(newGameObject);
            newGameObject.transform.SetParent(gameObject.transform);
            newGameObject.SetActive(false);
            freeList.Add(uiParticle);
        }

        // Set before base.Initialize, which reads it to look up the time space and register Run.
        timeSpaceType = KJTime.TimeSpaceType.UI;
        base.Initialize(maxParticles);
    }

    public override void SetGraphic(KJParticle particle, KJParticleGraphic.Type graphicType)
    {
        // The cast holds because every pooled particle is created in Initialize as a KJUIParticle.
        KJUIParticle uiParticle = (KJUIParticle)particle;
        uiParticle.SetGraphic(uiGraphic.GetSprite(graphicType));
    }

    public Canvas canvas
    {
        set
        {
            _canvas = value;
            gameObject.transform.parent = _canvas.transform;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
            // The last sibling draws above the canvas's other children.
            gameObject.transform.SetAsLastSibling();
        }
        get
        {
            return _canvas;
        }
    }

    public void SetParent(Transform newTransform)
    {
        gameObject.transform.parent = newTransform;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.SetAsLastSibling();
    }
}
