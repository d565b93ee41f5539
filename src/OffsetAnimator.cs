/*
 * Scrolls the main texture offset of shared materials, keeping one entry per block type, each with
 * a regular and an alternative material slot that move together. AddSharedMaterial registers or
 * updates the entry for a block type and zeroes the given material's offset. Update shifts each
 * entry's offset by its per-second speeds and writes it to both materials. Because the materials
 * are shared, every renderer using one scrolls in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class OffsetAnimator : MonoBehaviour
{
    Vector2 defaultOffset = new Vector2(0f, 0f);
    List<OffsetAnimatorObject> offsetAnimatorObjects = new List<OffsetAnimatorObject>();

    /// <summary>
    /// The offset is stored on the entry rather than read back from a material, so both materials
    /// of an entry always get the same value.
    /// </summary>
    private class OffsetAnimatorObject
    {
        public World.BlockType blockType;
        public Material sharedMaterial;
        public Material sharedMaterialAlternative;
        public float animationSpeedX;
        public float animationSpeedY;
        public Vector2 offset;
    }
    
    public void Start()
    {
    }

    void Update()
    {
        if (offsetAnimatorObjects.Count > 0)
        {
            for (int i = 0; i < offsetAnimatorObjects.Count; i++)
            {
                // Speeds are subtracted, so a positive speed moves the offset toward negative
                // values. The % 1 uses C#'s sign-keeping remainder, which holds each component in
                // (-1, 1); for example, -1.3 % 1 gives -0.3.
                offsetAnimatorObjects[i].offset.x -= Time.deltaTime * offsetAnimatorObjects[i].animationSpeedX;
                offsetAnimatorObjects[i].offset.x %= 1f;
                offsetAnimatorObjects[i].offset.y -= Time.deltaTime * offsetAnimatorObjects[i].animationSpeedY;
                offsetAnimatorObjects[i].offset.y %= 1f;
                // Each slot is checked separately because an entry may have only one of its two
                // materials registered.
                if (offsetAnimatorObjects[i].sharedMaterial != null)
                {
                    offsetAnimatorObjects[i].sharedMaterial.mainTextureOffset = offsetAnimatorObjects[i].offset;
                }
                if (offsetAnimatorObjects[i].sharedMaterialAlternative != null)
                {
                    offsetAnimatorObjects[i].sharedMaterialAlternative.mainTextureOffset = offsetAnimatorObjects[i].offset;
                }
            }
        }
    }

    /// <summary>
    /// Linear search comparing materials by reference. isAlternative selects which slot is
    /// searched.
    /// </summary>
    public bool IsShareMaterialInList(Material material, bool isAlternative)
    {
        if (isAlternative)
        {
            for (int i = 0; i < offsetAnimatorObjects.Count; i++)
            {
                if (offsetAnimatorObjects[i].sharedMaterialAlternative == material)
                {
                    return true;
                }
            }
        }
        else
        {
            for (int i = 0; i < offsetAnimatorObjects.Count; i++)
            {
                if (offsetAnimatorObjects[i].sharedMaterial == material)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void AddSharedMaterial(Material material, float animationSpeedX, float animationSpeedY, World.BlockType blockType, bool isAlternative)
    {
        // The incoming material is zeroed, but an existing entry keeps its running offset, which
        // Update writes over this on the next frame.
        material.mainTextureOffset = defaultOffset;
        for (int i = 0; i < offsetAnimatorObjects.Count; i++)
        {
            // Block type is the key. A repeat call replaces only the chosen slot but overwrites
            // both speeds, so the latest call's speeds drive both materials.
            if (offsetAnimatorObjects[i].blockType == blockType)
            {
                if (isAlternative)
                {
                    offsetAnimatorObjects[i].sharedMaterialAlternative = material;
                }
                else
                {
                    offsetAnimatorObjects[i].sharedMaterial = material;
                }
                offsetAnimatorObjects[i].animationSpeedX = animationSpeedX;
                offsetAnimatorObjects[i].animationSpeedY = animationSpeedY;
                return;
            }
        }
        // No entry exists for this block type, so a new one starts at offset zero with only the
        // chosen slot filled.
        OffsetAnimatorObject offsetAnimatorObject = new OffsetAnimatorObject();
        offsetAnimatorObject.blockType = blockType;
        if (isAlternative)
        {
            offsetAnimatorObject.sharedMaterialAlternative = material;
        }
        else
        {
            offsetAnimatorObject.sharedMaterial = material;
        }
        offsetAnimatorObject.animationSpeedX = animationSpeedX;
        offsetAnimatorObject.animationSpeedY = animationSpeedY;
        offsetAnimatorObject.offset = Vector2.zero;
        offsetAnimatorObjects.Add(offsetAnimatorObject);
    }
}
