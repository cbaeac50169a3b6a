/*
 * Lazily adds one service component per requested type to the factory's GameObject and caches it
 * in serviceDic, so repeated GetService<T> calls return the same instance.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using UnityEngine.Assertions;
using Renmeto.UnityEngine;

namespace CardDefense
{
    public class ServiceFactory : AMonoSingleton<ServiceFactory>
    {
        Dictionary<Type, AService> serviceDic = new Dictionary<Type, AService>();

        public ServiceFactory()
        {
        }

        public T GetService<T>() where T : AService
        {
            Type type = typeof(T);
            T service = (T)null;
            if (!serviceDic.ContainsKey(type))
            {
                service = gameObject.AddMissingComponent<T>();
                serviceDic.Add(type, service);
            }
            else
            {
                service = (T)serviceDic[type];
                // If the cached entry now compares equal to null, a new component is added and
                // replaces it.
                if (service == null)
                {
                    serviceDic[type] = service = gameObject.AddMissingComponent<T>();
                }
            }
            return service;
        }
    }
}
