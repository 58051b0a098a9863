/*
 * Enables the Create and OK buttons only while the attached InputField holds non-whitespace text.
 * Each time the object is enabled, both buttons are disabled, and the field is focused after half
 * a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam.UI
{
    public class InputFieldSetting : MonoBehaviour
    {
        [SerializeField] private Button _btnCreate;
        [SerializeField] private Button _btnOk;

        private void Awake()
        {
            GetComponent<InputField>().onValueChanged.AddListener(OnInputText);
        }

        private void OnInputText(string text)
        {
            // Reads the field's current text instead of the text parameter. Empty or
            // whitespace-only text disables both buttons.
            if (!string.IsNullOrWhiteSpace(GetComponent<InputField>().text))
            {
                _btnCreate.interactable = true;
                _btnOk.interactable = true;
            }
            else
            {
                _btnCreate.interactable = false;
                _btnOk.interactable = false;
            }
        }

        private void OnEnable()
        {
            _btnCreate.interactable = false;
            _btnOk.interactable = false;
            // StartCoroutine runs here because the object is active during OnEnable.
            StartCoroutine(ShowCaret());
        }
        
        private IEnumerator ShowCaret()
        {
            // Waits 0.5 seconds of scaled time before selecting the field and activating it, which
            // shows the caret.
            yield return new WaitForSeconds(0.5f);
            GetComponent<InputField>().Select();
            GetComponent<InputField>().ActivateInputField();
        }

    }
}
