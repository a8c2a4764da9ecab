using UnityEngine;

/// <summary>
/// The ball: launch, fire mode and speed; its contacts go to GameManager.BallCollider.
/// </summary>
public class BallScript : MonoBehaviour
{
    public bool isFireBall;

    [SerializeField]
    private GameObject fire;

    [SerializeField]
    private float speed = 6f;

    [SerializeField]
    private float minSpeed = 4f;

    public void StartBall()
    {
        GetComponent<Rigidbody2D>().velocity = Vector2.up * speed;
    }

    public void SetFireBall(bool flag)
    {
        isFireBall = flag;
        fire.SetActive(flag);
    }

    /// <summary>
    /// Places the fire half a unit behind the ball, opposite its velocity.
    /// </summary>
    public void MoveFireBehindBall()
    {
        var direction = GetComponent<Rigidbody2D>().velocity.normalized;
        fire.transform.position = transform.position - (Vector3)direction * 0.5f;
    }

    public void SetMinSpeed()
    {
        speed = minSpeed;
        var body = GetComponent<Rigidbody2D>();
        if (body.velocity.magnitude > 0)
        {
            body.velocity = body.velocity.normalized * speed;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        GameManager.Instance.BallCollider(collision.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        GameManager.Instance.BallCollider(other.gameObject);
    }
}
