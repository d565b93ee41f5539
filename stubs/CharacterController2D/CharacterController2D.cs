// Stand-in for Prime31 CharacterController2D: move() casts rays from the edges of the object's BoxCollider2D through Physics2D and stops at the colliders it meets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class CharacterController2D : MonoBehaviour
    {
        public class CharacterCollisionState2D
        {
            public bool right, left, above, below;
            public bool becameGroundedThisFrame, wasGroundedLastFrame;

            public bool hasCollision() => below || right || left || above;

            public void reset()
            {
                right = left = above = below = false;
                becameGroundedThisFrame = false;
            }
        }

        public event Action<RaycastHit2D> onControllerCollidedEvent;
        public event Action<Collider2D> onTriggerEnterEvent;
        public event Action<Collider2D> onTriggerExitEvent;

        // Rays start this far inside the collider.
        public float skinWidth = 0.02f;
        // Layers that block movement.
        public LayerMask platformMask = 0;
        // Layers of the colliders that only stop a fall, never a move up or sideways.
        public LayerMask oneWayPlatformMask = 0;
        // Layers whose triggers raise the trigger events.
        public LayerMask triggerMask = 0;
        public int totalHorizontalRays = 8;
        public int totalVerticalRays = 4;

        [HideInInspector]
        public Vector3 velocity;
        public CharacterCollisionState2D collisionState = new CharacterCollisionState2D();
        public BoxCollider2D boxCollider;

        private readonly List<RaycastHit2D> _raycastHitsThisFrame = new List<RaycastHit2D>(2);
        private Vector2 _bottomLeft, _topLeft, _bottomRight;
        private float _horizontalDistanceBetweenRays, _verticalDistanceBetweenRays;

        public bool isGrounded => collisionState.below;
        public bool isRighted => collisionState.right;
        public bool isLefted => collisionState.left;
        public bool isHeaded => collisionState.above;

        void Awake()
        {
            boxCollider = GetComponent<BoxCollider2D>();
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (((1 << col.gameObject.layer) & triggerMask) != 0)
                onTriggerEnterEvent?.Invoke(col);
        }

        void OnTriggerExit2D(Collider2D col)
        {
            if (((1 << col.gameObject.layer) & triggerMask) != 0)
                onTriggerExitEvent?.Invoke(col);
        }

        // Moves by deltaMovement as far as the colliders allow; velocity becomes the movement made per second.
        public void move(Vector3 deltaMovement)
        {
            collisionState.wasGroundedLastFrame = collisionState.below;
            collisionState.reset();
            _raycastHitsThisFrame.Clear();

            primeRaycastOrigins();

            if (deltaMovement.x != 0f)
                moveHorizontally(ref deltaMovement);
            if (deltaMovement.y != 0f)
                moveVertically(ref deltaMovement);

            transform.position += deltaMovement;

            if (Time.deltaTime > 0f)
                velocity = deltaMovement / Time.deltaTime;

            if (!collisionState.wasGroundedLastFrame && collisionState.below)
                collisionState.becameGroundedThisFrame = true;

            if (onControllerCollidedEvent != null)
                foreach (RaycastHit2D hit in _raycastHitsThisFrame)
                    onControllerCollidedEvent(hit);
        }

        private void primeRaycastOrigins()
        {
            Bounds bounds = boxCollider.bounds;
            Vector2 min = new Vector2(bounds.min.x + skinWidth, bounds.min.y + skinWidth);
            Vector2 max = new Vector2(bounds.max.x - skinWidth, bounds.max.y - skinWidth);
            _topLeft = new Vector2(min.x, max.y);
            _bottomRight = new Vector2(max.x, min.y);
            _bottomLeft = min;
            _horizontalDistanceBetweenRays = (max.x - min.x) / (totalVerticalRays - 1);
            _verticalDistanceBetweenRays = (max.y - min.y) / (totalHorizontalRays - 1);
        }

        private void moveHorizontally(ref Vector3 deltaMovement)
        {
            bool goingRight = deltaMovement.x > 0f;
            float rayDistance = Mathf.Abs(deltaMovement.x) + skinWidth;
            Vector2 rayDirection = goingRight ? Vector2.right : Vector2.left;
            Vector2 initialRayOrigin = goingRight ? _bottomRight : _bottomLeft;
            int mask = platformMask & ~oneWayPlatformMask;

            for (int i = 0; i < totalHorizontalRays; i++)
            {
                Vector2 ray = new Vector2(initialRayOrigin.x, initialRayOrigin.y + i * _verticalDistanceBetweenRays);
                RaycastHit2D hit = Physics2D.Raycast(ray, rayDirection, rayDistance, mask);
                if (!hit)
                    continue;

                deltaMovement.x = hit.point.x - ray.x;
                rayDistance = Mathf.Abs(deltaMovement.x);
                if (goingRight)
                {
                    deltaMovement.x -= skinWidth;
                    collisionState.right = true;
                }
                else
                {
                    deltaMovement.x += skinWidth;
                    collisionState.left = true;
                }
                _raycastHitsThisFrame.Add(hit);

                if (rayDistance < skinWidth + 0.001f)
                    break;
            }
        }

        private void moveVertically(ref Vector3 deltaMovement)
        {
            bool goingUp = deltaMovement.y > 0f;
            float rayDistance = Mathf.Abs(deltaMovement.y) + skinWidth;
            Vector2 rayDirection = goingUp ? Vector2.up : Vector2.down;
            Vector2 initialRayOrigin = goingUp ? _topLeft : _bottomLeft;
            initialRayOrigin.x += deltaMovement.x;
            int mask = goingUp ? platformMask & ~oneWayPlatformMask : (int)platformMask;

            for (int i = 0; i < totalVerticalRays; i++)
            {
                Vector2 ray = new Vector2(initialRayOrigin.x + i * _horizontalDistanceBetweenRays, initialRayOrigin.y);
                RaycastHit2D hit = Physics2D.Raycast(ray, rayDirection, rayDistance, mask);
                if (!hit)
                    continue;

                deltaMovement.y = hit.point.y - ray.y;
                rayDistance = Mathf.Abs(deltaMovement.y);
                if (goingUp)
                {
                    deltaMovement.y -= skinWidth;
                    collisionState.above = true;
                }
                else
                {
                    deltaMovement.y += skinWidth;
                    collisionState.below = true;
                }
                _raycastHitsThisFrame.Add(hit);

                if (rayDistance < skinWidth + 0.001f)
                    break;
            }
        }
    }
}
