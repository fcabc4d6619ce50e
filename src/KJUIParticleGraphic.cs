/*
 * Loads particle sprites from Resources and picks one for each graphic type.
 */
using System.Collections.Generic;
using UnityEngine;

public class KJUIParticleGraphic : KJParticleGraphic
{
    private Dictionary<KJParticleGraphic.Type, Sprite[]> dictionary;

    /// <summary>
    /// Only Round, Spark and Arrow get entries; asking GetSprite for any other type makes the
    /// dictionary indexer throw.
    /// </summary>
    public override void Initialize()
    {
        dictionary = new Dictionary<KJParticleGraphic.Type, Sprite[]>();

        var sprites = new Sprite[] { Resources.Load<Sprite>("Particles/p_Ball") };
        dictionary.Add(KJParticleGraphic.Type.Round, sprites);

        sprites = new Sprite[] { Resources.Load<Sprite>("Particles/p_Twinkle") };
        dictionary.Add(KJParticleGraphic.Type.Spark, sprites);

        sprites = new Sprite[] { Resources.Load<Sprite>("Particles/p_Arrow") };
        dictionary.Add(KJParticleGraphic.Type.Arrow, sprites);


    }

    /// <summary>
    /// Single-sprite arrays skip the random pick; otherwise Random.Range with an int upper bound
    /// picks any index.
    /// </summary>
    public Sprite GetSprite(KJParticleGraphic.Type type)
    {
        Sprite[] spriteArray = dictionary[type];
        if (spriteArray.Length == 1)
        {
            return spriteArray[0];
        }
        int randomSprite = UnityEngine.Random.Range(0, spriteArray.Length);
        return spriteArray[randomSprite];
    }
}
