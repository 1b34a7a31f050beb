/*
 * Makes a rigidbody drift as if floating. A slowly oscillating vertical pull is added to its
 * velocity. At random intervals, it picks a new constant push and spin. Start gives it a random
 * orientation and an initial kick.
 */
using UnityEngine;
using STR;

public class BrownianRigidbody : MonoBehaviour
{
    public Collider _collider;
    public Rigidbody _rigidbody;

    public FloatRange _gravityRange;
    public float _gravityChangeSpeed;

    public FloatRange _pushesTime;
    public FloatRange _pushesForce;
    public FloatRange _pushesForceAngular;

    private float nextPushTime;
    private float gravityOffset;
    private Vector3 brownianAngularSpeed;
    private Vector3 brownianForce;

    private void Start()
    {
        // A random phase, so separate objects do not rise and fall in step.
        gravityOffset = Random.Range(0f, 10f);
        nextPushTime = Time.time + _pushesTime.Random();

        transform.rotation = Random.rotation;
        // insideUnitSphere is not normalized, so this first impulse can be weaker than the sampled
        // force.
        _rigidbody.AddForce(Random.insideUnitSphere * _pushesForce.Random(), ForceMode.Impulse);
    }

    private void FixedUpdate()
    {
        // p swings between 0 and 1 along a sine wave. _gravityChangeSpeed sets how fast it swings.
        float p = 0.5f + Mathf.Sin((gravityOffset + Time.time) * _gravityChangeSpeed) * 0.5f;
        float force = _gravityRange.Lerp(p) * 0.3f;

        // Changing velocity directly applies this as an acceleration that ignores mass. Negative
        // range values pull downward.
        _rigidbody.velocity = _rigidbody.velocity + (Vector3.up * (force * Time.deltaTime));
        // brownianForce is zero until the first scheduled push picks a direction.
        _rigidbody.AddForce(brownianForce * Time.deltaTime);
        _rigidbody.angularVelocity = _rigidbody.angularVelocity + (brownianAngularSpeed * Time.deltaTime);

        if (Time.time > nextPushTime)
        {
            nextPushTime = Time.time + _pushesTime.Random();
            SelectNewAngularSpeedAndForce();
        }
    }

    private void SelectNewAngularSpeedAndForce()
    {
        // Normalizing makes each push's strength exactly the sampled value.
        brownianForce = Random.insideUnitSphere.normalized * _pushesForce.Random();
        brownianAngularSpeed = Random.insideUnitSphere.normalized * _pushesForceAngular.Random();
    }

    private void Reset()
    {
        _pushesTime = (2.5f, 10f);
        _pushesForce = (1f, 2f);

        _collider = GetComponent<Collider>();
        _rigidbody = GetComponent<Rigidbody>();
    }
}
