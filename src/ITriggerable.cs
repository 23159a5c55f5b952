/*
 * Receives switch events, either a named state's enter or exit, or pause and resume, each with the
 * causing collider.
 */
using UnityEngine;

public interface ITriggerable
{
    void TriggeredEnter( string stateName, Collider2D theCollider );
    void TriggeredExit( string stateName, Collider2D theCollider );

    void Pause( Collider2D theCollider );
    void Resume( Collider2D theCollider );
}
