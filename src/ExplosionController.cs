using UnityEngine;

public class ExplosionController : MonoBehaviour
{
    public void Explode(float size, float force)
    {
        // This hits every collider in the radius, so a body with several colliders is pushed once
        // per collider.
        var hitted = Physics2D.OverlapCircleAll(transform.position, size);

        foreach (var tar in hitted)
        {
            var rg = tar.GetComponent<Rigidbody2D>();
            if (rg != null)
            {
                var dir = rg.transform.position - transform.position;
                // The falloff is linear: 1 at the centre, 0 at the edge and beyond, e.g. size 4 at
                // distance 1 gives 0.75 of the force.
                var falloff = Mathf.Max(0, 1 - dir.magnitude / size);
                rg.AddForce(dir.normalized * force * falloff, ForceMode2D.Impulse);
            }
        }
    }
}
