/*
 * Serializable type that declares no fields or methods.
 */
using UnityEngine;
using System;

namespace CardDefense
{
    [System.Serializable]
    public class TrainModel
    {
    }
}
