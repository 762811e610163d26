/*
 * Shared movement state for the player. Subclasses write the flags and velocity through protected
 * setters, animation and sound components read them, and IsMoving is true for any nonzero
 * CurrentVelocity.
 */
using UnityEngine;

public class pcPlayer_MoverBase : MonoBehaviour
{
    public bool IsSprinting { get; protected set; } = false;
    public bool IsCrouching { get; protected set; } = false;

    public bool IsMoving { get => CurrentVelocity.sqrMagnitude > 0; }

    public bool IsGrounded { get; protected set; } = true;
    public Vector3 CurrentVelocity { get; protected set; } = Vector3.zero;

    [Header("Speeds")]
    public float _WalkSpeed = 3;
    public float _SprintSpeed = 6;
    public float _CrouchSpeed = 1.5f;
}
