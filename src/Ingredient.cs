/*
 * Drops an ingredient from a random x until it first hits something, then decides whether it joins
 * a stack. A hit on layer 6 reports the microgame as lost. A hit on an ingredient not marked top
 * is ignored. Otherwise it takes the top mark from what it hit and asks the parent controller for
 * the next ingredient. It is then attached to what it hit with its vertical position frozen.
 */
using UnityEngine;

public class Ingredient : MonoBehaviour
{
    public float speed = 1f;
    private bool collide = false;
    public bool top;

    private BurguerGameController burguerController;
    private AudioSource audioSource;

    // Start is called before the first frame update
    void Start()
    {
        speed *= GameManager.instance.SpeedMultiplier;

        audioSource = GetComponent<AudioSource>();

        // The integer overload excludes its maximum, so x ranges from -750 to 749.
        float randomPosX = Random.Range(-750,750);
        transform.localPosition = new Vector3(randomPosX, transform.localPosition.y, transform.localPosition.z);

        burguerController = GetComponentInParent<BurguerGameController>();
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so the audio source may not be fetched yet here.
        if(audioSource != null)
        {
            audioSource.Play();
        }
        else
        {
            audioSource = GetComponent<AudioSource>();
            audioSource.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (collide == false)
        {
            transform.position -= Vector3.up * speed * 9.8f * Time.deltaTime;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collide == false)
        {
            collide = true;
            if(collision.gameObject.layer == 6)
            {
                GameManager.instance.dayController.MicrogameFinished(false);
                Debug.Log("gameOver");
                return;
            }
            if (collision.gameObject.GetComponent<Ingredient>() != null && !collision.gameObject.GetComponent<Ingredient>().top)
            {
                // Clearing the flag keeps the ingredient falling in Update and lets a later
                // contact be judged again.
                collide = false;
                return;
            }
            if (collision.gameObject.GetComponent<Ingredient>() != null)
            {
                collision.gameObject.GetComponent<Ingredient>().top = false;
            }

            burguerController.ActivateNextIngredient();
            
            gameObject.AddComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            transform.SetParent(collision.gameObject.transform);

            if (collision.gameObject.GetComponent<ConnectionController>() != null)
            {
                transform.position = new Vector3(transform.position.x, collision.gameObject.GetComponent<ConnectionController>().connectionTransform.position.y, transform.position.z);

            }
            // Freezing Y keeps the stacked ingredient at the height it was snapped to.
            gameObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePositionY;
            top = true;
        }
    }
}
