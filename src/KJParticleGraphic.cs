/*
 * Names the particle graphic kinds; subclasses load their assets in Initialize.
 */
using UnityEngine;

public class KJParticleGraphic
{
    public enum Type
    {
        Round,
        Spark,
        Arrow,
        Star,
        BlackSpark
    }

    public virtual void Initialize()
    {

    }
}
