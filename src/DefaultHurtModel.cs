/*
 * Registers the parent AI under the Default hurt model type.
 */
using UnityEngine;

public class DefaultHurtModel : AIHurtModel
{
    public DefaultHurtModel(AIBase parentObject)
        : base(parentObject, AIHurtModelType.Default)
    {
        this.parentObject = parentObject;
    }
}
