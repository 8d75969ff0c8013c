using UnityEngine;

[CreateAssetMenu(menuName = "Gameplay/Movements/AIMMoveAroundPlayer", fileName = "AIMMoveAroundPlayer")]
public class AIMMoveAroundPlayer : AIMovement
{
    public override void ProcessFrameBehaviour(Rigidbody2D blade, Rigidbody2D handle, SwordController player, SettingsSaver manager, int[] settings, float[] additional)
    {
        if (settings.Length < 1)
        {
            Debug.Log("AI ERROR! No Setting for Move Around provided");
            return;
        }
        var bladeHinge = blade.GetComponent<HingeJoint2D>();
        bladeHinge.useLimits = true;
        var bladeSpring = blade.GetComponent<SpringJoint2D>();
        bladeSpring.enabled = true;
        
        float value = manager.GetSettingValue(settings[0]);
        var playerPos = (Vector2)player.transform.position;
        Vector2 dif = playerPos - handle.position;
        Vector3 norm = Vector3.Normalize(dif);

        // The side follows the handle's sideways motion, so it keeps circling the way it goes; only
        // a handle without sideways motion picks a side at random.
        float side = Vector3.Cross(norm, handle.velocity).z;
        float direction = side != 0 ? (side > 0 ? 1 : -1) : (Random.Range(0f, 1f) >= 0.5f ? 1 : -1);
        // The force is perpendicular to the direction to the player, pushing sideways around them
        // rather than toward or away.
        Vector3 sideways = Quaternion.Euler(0f, 0f, direction * 90) * norm;
        handle.AddForce(sideways * value);
    }
}
