/*
 * Breaks a piece of grime when a broom hitbox on layer 11 enters its trigger. It counts one
 * cleaned grime, detaches and launches a loose trash rigidbody away from the broom, then hides
 * itself.
 */
using System;
using UnityEngine;

public class pcFinale_BreakableObject : pcGrime
{
    public Rigidbody _TrashRB;

    Transform _CollidingObject;

    public PC.CAudioClipList _BreakSFX;

    void OnTriggerEnter( Collider other )
    {
        if( other.gameObject.layer == 11 && other.GetComponent<pcBroom_Hitbox>() != null )
        {
            _CollidingObject = other.transform;
            CreateTrashDuplicate();
        }
    }

    void CreateTrashDuplicate()
    {
        _BreakSFX.Play3D( transform.position );

        // The direction is flattened and normalized, so the push away from the broom is one unit
        // of impulse against six units upward.
        Vector3 launchDir = transform.position - _CollidingObject.position;
        launchDir.y = 0f;
        launchDir.Normalize();

        Vector3 upForceDifference = Vector3.up * 6f;

        //  Record stats.
        pcGrimeSystem.Instance._GrimeCleaned++;

        //  Spawn alt object that can be thrown around by the broom.
        _TrashRB.transform.parent = null;
        // The trash is detached first so it stays active when this object is deactivated below.
        _TrashRB.gameObject.SetActive( true );

        _TrashRB.AddForce( upForceDifference, ForceMode.Impulse );
        _TrashRB.AddForce( launchDir, ForceMode.Impulse );
        _TrashRB.AddTorque( launchDir * 30f, ForceMode.Impulse );

        //  Destroy Ourself.
        gameObject.SetActive( false );
    }
}
