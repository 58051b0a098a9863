/*
 * Slides the object to the right by a fixed step every frame in a coroutine started on Awake. When
 * it reaches or passes the end marker's x, it jumps back to the start marker's x, and its y never
 * changes.
 */
using System.Collections;
using UnityEngine;

public class CloudsMoving : MonoBehaviour
{
    [SerializeField] Transform _startPosition;

    [SerializeField] Transform _endPosition;

    [SerializeField] float _speed;

    private Coroutine _cloudMoving;

    void Awake()
    {
        _cloudMoving = StartCoroutine(Cr_Moving());
    }

    void OnDestroy()
    {
    }

    private IEnumerator Cr_Moving()
    {
        while (true)
        {
            // The step is per frame and is not scaled by time, so the real speed depends on frame
            // rate.
            transform.position = new Vector2(transform.position.x + _speed, transform.position.y);

            if (_endPosition.position.x - transform.position.x <= 0)
            {
                transform.position = new Vector2(_startPosition.position.x, transform.position.y);
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
