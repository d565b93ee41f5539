/*
 * Registers the parent AI under the Immortal hurt model type.
 */
using UnityEngine;


public class ImmortalHurtModel : AIHurtModel
{
    public ImmortalHurtModel(AIBase parentObject)
        : base(parentObject, AIHurtModelType.Immortal)
    {
        this.parentObject = parentObject;
    }
}
