/*
 * Extends the shared bubble with a map point, a stored world position and an optional message
 * label. Positions are turned into local UI positions through FloatingUIElementUtility.
 */
using System;
using TMPro;
using UnityEngine;

public class WorldButtonBubble : SimpleBubble
{
    #region MEMBERS 

    /// <summary>
    /// Null until SetMapPoint is called; until then GetMapPoint returns zero.
    /// </summary>
    private BasicTypes.Vector2i? mapPoint;

    private Vector2 buttonWorldPosition;

    private TextMeshProUGUI buttonMessage;

    #endregion

    public WorldButtonBubble(
        RectTransform parent, 
        float animationSpeed = 0.25f, 
        Vector3? customScale = null,

        TextMeshProUGUI messageHolder = null) : base(parent, animationSpeed, customScale)
    {
        this.buttonMessage = messageHolder;
        this.mapPoint = null;
    }

    #region GETTERS AND SETTERS

    public GameObject GetBaseObject()
    {
        return this.bubbleBase.gameObject;
    }

    public void UpdateWorldPosition()
    {
        // Inactive bubbles are skipped, so their position stays old until they are active and
        // updated again.
        if (this.bubbleBase.gameObject.activeSelf)
        {
            this.bubbleBase.gameObject.transform.localPosition = FloatingUIElementUtility.GetFloatingUILocalPos(this.buttonWorldPosition);
        }    
    }

    public void SetMessage(string message = "", bool active = true)
    {
        // An empty message forces the label off; the label's parent is hidden, and the text is
        // still assigned.
        if (message.Equals(string.Empty) || !active)
        {
            active = false;
        }

        this.buttonMessage.transform.parent.gameObject.SetActive(active);
        this.buttonMessage.text = message;
    }

    public BasicTypes.Vector2i GetMapPoint()
    {
        return this.mapPoint ?? BasicTypes.Vector2i.GetZero();
    }

    public void SetMapPoint(BasicTypes.Vector2i mapPoint)
    {
        this.mapPoint = mapPoint;
    }

    public void SetWorldPosition(Vector3 position)
    {
        this.buttonWorldPosition = position;
        // Unlike UpdateWorldPosition, this also places the bubble when it is inactive.
        this.bubbleBase.gameObject.transform.localPosition = FloatingUIElementUtility.GetFloatingUILocalPos(this.buttonWorldPosition);
    }

    #endregion
}
