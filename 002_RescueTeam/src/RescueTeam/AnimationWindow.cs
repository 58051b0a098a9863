/*
 * Scene singleton that keeps a stack of window objects and swaps them with DOTween animations; the
 * window on top is the one shown. Open pushes a new window and hides the current one, and
 * CloseWindow pops the top window and hides it. Hiding scales to 1.1 and fades out images and
 * texts; when it ends, the window is deactivated and OpenWindow shows the new top, scaling down
 * from 1.1 and fading in. Each sequence field stays set until its completion callback clears it.
 */
using System.Collections.Generic;
using DG.Tweening;
using Belmera.Common.Events;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace RescueTeam
{

    public class AnimationWindow : SceneSingleton<AnimationWindow>
    {
        private Stack<GameObject> _windowStack;

        private GameObject _currentWindow;

        private Sequence _closeSequence;

        private Sequence _openSequence;

        [SerializeField]
        private bool _considerPause;

        private bool _isOpenWindow = false;

        private bool _paused = true;

        public bool Paused { get { return _paused; } set { _paused = value; } }

        public GameObject CurrentWindow { get { return _currentWindow; } }

        public int CountWindow { get { return _windowStack.Count; } }

        protected override void Init()
        {
            _windowStack = new Stack<GameObject>();
        }


        public void OpenWindow()
        {
            // While an open animation runs, further calls do nothing until it completes.
            if (_openSequence != null)
                return;
            _currentWindow = _windowStack.Count > 0 ? _windowStack.Peek() : null;
            if (_currentWindow == null)
                return;
            _currentWindow.SetActive(true);
            _openSequence = DOTween.Sequence();
            _openSequence.Pause();
            _currentWindow.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            _openSequence.Append(_currentWindow.transform.DOScale(1, 0.5f));
            foreach (var image in _currentWindow.GetComponentsInChildren<Image>())
            {
                // Inserting at 0 runs every fade in parallel with the 0.5 s scale, so the fades
                // end at 0.3 s and the sequence at 0.5 s.
                _openSequence.Insert(0, image.DOFade(1, 0.3f).SetEase(Ease.OutQuad));
            }
            foreach (var text in _currentWindow.GetComponentsInChildren<Text>())
            {
                _openSequence.Insert(0, text.DOFade(1, 0.3f).SetEase(Ease.OutQuad));
            }
            _openSequence.onComplete += OnOpenTweenComplete;
            // SetUpdate(true) makes the sequence ignore time scale, so it plays while the game is
            // paused.
            _openSequence.SetUpdate(true);
            _openSequence.Play();
        }


        public void CloseWindow()
        {
            if (_closeSequence != null)
                return;
            // Pop removes the window from the stack, and the hide completion then opens the window
            // below it; Pop on an empty stack throws.
            _currentWindow = _windowStack.Pop();
            HideWindow();
        }


        private void Close()
        {
            if (_closeSequence != null)
                return;
            _currentWindow = _windowStack.Peek();
            HideWindow();
        }

        private void HideWindow()
        {
            if (_closeSequence != null)
                return;
            _closeSequence = DOTween.Sequence();
            _closeSequence.SetUpdate(true);
            _closeSequence.Pause();
            _currentWindow.transform.localScale = new Vector3(1f, 1f, 1f);
            _closeSequence.Append(_currentWindow.transform.DOScale(1.1f, 0.5f));
            foreach (var image in _currentWindow.GetComponentsInChildren<Image>())
            {
                _closeSequence.Insert(0, image.DOFade(0, 0.3f));
            }
            foreach (var text in _currentWindow.GetComponentsInChildren<Text>())
            {
                _closeSequence.Insert(0, text.DOFade(0, 0.3f));
            }
            _closeSequence.onComplete += OnCloseTweenComplete;
            _closeSequence.Play();

            // With _considerPause set, hiding any window pauses the level and makes it ignore the
            // mouse; UnpauseMenu reverses both.
            if (_considerPause)
            {
                SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = true;
                SceneSingleton<Belmera.Game.Level.Level>.Instance.Paused = true;
            }
        }

        private void OnOpenTweenComplete()
        {
            SceneSingleton<EventManager>.Instance.DispatchEvent(new WindowEvent(WindowEventType.Open, null));

            _openSequence?.Kill();
            _openSequence = null;
        }

        private void OnCloseTweenComplete()
        {
            _currentWindow.SetActive(false);
            _closeSequence?.Kill();
            _closeSequence = null;

            SceneSingleton<EventManager>.Instance.DispatchEvent(new WindowEvent(WindowEventType.Close, null));
            // This call shows the new stack top: the pushed window after Open, or the lower window
            // after CloseWindow.
            OpenWindow();
        }


        public void Open(GameObject nextWindow)
        {
            if (_openSequence != null || _closeSequence != null)
                return;
            // A window already anywhere in the stack is not pushed a second time.
            if (_windowStack.Contains(nextWindow))
                return;
            // Peek throws on an empty stack, so a base window must first be added with
            // AddWindowToStack.
            _currentWindow = _windowStack.Peek();
            _windowStack.Push(nextWindow);
            HideWindow();
        }

        public void AddWindowToStack(GameObject Window)
        {
            _windowStack.Push(Window);
        }

        public void UnpauseMenu()
        {
            SceneSingleton<Belmera.Game.Level.Level>.Instance.IgnoreMouse = false;
            SceneSingleton<Belmera.Game.Level.Level>.Instance.Paused = false;
        }
    }
}
