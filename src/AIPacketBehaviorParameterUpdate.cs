using UnityEngine;

/// <summary>
/// Packet to update an ai's behavior parameters
/// </summary>
public class AIPacketBehaviorParameterUpdate : AIPacketBase
{
    protected float[] parameters;

    public AIPacketBehaviorParameterUpdate(int id, float[] newParams) : base(AICommand.UpdateBehaviorParameters, id)
    {
        parameters = newParams;
    }

    /// <summary>
    /// Gets the parameters of the new behavior
    /// </summary>
    public float[] GetParameters()
    {
        return parameters;
    }

    protected sealed override void IntoByteArrayCustom(int firstIndex, ref byte[] baseArray)
    {
        byte paramsLength = (byte)(parameters == null ? 0 : parameters.Length);
        baseArray[firstIndex++] = paramsLength;
        for (int i = 0; i < paramsLength; i++)
        {
            AIPacketCreator.InsertToByteArray(parameters[i], ref firstIndex, ref baseArray);
        }
    }

    protected sealed override int GetCustomByteArrayLength()
    {
        //paramsLength length 1
        //each param length 4
        //total (1 + 4 * paramsLength)

        int paramsLength = (parameters == null ? 0 : parameters.Length);

        return 1 + 4 * paramsLength;
    }
}
