/*
 * Base movement asset whose per-step method must be overridden, because calling it directly
 * throws.
 */
using System;
using UnityEngine;

[Serializable]
public class AIMovement : ScriptableObject
{
    public virtual void ProcessFrameBehaviour(Rigidbody2D blade, Rigidbody2D handle, SwordController player, SettingsSaver manager, int[] settings, float[] additional)
    {
        throw new Exception("No implementation");
    }
}
