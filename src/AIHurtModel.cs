/*
 * Abstract base for enemy hurt models: keeps the owning AIBase for subclasses and exposes only the
 * model's type.
 */
using UnityEngine;

public abstract class AIHurtModel
{
    private AIHurtModelType type;
    protected AIBase parentObject;

    public AIHurtModel(AIBase parentObject, AIHurtModelType type)
    {
        this.parentObject = parentObject;
        this.type = type;
    }

    public AIHurtModelType GetHurtModelType()
    {
        return type;
    }
}
