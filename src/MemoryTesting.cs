/*
 * Holds an inspector-editable list of block types, each with a UI sprite, a sprite array and a
 * helper string; it has no behaviour of its own.
 */
using UnityEngine;

public class MemoryTesting : MonoBehaviour
{

    public SpriteWrapperArray[] spriteWrappers;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Serializable, so Unity shows and saves each entry in the inspector.
    /// </summary>
    [System.Serializable]
    public class SpriteWrapperArray
    {
        public World.BlockType blockType;
        public Sprite   uiSprite;
        public Sprite[] sprites;
        public string helper = string.Empty;
    }
}
