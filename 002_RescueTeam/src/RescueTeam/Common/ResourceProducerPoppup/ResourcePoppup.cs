/*
 * Floating text that rises about one world unit per second and destroys itself after roughly one
 * second. Poppup sets the text, resets the timer and starts a coroutine that moves the object once
 * per frame end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.Common.ResourceProducerPoppup
{
    public class ResourcePoppup : MonoBehaviour
    {
        [SerializeField] private Text _poppupText;
        private float _movingTime = 1f;
        private float _currentTime;

        private Coroutine _showPoppupCoroutine;

        public void Poppup(string poppupText)
        {
            _currentTime = 0f;
            _poppupText.text = poppupText;
            _showPoppupCoroutine = StartCoroutine(Cr_Moving());
        }

        private IEnumerator Cr_Moving()
        {
            // The test runs before each step, so the loop continues while elapsed time is at most
            // 1 second. That gives a total rise of about one unit.
            while (_movingTime >= _currentTime)
            {
                transform.position = transform.position + Vector3.up * (Time.deltaTime);
                _currentTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            Destroy(gameObject);
            StopCoroutine(_showPoppupCoroutine);
        }
    }
}
