/*
 * Slides the object left and right from raw horizontal input, with speed scaled once at start by
 * the game manager's multiplier, and stops it at x bounds of -1700 and 1350.
 */
using UnityEngine;

public class BurguerController : MonoBehaviour
{
    public float speed = 10f;

    // Start is called before the first frame update
    void Start()
    {
        speed *= GameManager.instance.SpeedMultiplier;
    }

    // Update is called once per frame
    void Update()
    {
        float horizInput = Input.GetAxisRaw("Horizontal");
        
        if (horizInput != 0f)
        {
            bool canMove = true;

            // Only movement toward a bound already reached is blocked, so the object can always
            // move back.
            if (horizInput < 0f && transform.position.x <= -1700f)
            {
                canMove = false;
            }
            else if (horizInput > 0f && transform.position.x >= 1350f)
            {
                canMove = false;
            }

            if (canMove) transform.position += Vector3.right * speed * Input.GetAxisRaw("Horizontal") * Time.deltaTime;
        }
    }
}
