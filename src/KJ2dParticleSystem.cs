/*
 * Provides a lazily created singleton particle system with 300 particles. Each particle is a
 * pooled, inactive tk2dSprite object under one holder that lives across scene loads. Render moves
 * and scales that holder the way KJCamera projects a subject at z = 0, so particles placed in
 * world coordinates follow the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class KJ2dParticleSystem : KJParticleSystem {
    const string kGraphicDirectory = "Particles";

    private GameObject gameObject;
    private Dictionary<KJParticleGraphic.Type, string> graphicNames;

    private static KJ2dParticleSystem _Singleton;
    public static KJ2dParticleSystem Singleton {
        get {
            if (_Singleton == null) {
                _Singleton = new KJ2dParticleSystem();
                // The first access builds the system with 300 particles rather than the default of
                // 500.
                _Singleton.Initialize(300);
            }
            return _Singleton;
        }
    }

    public override void Initialize(int maxParticles = 500) {
        maxParticleCount = maxParticles;

        // Particles live in world coordinates under this holder, which the camera moves.
        gameObject = new GameObject("2D Particle System");
        // DontDestroyOnLoad keeps the holder and its particles alive across scene loads, so the
        // singleton's objects stay valid.
        UnityEngine.Object.DontDestroyOnLoad(gameObject);

        graphicNames = new Dictionary<KJParticleGraphic.Type, string>();
        graphicNames.Add(KJParticleGraphic.Type.Star, "p_Star");

        // The free list is filled up to maxParticleCount before base.Initialize runs.
        while (freeList.Count < maxParticleCount) {
            GameObject newGameObject = new GameObject("2D Particle");
            newGameObject.AddComponent<tk2dSprite>();
            newGameObject.transform.SetParent(gameObject.transform);
            newGameObject.SetActive(false);

            KJ2dParticle particle = new KJ2dParticle();
            particle.SetGameObject(newGameObject);
            freeList.Add(particle);
        }

        timeSpaceType = KJTime.TimeSpaceType.Game;
        base.Initialize(maxParticles);
    }

    public override void SetGraphic(KJParticle particle, KJParticleGraphic.Type graphicType) {
        KJ2dParticle particle2d = (KJ2dParticle)particle;
        // Only Star has a graphic name, so the dictionary lookup throws KeyNotFoundException for
        // any other type.
        particle2d.SetGraphic(graphicNames[graphicType], kGraphicDirectory);
    }

    // Projects the holder as KJCameraSubject projects a subject at z = 0.
    public override void Render() {
        KJCamera camera = KJCamera.Singleton;
        // For example, a focal length of 500 and a camera z of -500 give a factor of 500 / 1000 =
        // 0.5, which halves the holder's scale and offset.
        float tFactor = camera.FocalLength / (camera.FocalLength - camera.finalPosition.z);
        gameObject.transform.localPosition = new Vector3(-camera.finalPosition.x * tFactor, -camera.finalPosition.y * tFactor, 0);
        gameObject.transform.localScale = Vector3.one * tFactor;
    }
}
