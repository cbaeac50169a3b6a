/*
 * Runs a screen transition on the single BetterWaitPanel. A TransformParameter sets the panel's
 * callbacks and a list of wait coroutines: one for each game panel type to bring up, plus any the
 * caller supplies. When the panel plays, its callback optionally releases all loaded files and
 * then requests the listed resources from cache. Game panels are reached through reflection on
 * their singleton base class.
 */
using System;
using System.Collections;
using UnityEngine;
using Renmeto.UnityEngine;
using AlbeRex;
using AlbeRex.Extensions;
using System.Linq;
using CardDefense;

public class TransformHandler : BaseHandler
{
    public TransformHandler()
        : base()
    {
    }

    override public void Invoke(EventArgs args)
    {
        if (args != null)
        {
            if (args is TransformParameter)
            {
                TransformParameter realArgs = (TransformParameter)args;
                BetterWaitPanel panel = BetterWaitPanel.Instance;
                // A request that arrives while the panel is busy is dropped with a warning, so its
                // onBegin and onEnd never run.
                if(panel.isPlaying)
                {
                    Debug.LogWarning(string.Format(
                        "{0}::Play - it's still play.",
                        panel.ToString()
                    ));
                }
                else
                {
                    Debug.LogWarning(
                        string.Format("TransformHandler::Invoke showType {0} onBegin {1} onEnd {2}", 
                                      realArgs.showType, 
                                      CardDefense.Utils.ToString(realArgs.onBegin),
                                      CardDefense.Utils.ToString(realArgs.onEnd))
                   );
                    panel.showType = realArgs.showType;
                    panel.onlyEventOnce = true;

                    if (realArgs.checkGamePanelIsInstantiate != null)
                    {
                        foreach(Type pType in realArgs.checkGamePanelIsInstantiate)
                        {
                            // Each entry is a single Type, so this picks the single-panel overload
                            // of checkPanelLoading.
                            panel.AddWaitHandler(checkPanelLoading(pType));
                        }
                    }

                    if (realArgs.handlers != null)
                    {
                        foreach (IEnumerator handler in realArgs.handlers)
                        {
                            panel.AddWaitHandler(handler);
                        }
                    }
                    // Callbacks are copied to the panel as given, including null, and replace any
                    // left from an earlier run.
                    panel.onFinish = realArgs.onEnd;
                    panel.onBegin = realArgs.onBegin;
                    panel.SkipFadeOutThisTime = realArgs.skipFadeOutThisTime;
                    panel.onFinishFadingOut = realArgs.onFinishFadingOut;

                    // Release happens before loading, so files requested here are not dropped by
                    // ReleaseAll.
                    panel.Play(() => {
                            if(realArgs.releaseAllResource)
                            {
                                CardDefense.FileLoader.ReleaseAll();
                                Debug.Log(string.Format(
                                    "{0}::TransformHandler - release resources.",
                                    this.ToString()
                                ));
                            }
                            loadFiles(realArgs.loadResources); 
                        }
                    );
                }
            }
        }

    }

    IGamePanel InstantiateGamePanel(Type t)
    {
        if(t != null)
        {
            // The type qualifies only if IGamePanel appears among its base classes and interfaces;
            // otherwise null is returned.
            Type[] classesAndInterfaces = t.GetBaseClassesAndInterfaces().ToArray();
            if(classesAndInterfaces.Contains(typeof(IGamePanel)))
            {
                for(int i = 0; i < classesAndInterfaces.Length; i++)
                {
                    Type klass = classesAndInterfaces[i];
                    // Matching by name catches the generic singleton base, whose runtime name
                    // carries an arity suffix such as AMonoSingleton`1.
                    if(klass.Name.Contains("AMonoSingleton"))
                    {
                        // DeclaredOnly limits the lookup to a public static Instance declared on
                        // that base itself; GetValue ignores its target argument for a static
                        // property.
                        System.Reflection.PropertyInfo instance = klass.GetProperty(
                            "Instance", 
                            System.Reflection.BindingFlags.DeclaredOnly | 
                            System.Reflection.BindingFlags.Public | 
                            System.Reflection.BindingFlags.Static
                        );
                        if(instance != null)
                        {
                            // The first matching base wins, and its Instance getter supplies the
                            // panel.
                            return (IGamePanel)instance.GetValue(klass, null);
                        }
                        else
                        {
                            Debug.LogError(string.Format(
                                "{0}::InstantiateGamePanel - unexpect error .",
                                this.ToString()
                            ));
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Handles several panels in order: each is activated and waited on before the next is touched,
    /// and types that resolve to no panel are skipped.
    /// </summary>
    IEnumerator checkPanelLoading(Type[] panels)
    {
        if(panels != null)
        {
            for(int i = 0; i < panels.Length; i++)
            {
                IGamePanel gp = InstantiateGamePanel(panels[i]);
                if (gp != null)
                {
                    NGUITools.SetActive(gp.gameObject, true);
                    // Polls once per frame until the panel reports that it has finished loading.
                    while (!gp.isFullyDone)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    Debug.Log(string.Format(
                        "{0}::checkPanelLoading - '{1}' is done.",
                        this,
                        gp
                    ));
                }
            }
        }
        yield break;
    }

    IEnumerator checkPanelLoading(Type panel)
    {
        // A null or non-panel type gives an enumerator that ends at once.
        IGamePanel gp = InstantiateGamePanel(panel);
        if (gp != null)
        {
            NGUITools.SetActive(gp.gameObject, true);
            while (!gp.isFullyDone)
            {
                yield return new WaitForEndOfFrame();
            }
            Debug.Log(string.Format(
                "{0}::checkPanelLoading - '{1}' is done.",
                this.ToString(),
                gp.ToString()
            ));
        }
        yield break;
    }

    /// <summary>
    /// Requests each named resource from cache; a null array and null or empty names are skipped.
    /// </summary>
    public static void loadFiles(string[] resources)
    {
        if(resources != null)
        {
            for(int i = 0; i < resources.Length; i++)
            {
                string value = resources[i];
                if(!string.IsNullOrEmpty(value))
                {
                    CardDefense.FileLoader.CheckAndRequest(value, CardDefense.LoadType.FromCache);
                }
            }
        }
    }
}
