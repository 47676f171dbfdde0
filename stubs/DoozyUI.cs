// Stand-in for DoozyUI: UI elements shown and hidden by name, buttons raising their events, Soundy playing nothing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DoozyUI
{
    // Show and hide run their (absent) animations: the matching finish event fires on a later frame.
    public class UIElement : MonoBehaviour
    {
        public string elementName = "";
        public string elementCategory = "";
        public UnityEvent OnInAnimationsFinish = new UnityEvent();
        public UnityEvent OnOutAnimationsFinish = new UnityEvent();

        private bool shownOrHidden;
        private bool visible;
        private int transition;

        // Before the first Show or Hide an element is visible if its GameObject is active.
        public bool isVisible
        {
            get { return shownOrHidden ? visible : gameObject.activeSelf; }
        }

        public Canvas Canvas
        {
            get
            {
                Canvas canvas = GetComponent<Canvas>();
                if (canvas == null)
                {
                    canvas = gameObject.AddComponent<Canvas>();
                }
                return canvas;
            }
        }

        /// <summary>
        /// instantAction is ignored: DoozyUI uses it to show the element at once without its
        /// animation, while this stub acts the same either way.
        /// </summary>
        public void Show(bool instantAction = false)
        {
            if (isVisible && gameObject.activeSelf)
            {
                return;
            }
            shownOrHidden = true;
            visible = true;
            gameObject.SetActive(true);
            int current = ++transition;
            DoozyRunner.Later(() =>
            {
                if (this != null && transition == current)
                {
                    OnInAnimationsFinish.Invoke();
                }
            });
        }

        /// <summary>
        /// instantAction is ignored here too, where DoozyUI uses it to hide the element at once
        /// without its out animation.
        /// </summary>
        public void Hide(bool instantAction = false)
        {
            if (!isVisible)
            {
                return;
            }
            shownOrHidden = true;
            visible = false;
            gameObject.SetActive(false);
            int current = ++transition;
            DoozyRunner.Later(() =>
            {
                if (this != null && transition == current)
                {
                    OnOutAnimationsFinish.Invoke();
                }
            });
        }
    }

    public class UIButton : MonoBehaviour
    {
        public UnityEvent OnClick = new UnityEvent();
        public UnityEvent OnPointerDown = new UnityEvent();

        private bool interactable = true;

        public bool Interactable
        {
            get { return interactable; }
            set { interactable = value; }
        }

        // Host-facing: a tap on the button. Returns false (and raises nothing) if it is hidden, disabled or not interactable.
        public bool Click()
        {
            if (!interactable || !enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            OnPointerDown.Invoke();
            OnClick.Invoke();
            return true;
        }
    }

    public class Soundy : MonoBehaviour
    {
        public float masterVolume = 1f;

        public void PlaySound(string soundName)
        {
        }

        public void PlaySound(string soundName, float volume)
        {
        }

        public void PlaySound(AudioClip audioClip, float volume)
        {
        }
    }

    public static class UIManager
    {
        public static Soundy Soundy
        {
            get { return DoozyRunner.Instance.GetComponent<Soundy>(); }
        }

        public static void ShowUiElement(string elementName, string elementCategory)
        {
            foreach (UIElement element in FindElements(elementName, elementCategory))
            {
                element.Show(false);
            }
        }

        public static void HideUiElement(string elementName, string elementCategory)
        {
            foreach (UIElement element in FindElements(elementName, elementCategory))
            {
                element.Hide(false);
            }
        }

        private static List<UIElement> FindElements(string elementName, string elementCategory)
        {
            List<UIElement> found = new List<UIElement>();
            // Hidden elements are inactive, so the engine's list of live behaviours is searched, not FindObjectsOfType.
            foreach (MonoBehaviour behaviour in Engine.behaviours.ToArray())
            {
                if (behaviour is UIElement element && element != null && element.elementName == elementName && element.elementCategory == elementCategory)
                {
                    found.Add(element);
                }
            }
            return found;
        }
    }

    internal sealed class DoozyRunner : MonoBehaviour
    {
        private static DoozyRunner instance;

        private readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        internal static DoozyRunner Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("[DoozyUI]");
                    instance = go.AddComponent<DoozyRunner>();
                    go.AddComponent<Soundy>();
                    UnityEngine.Object.DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        // Runs action in the Update of a frame after the current one.
        internal static void Later(Action action)
        {
            DoozyRunner runner = Instance;
            runner.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private void Update()
        {
            int frame = Time.frameCount;
            List<KeyValuePair<int, Action>> due = pending.FindAll(p => p.Key < frame);
            pending.RemoveAll(p => p.Key < frame);
            foreach (KeyValuePair<int, Action> item in due)
            {
                try
                {
                    item.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
