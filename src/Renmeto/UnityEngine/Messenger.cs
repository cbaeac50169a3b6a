/*
 * Routes a message by name to a component that implements IEventHandler. The handler type is found
 * by reflection over the loaded assemblies, and both the type and the instance are cached in
 * static dictionaries. GetHandler reuses a live cached instance, otherwise takes one found in the
 * scene, otherwise creates a GameObject named after the message and adds the component to it. When
 * a handler was just created and declares Start, its messages wait in mWaitingStart. A coroutine
 * on that handler delivers them in order on the next frame, and later broadcasts join the same
 * queue until it is drained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using CardDefense;

namespace Renmeto.UnityEngine
{
    /// <summary>
    /// 訊息分派：Broadcast 把參數交給與訊息同名的處理者（IEventHandler 類型，例如 "TransformHandler"）。
    /// 處理者（元件）依序取用：已使用過的實體、場景中存活的元件、新建以訊息命名的遊戲物體並加上該元件
    /// </summary>
    public static class Messenger
    {
        /// <summary>
        /// Only successful lookups are stored, so an unknown name rescans every assembly on each
        /// broadcast.
        /// </summary>
        private static readonly Dictionary<string, Type> mHandlerTypes = new Dictionary<string, Type>();
        /// <summary>
        /// Entries for destroyed components are removed lazily, in GetHandler.
        /// </summary>
        private static readonly Dictionary<string, IEventHandler> mHandlers = new Dictionary<string, IEventHandler>();
        /// <summary>
        /// A key being present means that handler's messages are still queued, in arrival order.
        /// </summary>
        private static readonly Dictionary<IEventHandler, Queue<EventArgs>> mWaitingStart = new Dictionary<IEventHandler, Queue<EventArgs>>();

        /// <summary>
        /// 將 arg 交給名為 eventType 的處理者
        /// </summary>
        /// <param name="eventType">處理者類型名稱</param>
        /// <param name="arg">訊息參數</param>
        public static void Broadcast<T>(string eventType, T arg) where T : EventArgs
        {
            bool created;
            IEventHandler handler = GetHandler(eventType, out created);
            if (handler == null)
            {
                Debug.LogWarning(string.Format("Messenger::Broadcast - no handler '{0}'.", eventType));
                return;
            }

            Queue<EventArgs> waiting;
            if (mWaitingStart.TryGetValue(handler, out waiting))
            {
                // Still waiting for its Start; kept in order behind the earlier messages.
                waiting.Enqueue(arg);
                return;
            }

            MonoBehaviour behaviour = handler as MonoBehaviour;
            // A handler without its own Start is invoked at once, even when just created, because
            // there is nothing to wait for.
            if (created && behaviour != null && HasStart(behaviour.GetType()))
            {
                // A handler made just now has not run Start yet (where it fetches what it needs),
                // so its messages are handed over on the next frame, after Start.
                waiting = new Queue<EventArgs>();
                waiting.Enqueue(arg);
                mWaitingStart.Add(handler, waiting);
                behaviour.StartCoroutine(InvokeAfterStart(handler));
                return;
            }

            handler.Invoke(arg);
        }

        private static IEnumerator InvokeAfterStart(IEventHandler handler)
        {
            // Resumes on the next frame, after Start has run for the new component.
            yield return null;

            Queue<EventArgs> waiting = mWaitingStart[handler];
            // Messages queued by handler.Invoke during this loop are drained in the same pass.
            while (waiting.Count > 0)
            {
                EventArgs arg = waiting.Dequeue();
                // Logging the exception keeps one failing message from stopping the rest of the
                // queue.
                try
                {
                    handler.Invoke(arg);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            // The entry is removed only after draining, so broadcasts made meanwhile queue up
            // instead of jumping ahead.
            mWaitingStart.Remove(handler);
        }

        private static IEventHandler GetHandler(string eventType, out bool created)
        {
            created = false;
            if (string.IsNullOrEmpty(eventType))
            {
                return null;
            }

            IEventHandler handler;
            if (mHandlers.TryGetValue(eventType, out handler) && IsAlive(handler))
            {
                return handler;
            }
            // Drops either a missing entry or one whose component has been destroyed.
            mHandlers.Remove(eventType);

            Type type = FindHandlerType(eventType);
            if (type == null)
            {
                return null;
            }

            // FindObjectOfType skips inactive objects, so an inactive handler in the scene leads
            // to a new one being created.
            handler = global::UnityEngine.Object.FindObjectOfType(type) as IEventHandler;
            if (handler == null)
            {
                handler = new GameObject(eventType).AddComponent(type) as IEventHandler;
                created = true;
            }

            if (handler != null)
            {
                mHandlers[eventType] = handler;
            }
            return handler;
        }

        private static bool IsAlive(IEventHandler handler)
        {
            // A destroyed component compares equal to null through the engine's operator.
            return (handler as Component) != null;
        }

        private static Type FindHandlerType(string eventType)
        {
            Type type;
            if (mHandlerTypes.TryGetValue(eventType, out type))
            {
                return type;
            }

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // The partial Types array holds null for types that failed to load, which is
                    // why the loop checks t != null.
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    // Matches either the short name or the full name. The first concrete Component
                    // type found in assembly order wins.
                    if (t != null && !t.IsAbstract && !t.IsInterface
                        && (t.Name == eventType || t.FullName == eventType)
                        && typeof(IEventHandler).IsAssignableFrom(t)
                        && typeof(Component).IsAssignableFrom(t))
                    {
                        type = t;
                        break;
                    }
                }
                if (type != null)
                {
                    break;
                }
            }

            if (type != null)
            {
                mHandlerTypes[eventType] = type;
            }
            return type;
        }

        private static bool HasStart(Type type)
        {
            // Checks each class up to, but not including, MonoBehaviour, looking for a
            // parameterless Start of any visibility declared on that class.
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo start = t.GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (start != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
