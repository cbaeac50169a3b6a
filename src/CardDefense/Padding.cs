/*
 * Singleton that finds a child camera and a child transform named "Paddings" in Awake, then shows
 * or hides that container's padding children by screen side.
 */
using UnityEngine;
using CardDefense;

namespace CardDefense
{
    public class Padding : MonoSingleton<Padding>
    {
        public Camera paddingCamera { get; private set; }
        public Transform paddingContainer { get; private set; }

        public enum PaddingPosition
        {
            Top,
            Bottom,
            Left,
            Right,
        }

        void Awake()
        {
            paddingCamera = GetComponentInChildren<Camera>();
            paddingContainer = transform.Find("Paddings");
        }

        public void Active(PaddingPosition position, bool active)
        {
            if (paddingContainer != null)
            {
                // Child names come from the enum name: Left looks for "PaddingLeft". A missing
                // container or child makes the call do nothing.
                var paddingObj = paddingContainer.Find(string.Format("Padding{0}", position.ToString()));
                if (paddingObj != null)
                {
                    NGUITools.SetActive(paddingObj.gameObject, active);
                }
            }
        }
    }
}
