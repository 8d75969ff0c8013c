/*
 * Moves its object back and forth along world x between two random borders at a random fixed
 * speed. The sprite is mirrored through localScale.x to face the way it travels.
 */
using UnityEngine;

public class Bouncer : MonoBehaviour
{
	public float MinSpeed = 3f;
	public float MaxSpeed = 6f;
	public float MinBorder = 30f;
	public float MaxBorder = 60f;

    private float LeftBorder;
    private float RightBorder;

	public bool ToTheRight;
    private float Speed;


	void Awake ()
    {
        Speed = Random.Range(MinSpeed, MaxSpeed);
        // The left border is negated, so with the defaults it falls in -60..-30 and the right
        // border in 30..60.
        LeftBorder = -Random.Range(MinBorder, MaxBorder); 
        RightBorder = Random.Range(MinBorder, MaxBorder); 
	}
	
	void Update ()
    {
        if (ToTheRight)
        {
            transform.position += Vector3.right * Speed * Time.deltaTime;
            transform.localScale = new Vector3(1, 1, 1);
        }
		else
        {
            transform.position += Vector3.left * Speed * Time.deltaTime;
            transform.localScale = new Vector3(-1, 1, 1);
        }
        if (transform.position.x >= RightBorder)
        {
            ToTheRight = false;
        }
        if (transform.position.x <= LeftBorder)
        {
            ToTheRight = true;
        }
    }
}
